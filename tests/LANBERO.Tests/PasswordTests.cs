using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Web.UseCases.Passwords.Change;
using LANBERO.Application.Web.UseCases.Passwords.Reset;
using LANBERO.Application.Web.UseCases.Passwords.Update;
using LANBERO.Application.Web.UseCases.Passwords.VerifyReset;
using LANBERO.Application.Web.UseCases.Users.Authenticate.DTO;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Tests;

public class PasswordTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    private async Task<string> RequestReset()
    {
        await host.Send(new ResetPasswordCommand { EmailAddress = "ann@example.com" });
        // Single expects exactly one reset token, so each test calls this only once after its
        // single sign-up.
        return (await host.With(uow => uow.GetRepository<UserResetToken>().Find(x => true))).Single().ResetCode;
    }

    private Task LogIn(string password) => host.Send(new UserRegistrationTokenQuery
    {
        UserCredential = new UserCredentialDTO { UserName = "ann@example.com", Password = password }
    });

    [Fact]
    public async Task A_live_reset_code_verifies_and_an_unknown_or_timed_out_one_is_refused()
    {
        await host.SignUp();
        var code = await RequestReset();

        Assert.True(await host.Send(new VerifyResetCodeCommand { ResetCode = code }));
        // An unknown code raises ArgumentNullException, while a timed-out code raises
        // ArgumentOutOfRangeException, so the two cases can be told apart by exception type.
        await Assert.ThrowsAsync<ArgumentNullException>(() => host.Send(new VerifyResetCodeCommand { ResetCode = "Pxw-unknown" }));

        // Setting ExpiresOn to 0 puts the expiry in the past, so the same code, which verified a
        // moment ago, is now refused.
        await host.Sql($"UPDATE ResetTokens SET ExpiresOn = {0L}");
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => host.Send(new VerifyResetCodeCommand { ResetCode = code }));
    }

    [Fact]
    public async Task The_reset_code_changes_the_password_once_and_unlocks_the_account()
    {
        var userId = await host.SignUp();
        var code = await RequestReset();

        // The mismatched confirmation fails FluentValidation before the code is used, so the token
        // is still live for the next send.
        await Assert.ThrowsAsync<FluentValidation.ValidationException>(() =>
            host.Send(new ChangePasswordCommand { Password = "new-pass", PasswordConfirm = "other", ResetCode = code }));
        Assert.True(await host.Send(new ChangePasswordCommand { Password = "new-pass", PasswordConfirm = "new-pass", ResetCode = code }));

        await LogIn("new-pass");
        Assert.False((await host.LoadUser(userId))!.UserAccount!.AccountLocked);
        // A used token is marked Expired, which is why the second change with the same code is
        // refused.
        Assert.True((await host.With(uow => uow.GetRepository<UserResetToken>().Find(x => true))).Single().Expired);
        await Assert.ThrowsAsync<ArgumentNullException>(() =>
            host.Send(new ChangePasswordCommand { Password = "other", PasswordConfirm = "other", ResetCode = code }));
    }

    [Fact]
    public async Task The_activation_code_sets_the_password_within_its_period()
    {
        var user = (await host.LoadUser(await host.SignUp()))!;
        var request = new SetPasswordCommand { Password = "new-pass", PasswordConfirm = "new-pass", ResetCode = user.UserAccount!.ActivationCode };

        Assert.True(await host.Send(request));
        await LogIn("new-pass");

        // Writing 0 into AccountActivatedOn moves the activation outside its allowed period, so
        // the identical request is then refused.
        await host.Sql($"UPDATE UserAccount SET AccountActivatedOn = {0L}");
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => host.Send(request));
    }

    [Fact]
    public async Task The_otp_code_sets_the_password()
    {
        await host.Send(new UserSignUpWithPlanCommand { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Password = "secret-1" });
        var otp = (await host.With(uow => uow.GetRepository<UserAccount>().Find(x => true))).Single().OTPCode!;

        // Without IsOTP set, the OTP code is not accepted, and the command answers false instead
        // of throwing.
        Assert.False(await host.Send(new SetPasswordCommand { Password = "new-pass", PasswordConfirm = "new-pass", ResetCode = otp }));
        Assert.True(await host.Send(new SetPasswordCommand { Password = "new-pass", PasswordConfirm = "new-pass", ResetCode = otp, IsOTP = true }));
        await LogIn("new-pass");
    }

    [Fact]
    public async Task The_old_password_updates_the_password_and_a_wrong_one_is_refused()
    {
        var user = (await host.LoadUser(await host.SignUp()))!;
        UpdatePasswordCommand Update(string old) => new()
        {
            OrgId = user.Organisation.Id, UserId = user.Id, OldPassword = old, Password = "new-pass", PasswordConfirm = "new-pass"
        };

        // A wrong old password raises the application's ValidationException, from the
        // Common.Exceptions namespace imported above, not FluentValidation's.
        await Assert.ThrowsAsync<ValidationException>(() => host.Send(Update("wrong")));
        Assert.True(await host.Send(Update("secret-1")));
        await LogIn("new-pass");
    }
}
