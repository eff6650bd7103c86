// A caller's part: register the two layers, create the schema, send a handful of requests, run the
// outbox processor once and show what came back. Usage: dotnet run -- [folder]
using System.IdentityModel.Tokens.Jwt;
using JWTTokenHelper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using LANBERO.Application.Common.IntegrationEvents;
using LANBERO.Application.Web;
using LANBERO.Application.Web.Common.Services;
using LANBERO.Application.Web.UseCases.Passwords.Reset;
using LANBERO.Application.Web.UseCases.Plans.Create;
using LANBERO.Application.Web.UseCases.Users.Authenticate.DTO;
using LANBERO.Application.Web.UseCases.Users.Fetch;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.SQL.Persistence.Web;
using LANBERO.SQL.Persistence.Web.Common;

// With no argument a fresh temp folder is used, so each run starts empty.
var folder = Path.GetFullPath(args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("lanbero-example").FullName);
// Emails are written as .eml files into this pickup folder, listed at the end.
var mailFolder = Directory.CreateDirectory(Path.Combine(folder, "mail")).FullName;

var services = new ServiceCollection();
services.AddLogging();
services.AddApplication();
services.AddPersistence(options => options.UseSqlite($"Data Source={Path.Combine(folder, "lanbero.db")}"));
// The key is ASCII, so its UTF-8 length is its character count and must stay at 32 or more.
services.AddSingleton(new JwtConfig { Audience = "LANBERO", Issuer = "LANBERO Solutions", JwtKey = "example-signing-key-of-at-least-32-bytes" });
services.AddSingleton(new EmailSettings { BaseLink = "https://portal.example", PickupDirectory = mailFolder });
await using var provider = services.BuildServiceProvider();

// Each request gets its own scope, so scoped services such as the context are never shared between
// requests.
async Task<T> Send<T>(IRequest<T> request)
{
    using var scope = provider.CreateScope();
    return await scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
}

using (var scope = provider.CreateScope())
{
    var database = scope.ServiceProvider.GetRequiredService<DbContextBase>().Database;
    // Deleting first drops any schema left by an earlier run in the same folder.
    database.EnsureDeleted();
    database.EnsureCreated();
}

// The free plan is added before signup, which subscribes the new organisation to a plan named
// Free.
var plan = await Send(new AddPlanCommand
{
    PlanName = "Free", PlanDescription = "The free plan", MonthlyCharge = 0, Currency = "EUR", YearlyCharge = 0, YearlyCurrency = "EUR"
});
Console.WriteLine($"Plan added: {plan.Name} ({plan.Id}), public: {plan.IsPublic}");

var userId = await Send(new UserSignup { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Password = "secret-password" });
Console.WriteLine($"Signed up: user {userId}");

var token = await Send(new UserRegistrationTokenQuery
{
    UserCredential = new UserCredentialDTO { UserName = "ann@example.com", Password = "secret-password" }
});
// Only the first 40 characters of the token are printed.
Console.WriteLine($"Logged in: token valid for {token.ExpiresIn} s: {token.Token[..40]}...");

// The token's "group" claim carries the user's organisation.
var organisationId = Guid.Parse(new JwtSecurityTokenHandler().ReadJwtToken(token.Token).Claims.Single(c => c.Type == "group").Value);
var users = await Send(new GetUsersQuery { OrganisationId = organisationId });
Console.WriteLine($"Users of the organisation: {users.TotalCount}");
foreach (var user in users.Items)
{
    Console.WriteLine($"  {user.FirstName} {user.LastName} <{user.Email}> roles: {string.Join(", ", user.Roles ?? [])}");
}

Console.WriteLine($"Password reset asked: {await Send(new ResetPasswordCommand { EmailAddress = "ann@example.com" })}");

// Files present now are excluded below, so only mail written by the outbox run is listed.
var earlierMails = Directory.GetFiles(mailFolder, "*.eml");
using (var scope = provider.CreateScope())
{
    // Signup and the reset request only queued events; the emails are written here.
    var sent = await scope.ServiceProvider.GetRequiredService<IntegrationEventProcessor>().ProcessPendingAsync();
    Console.WriteLine($"Outbox events handled: {sent}");
}

foreach (var mail in Directory.GetFiles(mailFolder, "*.eml").Except(earlierMails))
{
    Console.WriteLine($"Email written: {mail}");
}
