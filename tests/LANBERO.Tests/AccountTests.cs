/*
 * Runs the account use cases end to end: sign-up, adding users and clients, and password-reset
 * requests. Each test sets up state by sending requests through host.Send and reads stored rows
 * back with host.With over a unit of work. Queued integration events only turn into mail after
 * host.ProcessOutbox, so every mail assertion comes after that call. xunit creates a new class
 * instance for each test, so each test gets its own host, and Dispose releases it afterwards.
 */
using FluentValidation;
using LANBERO.Application.Web.UseCases.Clients.Create;
using LANBERO.Application.Web.UseCases.Passwords.Reset;
using LANBERO.Application.Web.UseCases.Users.Create;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Tests;

public class AccountTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    [Fact]
    public async Task Signup_with_an_empty_field_is_refused_by_its_validator()
    {
        // UserSignup is refused with FluentValidation's ValidationException. The commands in the
        // next test raise the application's own ValidationException instead, so the two exception
        // types are not interchangeable in these asserts.
        var error = await Assert.ThrowsAsync<ValidationException>(() => host.Send(new UserSignup
        {
            FirstName = "", LastName = "Lee", Email = "ann@example.com", Password = "secret-1"
        }));

        Assert.Contains(error.Errors, e => e.PropertyName == nameof(UserSignup.FirstName));
    }

    [Fact]
    public async Task A_malformed_email_is_refused_by_signup_adding_a_user_and_adding_a_client()
    {
        // One valid sign-up runs first so that an admin and an organisation exist for
        // AddUserCommand and AddClient. It is also the single user the final count expects.
        var admin = (await host.LoadUser(await host.SignUp()))!;
        const string bad = "ann at example.com";

        await Assert.ThrowsAsync<Application.Common.Exceptions.ValidationException>(() => host.SignUp(bad));
        await Assert.ThrowsAsync<Application.Common.Exceptions.ValidationException>(() => host.Send(new UserSignUpWithPlanCommand
        {
            FirstName = "Bo", LastName = "Ng", Email = bad, Password = "secret-1"
        }));
        await Assert.ThrowsAsync<Application.Common.Exceptions.ValidationException>(() => host.Send(new AddUserCommand
        {
            FirstName = "Bo", LastName = "Ng", Email = bad, AdminUserId = admin.Id, OrgId = admin.Organisation.Id
        }));
        await Assert.ThrowsAsync<Application.Common.Exceptions.ValidationException>(() => host.Send(new AddClient
        {
            OrgId = admin.Organisation.Id, UserId = admin.Id, OrganisationName = "Beta", ContactFirstName = "Bo", ContactLastName = "Ng", ContactEmail = bad
        }));
        // The count stays at 1, which shows that none of the four refused requests stored a user.
        Assert.Equal(1, await host.With(uow => uow.GetRepository<User>().Count()));
    }

    [Fact]
    public async Task Signup_creates_the_organisation_subscribes_it_to_the_free_plan_and_sends_the_activation_email()
    {
        // Free has a price of 0 for both cycles. A plan with this name must exist for sign-up to
        // subscribe the organisation; the next test shows that without it no subscription is made.
        await host.AddPlan("Free", 0, 0);

        var user = (await host.LoadUser(await host.SignUp()))!;

        // No organisation name is given, so the name is built from the user's names: Ann and Lee
        // give "Ann Lee's Organisation".
        Assert.Equal("Ann Lee's Organisation", user.Organisation.Name);
        Assert.Equal("Subscriber", Assert.Single(user.UserRoles).Role.Name);
        // The stored password is a BCrypt hash, so it is checked by verifying the plain text
        // against it, not by comparing strings.
        Assert.True(Utilities.PasswordUtility.BCryptVerifyPassword("secret-1", user.UserAccount!.Password));
        var subscription = await host.With(uow => uow.GetRepository<Subscription>()
            .SingleAsync(new GenericSpecification<Subscription>(x => x.Organisation.Id == user.Organisation.Id).AddIncludes("Plan")));
        Assert.Equal("Free", subscription!.Plan.Name);

        // Sign-up writes exactly one outbox row and sends nothing yet. The row's EventName ends
        // with the event's type name.
        var row = Assert.Single(await host.With(uow => uow.GetRepository<IntegrationOutBox>().Find(x => true)));
        Assert.EndsWith("OrganisationCreatedIntegrationEvent", row.EventName);

        // ProcessOutbox returns the number of rows it handled. The second call returns 0 and adds
        // no mail, so a processed row is not sent again.
        Assert.Equal(1, await host.ProcessOutbox());
        var mail = Assert.Single(host.Mails());
        Assert.Contains("To: \"Ann Lee\" <ann@example.com>", mail);
        // The trailing quote checks that the activation code ends an href value in the mail body.
        Assert.Contains($"https://app.example/activate-account/{user.UserAccount.ActivationCode}\"", mail);

        Assert.Equal(0, await host.ProcessOutbox());
        Assert.Single(host.Mails());
    }

    [Fact]
    public async Task Signup_names_the_organisation_it_is_given_and_subscribes_nothing_without_a_free_plan()
    {
        var user = (await host.LoadUser(await host.SignUp(organisationName: "Acme")))!;

        Assert.Equal("Acme", user.Organisation.Name);
        Assert.Equal(0, await host.With(uow => uow.GetRepository<Subscription>().Count()));
    }

    [Fact]
    public async Task Adding_a_user_resolves_known_roles_and_sends_the_welcome_email()
    {
        var admin = (await host.LoadUser(await host.SignUp()))!;

        // Roles are matched by name: Admin resolves and NoSuchRole is dropped without an error,
        // which leaves one role.
        var id = await host.Send(new AddUserCommand
        {
            FirstName = "Bo", LastName = "Ng", Email = "bo@example.com", AdminUserId = admin.Id, OrgId = admin.Organisation.Id,
            Roles = ["Admin", "NoSuchRole"]
        });

        var user = (await host.LoadUser(id))!;
        Assert.Equal(admin.Organisation.Id, user.Organisation.Id);
        Assert.Equal("Admin", Assert.Single(user.UserRoles).Role.Name);

        await host.ProcessOutbox();
        var mail = Assert.Single(host.Mails(), m => m.Contains("bo@example.com"));
        Assert.Contains("Welcome, Your account activation link.", mail);
        // The double space matches the mail text exactly as the mail renders it.
        Assert.Contains("created for you  by Ann Lee", mail);
        Assert.Contains($"/activate-account/{user.UserAccount!.ActivationCode}\"", mail);
    }

    [Fact]
    public async Task A_reset_request_stores_a_token_and_sends_the_reset_email_once()
    {
        var userId = await host.SignUp();
        // Draining the sign-up event first means the later ProcessOutbox handles only the reset
        // event.
        await host.ProcessOutbox();

        // The command answers true here. The last test shows it also answers true for an unknown
        // address, so the answer alone does not show whether the account exists.
        Assert.True(await host.Send(new ResetPasswordCommand { EmailAddress = "ann@example.com" }));

        var token = Assert.Single(await host.With(uow => uow.GetRepository<UserResetToken>().Find(x => true)));
        await host.ProcessOutbox();
        var mail = Assert.Single(host.Mails(), m => m.Contains("Password Reset"));
        Assert.Contains($"https://app.example/reset-password/{token.ResetCode}\"", mail);
        var row = await host.With(uow => uow.GetRepository<IntegrationOutBox>().SingleAsync(x => x.EventName.EndsWith("ResetCodeGeneratedIntegrationEvent")));
        // After one processing pass the row is Completed, has status PROCESSED and records
        // Attempts as 1.
        Assert.True(row!.Completed);
        Assert.Equal(LANBERO.Shared.Enums.EventStatus.PROCESSED, row.EventStatus);
        Assert.Equal(1, row.Attempts);
    }

    [Fact]
    public async Task A_reset_request_for_an_unknown_email_answers_true_and_sends_nothing()
    {
        Assert.True(await host.Send(new ResetPasswordCommand { EmailAddress = "nobody@example.com" }));

        // An unknown address queues no outbox row, so ProcessOutbox handles 0 rows and no mail
        // goes out.
        Assert.Equal(0, await host.ProcessOutbox());
        Assert.Empty(host.Mails());
    }
}
