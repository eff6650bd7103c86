/*
 * These tests cover adding, changing, reading and paging plans, storing a plan's feature settings,
 * and the pricing views built from plans. Every request goes through the project's own handlers
 * via TestHost. xUnit builds a new instance of the class for each test, so each test starts on an
 * empty database. The two helpers fix the price and currency values that the assertions then look
 * for.
 */
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Web.UseCases.Plans.Commands;
using LANBERO.Application.Web.UseCases.Plans.Create;
using LANBERO.Application.Web.UseCases.Plans.Fetch;
using LANBERO.Application.Web.UseCases.Plans.Queries;
using LANBERO.Application.Web.UseCases.Pricing.Fetch;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs.Plans;
using LANBERO.Shared.Enums;

namespace LANBERO.Tests;

/// <summary>
/// Plans, their feature settings and pricing.
/// </summary>
public class PlanTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    /// <summary>
    /// The yearly charge is ten times the monthly one, so 10 gives 100. The monthly currency is EUR
    /// and the yearly one is USD, so a mapping that swaps the two currencies fails the assertions.
    /// </summary>
    private Task<PlanDTO> AddPlan(string name, decimal monthly = 10, bool isPublic = true) => host.Send(new AddPlanCommand
    {
        PlanName = name, PlanDescription = name + " plan", MonthlyCharge = monthly, Currency = "EUR",
        YearlyCharge = monthly * 10, YearlyCurrency = "USD", IsPublic = isPublic
    });

    /// <summary>
    /// Sends one UserLimitFeature carrying only MaxUsers. The later tests expect this value to be
    /// stored under the key "MaxUsers".
    /// </summary>
    private Task StoreMaxUsers(Guid planId, int maxUsers) =>
        host.Send(new StoreFeatures { PlanId = planId, FeatureTypes = [new UserLimitFeature(1, "UserLimit") { MaxUsers = maxUsers }] });

    [Fact]
    public async Task A_plan_is_added_and_changed()
    {
        var plan = await AddPlan("Basic");
        // The DTO returned by the add call already carries the input under new names:
        // MonthlyCharge becomes MonthlyPrice and Currency becomes MonthlyCurrency.
        Assert.Equal(("Basic", 10m, "EUR", 100m, "USD", true),
            (plan.Name, plan.MonthlyPrice, plan.MonthlyCurrency, plan.YearlyPrice, plan.YearlyCurrency, plan.IsPublic));

        // The same DTO that was returned by the add call is edited and sent back whole as the
        // update.
        plan.Name = "Basic+";
        plan.Description = "More";
        plan.MonthlyPrice = 12;
        plan.YearlyCurrency = "GBP";
        plan.IsPublic = false;
        await host.Send(new UpdatePlanCommand { PlanDTO = plan });

        // The plan is read through a new scope, so the assertion sees what was saved rather than
        // an object still held in memory.
        var stored = await host.With(uow => uow.GetRepository<Plan>().SingleAsync(plan.Id));
        Assert.Equal(("Basic+", "More", 12m, "GBP", false),
            (stored!.Name, stored.Description, stored.MonthlyPrice.Amount, stored.YearlyPrice.Currency, stored.IsPublic));
        // The new name set by the update now blocks adding another plan under that name.
        await Assert.ThrowsAsync<InvalidOperationException>(() => AddPlan("Basic+"));
    }

    [Fact]
    public async Task A_plan_a_page_of_plans_and_the_private_free_plan_as_default_are_read()
    {
        var basic = await AddPlan("Basic");
        await AddPlan("Open", 0);
        await AddPlan("Hidden", 5, false);
        var free = await AddPlan("Free", 0, false);

        var read = await host.Send(new GetPlanQuery { PlanId = basic.Id });
        // Four plans with a page size of 3 give 2 pages, and page 2 holds the single leftover
        // plan. The private plans are counted too.
        var page = await host.Send(new GetPlansQuery { PageNumber = 2, PageSize = 3 });
        var byDefault = await host.Send(new GetDefaultPlan());

        Assert.Equal(("Basic", 10m, "EUR"), (read.Name, read.MonthlyPrice, read.MonthlyCurrency));
        Assert.Equal((4, 2), (page.TotalCount, page.TotalPages));
        Assert.Single(page.Items);
        // Both "Open" and "Free" cost 0, and both "Hidden" and "Free" are private. Only "Free" is
        // both, and it is the one returned as the default.
        Assert.Equal(free.Id, byDefault.Id);
    }

    [Fact]
    public async Task Feature_settings_are_stored_and_read_back()
    {
        var plan = await AddPlan("Basic");

        await StoreMaxUsers(plan.Id, 5);

        var feature = await host.Send(new GetPlanFeature { PlanId = plan.Id, FeatureId = UserLimitFeature.UserLimit.Id });
        Assert.Equal(5, Assert.IsType<UserLimitFeature>(feature).MaxUsers);
        var features = await host.Send(new GetPlanFeatures { PlanId = plan.Id });
        Assert.Equal(5, Assert.IsType<UserLimitFeature>(Assert.Single(features)).MaxUsers);
    }

    [Fact]
    public async Task Storing_settings_again_changes_the_stored_row_and_the_same_values_again_change_nothing()
    {
        var plan = await AddPlan("Basic");
        await StoreMaxUsers(plan.Id, 5);

        await StoreMaxUsers(plan.Id, 7);
        // Sending the same value a second time must neither add a row nor fail.
        await StoreMaxUsers(plan.Id, 7);

        var row = Assert.Single(await host.With(uow => uow.GetRepository<PlanFeature>().Find(x => x.PlanId == plan.Id)));
        // The setting is stored as one row per plan, keyed by the property name, with the value
        // kept as text.
        Assert.Equal(("MaxUsers", "7"), (row.FeatureKey, row.FeatureValue));
    }

    [Fact]
    public async Task Pricing_shows_one_plan_and_the_public_plans_with_their_features()
    {
        var basic = await AddPlan("Basic");
        var pro = await AddPlan("Pro", 20);
        await AddPlan("Hidden", 5, false);
        await StoreMaxUsers(pro.Id, 50);

        var one = await host.Send(new GetPricingQuery { PlanId = basic.Id });
        // "Hidden" is private, so it is left out and only the two public plans are counted.
        var all = await host.Send(new GetPricingsQuery());

        Assert.Equal(("Basic", "EUR", 10m, 100m), (one.Title, one.Currency, one.MonthlyPrice, one.YearlyPrice));
        Assert.Equal(2, all.TotalCount);
        // Order() makes the check independent of the order the items come back in.
        Assert.Equal(["Basic", "Pro"], all.Items.Select(x => x.Title).Order());
        var features = all.Items.ToDictionary(x => x.Title, x => Assert.Single(x.Features));
        Assert.Equal(("UserLimit", "MaxUsers: 50"), (features["Pro"].Name, features["Pro"].Description));
        // Basic has no stored setting, yet it still lists the feature, described with the value 0.
        Assert.Equal("MaxUsers: 0", features["Basic"].Description);
    }

    [Fact]
    public async Task Unknown_plan_ids_are_refused()
    {
        var plan = await AddPlan("Basic");
        plan.Id = Guid.NewGuid();

        // Each path reports an unknown plan in its own way: a validation error with a message, a
        // NotFoundException, or an exception of the exact base type Exception.
        var error = await Assert.ThrowsAsync<ValidationException>(() => host.Send(new UpdatePlanCommand { PlanDTO = plan }));
        Assert.Equal("Plan does not exist", error.Message);
        await Assert.ThrowsAsync<NotFoundException>(() => host.Send(new GetPricingQuery { PlanId = plan.Id }));
        Assert.Equal("Unknown plan", (await Assert.ThrowsAsync<Exception>(() => StoreMaxUsers(plan.Id, 5))).Message);
    }

    [Fact]
    public async Task Plan_validators_refuse_bad_requests()
    {
        var plan = await AddPlan("Basic");
        // The four-letter code makes the update fail validation.
        plan.MonthlyCurrency = "EURO";

        await TestHost.AssertRefused(() => AddPlan(""), nameof(AddPlanCommand.PlanName));
        await TestHost.AssertRefused(() => host.Send(new UpdatePlanCommand { PlanDTO = plan }), "PlanDTO.MonthlyCurrency");
        await TestHost.AssertRefused(() => host.Send(new GetPlanQuery()), nameof(GetPlanQuery.PlanId));
        await TestHost.AssertRefused(() => host.Send(new GetPlansQuery { PageNumber = 0 }), nameof(GetPlansQuery.PageNumber));
        await TestHost.AssertRefused(() => host.Send(new GetPricingQuery()), nameof(GetPricingQuery.PlanId));
        // The refused update left the stored currency unchanged.
        Assert.Equal("EUR", (await host.Send(new GetPlanQuery { PlanId = plan.Id })).MonthlyCurrency);
    }
}
