using JWTTokenHelper;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using LANBERO.Application.Common;
using LANBERO.Application.Common.IntegrationEvents;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web;
using LANBERO.Application.Web.Common.Services;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.SQL.Persistence.Web;
using LANBERO.SQL.Persistence.Web.Common;

namespace LANBERO.Tests;

/// <summary>
/// A service provider built as a caller builds it, on a fresh in-memory SQLite database, with mail
/// written to a pickup folder of its own.
/// </summary>
public sealed class TestHost : IDisposable
{
    public const string JwtKey = "test-signing-key-of-at-least-32-bytes!";
    private readonly SqliteConnection connection = new("DataSource=:memory:");
    private readonly ServiceProvider provider;

    public TestHost()
    {
        connection.Open();
        MailFolder = Directory.CreateTempSubdirectory("lanbero-mail").FullName;
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddApplication();
        services.AddPersistence(options => options.UseSqlite(connection));
        services.AddSingleton(new JwtConfig { Audience = "LANBERO", Issuer = "LANBERO Solutions", JwtKey = JwtKey });
        services.AddSingleton(new EmailSettings { BaseLink = "https://app.example", PickupDirectory = MailFolder });
        provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        scope.ServiceProvider.GetRequiredService<DbContextBase>().Database.EnsureCreated();
    }

    public string MailFolder { get; }

    /// <summary>
    /// Sends the request in a scope of its own, as a caller's request would be.
    /// </summary>
    public async Task<T> Send<T>(IRequest<T> request)
    {
        using var scope = provider.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
    }

    public async Task Send(IRequest request)
    {
        using var scope = provider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
    }

    public async Task Publish(INotification notification)
    {
        using var scope = provider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IPublisher>().Publish(notification);
    }

    public Task<Guid> SignUp(string email = "ann@example.com", string organisationName = "") => Send(new UserSignup
    {
        FirstName = "Ann", LastName = "Lee", Email = email, Password = "secret-1", OrganisationName = organisationName
    });

    /// <summary>
    /// The user with account, organisation and roles, as stored.
    /// </summary>
    public Task<User?> LoadUser(Guid id) => With(uow => uow.GetRepository<User>()
        .SingleAsync(new GenericSpecification<User>(x => x.Id == id).AddIncludes("UserAccount", "Organisation", "UserRoles.Role")));

    /// <summary>
    /// Runs SQL whose values go as parameters.
    /// </summary>
    public async Task Sql(FormattableString sql)
    {
        using var scope = provider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<DbContextBase>().Database.ExecuteSqlInterpolatedAsync(sql);
    }

    /// <summary>
    /// Runs work on a unit of work of a new scope.
    /// </summary>
    public async Task<T> With<T>(Func<IUnitOfWork, Task<T>> work)
    {
        using var scope = provider.CreateScope();
        return await work(scope.ServiceProvider.GetRequiredService<IUnitOfWork>());
    }

    public async Task<int> ProcessOutbox()
    {
        using var scope = provider.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IntegrationEventProcessor>().ProcessPendingAsync();
    }

    /// <summary>
    /// The mails in the pickup folder, with quoted-printable line breaks and equals signs decoded.
    /// </summary>
    public List<string> Mails() => Directory.GetFiles(MailFolder, "*.eml")
        .Select(f => File.ReadAllText(f).Replace("=\r\n", "").Replace("=3D", "=")).ToList();

    /// <summary>
    /// The request is refused by its validator, on the one property named.
    /// </summary>
    public static async Task AssertRefused(Func<Task> send, string property)
    {
        var error = await Assert.ThrowsAsync<FluentValidation.ValidationException>(send);
        Assert.Equal(property, Assert.Single(error.Errors).PropertyName);
    }

    public void Dispose()
    {
        provider.Dispose();
        connection.Dispose();
        Directory.Delete(MailFolder, true);
    }
}
