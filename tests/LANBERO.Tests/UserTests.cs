/*
 * These tests cover signup and login tokens, the short-lived signup-settings token, changing a
 * user's names, flags and roles, reading users, turning role permissions into claims, and
 * recording a user import file. Each test gets a fresh TestHost. Users are created through the
 * signup and add-user requests, then read back either through the project's queries or straight
 * from a repository. Tokens are only parsed, never validated, so the tests look at their claims
 * and lifetimes.
 */
using System.IdentityModel.Tokens.Jwt;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Web.UseCases.ApplicationSettings.Commands;
using LANBERO.Application.Web.UseCases.Permissions.Queries;
using LANBERO.Application.Web.UseCases.Users.Authenticate.DTO;
using LANBERO.Application.Web.UseCases.Users.Create;
using LANBERO.Application.Web.UseCases.Users.Fetch;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Events;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Users;
using LANBERO.Application.Web.UseCases.Users.Specification;

namespace LANBERO.Tests;

public class UserTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    /// <summary>
    /// ReadJwtToken only parses the token; it does not check the signature or the expiry.
    /// </summary>
    private static JwtSecurityToken Read(string token) => new JwtSecurityTokenHandler().ReadJwtToken(token);

    /// <summary>
    /// The new user joins the admin's organisation and is given no roles.
    /// </summary>
    private Task<Guid> AddUser(User admin, string first, string email) => host.Send(new AddUserCommand
    {
        FirstName = first, LastName = "Ng", Email = email, AdminUserId = admin.Id, OrgId = admin.Organisation.Id
    });

    [Fact]
    public async Task Signup_with_plan_gives_a_token_of_the_new_organisation_and_an_otp()
    {
        var token = await host.Send(new UserSignUpWithPlanCommand
        {
            FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Password = "secret-1"
        });

        var user = Assert.Single(await host.With(uow => uow.GetRepository<User>().Find(new UserWithUserAccountSpecification())));
        // The "group" claim carries the new organisation's id as a string.
        Assert.Equal(user.Organisation.Id.ToString(), Read(token.Token).Claims.Single(c => c.Type == "group").Value);
        // The signup stores a one-time code of exactly six digits on the account.
        Assert.Matches("^[0-9]{6}$", user.UserAccount!.OTPCode);
    }

    [Fact]
    public async Task Login_gives_a_token_for_the_right_password_only()
    {
        var userId = await host.SignUp();

        var token = await host.Send(new UserRegistrationTokenQuery { UserCredential = new UserCredentialDTO { UserName = "ann@example.com", Password = "secret-1" } });
        Assert.Equal(userId.ToString(), Read(token.Token).Subject);

        // ThrowsAnyAsync accepts any exception type for a wrong password. An unknown user name, by
        // contrast, must raise ForbiddenAccessException.
        await Assert.ThrowsAnyAsync<Exception>(() => host.Send(new UserRegistrationTokenQuery
        {
            UserCredential = new UserCredentialDTO { UserName = "ann@example.com", Password = "wrong" }
        }));
        await Assert.ThrowsAsync<ForbiddenAccessException>(() => host.Send(new UserRegistrationTokenQuery
        {
            UserCredential = new UserCredentialDTO { UserName = "nobody@example.com", Password = "secret-1" }
        }));
    }

    [Fact]
    public async Task Signup_settings_token_carries_the_stored_view_for_360_seconds()
    {
        await host.With(async uow =>
        {
            await uow.GetRepository<SiteSettings>().Add(new SiteSettings("SignUpSetting", "SignUpView", "compact"));
            // Both rows share the second value "SignUpView". The token must carry "compact", so
            // the lookup must match on "SignUpSetting" as well.
            await uow.GetRepository<SiteSettings>().Add(new SiteSettings("Other", "SignUpView", "wide"));
            return await uow.SaveChangesAsync();
        });

        var token = await host.Send(new IntSignupCommand());

        var jwt = Read(token.Token);
        Assert.Equal(360, token.ExpiresIn);
        Assert.Equal("compact", jwt.Claims.Single(c => c.Type == "view").Value);
        // A one-second margin on each side allows for rounding of the token's time claims.
        Assert.InRange((jwt.ValidTo - jwt.ValidFrom).TotalSeconds, 359, 361);
    }

    [Fact]
    public async Task Patching_a_user_changes_names_flags_and_roles()
    {
        var admin = (await host.LoadUser(await host.SignUp()))!;
        var id = await host.Send(new AddUserCommand
        {
            FirstName = "Bo", LastName = "Ng", Email = "bo@example.com", AdminUserId = admin.Id, OrgId = admin.Organisation.Id, Roles = ["Admin"]
        });

        // EmailVerified and Roles drive account activation and role membership.
        await host.Send(new PatchUserCommand
        {
            OrgId = admin.Organisation.Id,
            UserDto = new UserDTO { Id = id, FirstName = "Bob", LastName = "Ngo", AccountLocked = false, EmailVerified = true, Roles = ["Subscriber"] }
        });

        var user = (await host.LoadUser(id))!;
        Assert.Equal(("Bob", "Ngo"), (user.FirstName, user.LastName));
        Assert.False(user.UserAccount!.AccountLocked);
        Assert.True(user.UserAccount.AccountActivated);
        // The patch replaces the roles: "Admin" is gone, and only "Subscriber" remains.
        Assert.Equal("Subscriber", Assert.Single(user.UserRoles).Role.Name);
    }

    [Fact]
    public async Task Patching_a_user_of_another_organisation_is_refused()
    {
        var id = await host.SignUp();

        // The organisation id is random, so it does not match the user's own organisation.
        await Assert.ThrowsAsync<ValidationException>(() => host.Send(new PatchUserCommand
        {
            OrgId = Guid.NewGuid(), UserDto = new UserDTO { Id = id, FirstName = "Bob", LastName = "Ngo" }
        }));
    }

    [Fact]
    public async Task Users_are_read_one_by_id_and_a_page_at_a_time_narrowed_by_the_filter()
    {
        var admin = (await host.LoadUser(await host.SignUp()))!;
        await AddUser(admin, "Bo", "bo@example.com");
        await AddUser(admin, "Cy", "cy@example.com");
        // This user belongs to a different organisation, so the admin's organisation holds three
        // users: the admin, Bo and Cy.
        await host.SignUp("other@example.com");

        var one = await host.Send(new GetUserByIdQuery { OrgId = admin.Organisation.Id, UserId = admin.Id });
        Assert.Equal("ann@example.com", one.Email);
        // A signup gives the new user the "Subscriber" role.
        Assert.Equal(["Subscriber"], one.Roles!);

        var all = await host.Send(new GetUsersQuery { OrganisationId = admin.Organisation.Id });
        Assert.Equal(3, all.TotalCount);
        var page = await host.Send(new GetUsersQuery { OrganisationId = admin.Organisation.Id, Filter = "Cy", PageSize = 1 });
        Assert.Equal("cy@example.com", Assert.Single(page.Items).Email);
        // TotalCount counts only the users that match the filter, not the whole organisation.
        Assert.Equal(1, page.TotalCount);
    }

    [Fact]
    public async Task Permissions_of_the_user_roles_become_permission_claims()
    {
        var user = (await host.LoadUser(await host.SignUp()))!;

        var permissions = await host.Send(new GetUserPermissions { OrgId = user.Organisation.Id, UserId = user.Id });
        // The four permissions come from the role the signup gives. Order() makes this check
        // independent of order.
        Assert.Equal(["PaymentManagement", "SubscriptionConfiguration", "SubscriptionManagement", "UserManagement"], permissions.Order());

        var claims = new AuthenticationClaims(user.Id, user.Organisation.Id);
        // The published event fills the same claims object in place.
        await host.Publish(new BuildClaimsEvent(claims));
        // The claims must come in the same order as the permissions query returns them, each with
        // the type "Permission".
        Assert.Equal(permissions.Select(p => ("Permission", p)), claims.Claims.Select(c => (c.Type, c.Value)));
        Assert.Empty(await host.Send(new GetUserPermissions { OrgId = Guid.NewGuid(), UserId = user.Id }));
    }

    [Fact]
    public async Task A_user_import_file_is_recorded_with_its_outbox_row_and_read_back()
    {
        var user = (await host.LoadUser(await host.SignUp()))!;
        await host.ProcessOutbox();

        await host.Send(new CreateUserImportFileCommand { OrgId = user.Organisation.Id, FileLocation = "imports/users.csv" });

        var file = Assert.Single(await host.With(uow => uow.GetRepository<UserImportFile>().Find(x => true)));
        var read = await host.Send(new GetUserImportFileByIdQuery { Id = file.Id });
        Assert.Equal(("imports/users.csv", user.Organisation.Id), (read.FileLocation, read.Organisation.Id));
        // The signed-up user is the organisation's only admin.
        Assert.Equal(user.Id, read.Organisation.Admins.Single().Admin.Id);
        var row = await host.With(uow => uow.GetRepository<IntegrationOutBox>().SingleAsync(x => x.EventName.EndsWith("UserImportFileIntegrationEvent")));
        // The outbox row for the import is found by the end of its event name, and its data
        // contains the file's id.
        Assert.Contains(file.Id.ToString(), row!.Data);
        // An unknown file id gives an ArgumentNullException instead of a result.
        await Assert.ThrowsAsync<ArgumentNullException>(() => host.Send(new GetUserImportFileByIdQuery { Id = Guid.NewGuid() }));
    }
}
