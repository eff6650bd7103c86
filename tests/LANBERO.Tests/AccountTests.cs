using FluentValidation;
using LANBERO.Application.Web.UseCases.Users.Signup;

namespace LANBERO.Tests;

public class AccountTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    [Fact]
    public async Task Signup_with_an_empty_field_is_refused_by_its_validator()
    {
        var error = await Assert.ThrowsAsync<ValidationException>(() => host.Send(new UserSignup
        {
            FirstName = "", LastName = "Lee", Email = "ann@example.com", Password = "secret-1"
        }));

        Assert.Contains(error.Errors, e => e.PropertyName == nameof(UserSignup.FirstName));
    }
}
