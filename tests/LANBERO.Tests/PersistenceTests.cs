/*
 * Exercises the unit of work directly through host.With. It covers the seeded schema rows, add,
 * update, find and remove through repositories, and unique-constraint failures in
 * SaveChangesAsync. It also covers transactions, out-of-scope repositories, raw SQL and
 * specification paging. Each host.With call hands its lambda a unit of work and returns the
 * lambda's result. NewPlan and NewUser build domain objects through their factories and unwrap the
 * Value of each Money and EmailAddress result.
 */
using LANBERO.Application.Common;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;
using LANBERO.SQL.Persistence.Web.Common;

namespace LANBERO.Tests;

/// <summary>
/// The unit of work and its repositories on the SQLite stand-in.
/// </summary>
public class PersistenceTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    /// <summary>
    /// The yearly price is ten times the monthly one, so NewPlan("Pro", 20) is priced at 20 and 200
    /// EUR.
    /// </summary>
    private static Plan NewPlan(string name, decimal monthly = 10) =>
        Plan.CreatePlan(name, name + " plan", Money.Create(monthly, "EUR").Value, Money.Create(monthly * 10, "EUR").Value);

    /// <summary>
    /// Each user gets its own new organisation, named from its email.
    /// </summary>
    private static User NewUser(string email) =>
        new("Ann", "Lee", EmailAddress.Create(email).Value, new UserOrganisation("Org " + email, new List<User>()));

    private Task<int> CountPlans() => host.With(uow => uow.GetRepository<Plan>().Count());

    [Fact]
    public async Task Schema_is_created_with_its_seeds()
    {
        // The seeds are 3 roles, 5 permission types, 7 role permissions and one feature type.
        Assert.Equal(3, await host.With(uow => uow.GetGenericRepository<UserRole>().Count()));
        Assert.Equal(5, await host.With(uow => uow.GetGenericRepository<PermissionType>().Count()));
        Assert.Equal(7, await host.With(uow => uow.GetRepository<RolePermission>().Count()));
        var featureType = await host.With(uow => uow.GetGenericRepository<FeatureTypeItem>().SingleAsync(x => true));
        // Type.GetType returns null when it cannot resolve the stored name, which would fail this
        // equality, so the name must resolve to UserLimitFeature.
        Assert.Equal(typeof(UserLimitFeature), Type.GetType(featureType!.FeatureTypeName));
    }

    [Fact]
    public async Task Add_update_find_and_remove_go_through_one_save()
    {
        var plan = NewPlan("Basic");
        await host.With(async uow =>
        {
            await uow.GetRepository<Plan>().Add(plan);
            return (await uow.SaveChangesAsync()).Value;
        });

        await host.With(async uow =>
        {
            // The plan is loaded again in a separate host.With call, edited, and marked by Update
            // so that the save writes the change.
            var stored = await uow.GetRepository<Plan>().SingleAsync(plan.Id);
            stored!.SetDescription("Changed");
            uow.GetRepository<Plan>().Update(stored);
            return (await uow.SaveChangesAsync()).Value;
        });

        var found = await host.With(uow => uow.GetRepository<Plan>().Find(x => x.Description == "Changed"));
        Assert.Equal(plan.Id, Assert.Single(found).Id);
        Assert.True(await host.With(uow => uow.GetRepository<Plan>().Contains(new GenericSpecification<Plan>(x => x.Name == "Basic"))));

        await host.With(async uow =>
        {
            uow.GetRepository<Plan>().Remove(plan);
            return (await uow.SaveChangesAsync()).Value;
        });
        Assert.Equal(0, await CountPlans());
    }

    [Fact]
    public async Task The_generic_and_the_entity_repository_of_one_entity_are_cached_apart()
    {
        // Both repositories come from the same unit of work. Their different concrete types show
        // that the generic repository and the entity repository for Plan are cached separately.
        var (generic, repository) = await host.With(uow => Task.FromResult((uow.GetGenericRepository<Plan>(), uow.GetRepository<Plan>())));

        Assert.IsType<GenericRepository<Plan>>(generic);
        Assert.IsType<Repository<Plan>>(repository);
    }

    [Fact]
    public async Task A_duplicate_unique_value_is_a_failed_result()
    {
        var result = await host.With(async uow =>
        {
            await uow.GetRepository<User>().Add(NewUser("same@example.com"));
            await uow.GetRepository<User>().Add(NewUser("same@example.com"));
            return await uow.SaveChangesAsync();
        });

        // Breaking a unique constraint does not throw from the save. It returns a failed result
        // with code 1010 and the database message, and reading Value on that result throws
        // InvalidOperationException.
        Assert.False(result.IsSuccess);
        Assert.Contains("UNIQUE", result.Error);
        Assert.Equal(1010, result.Code);
        Assert.Throws<InvalidOperationException>(() => result.Value);
    }

    [Fact]
    public async Task A_rolled_back_transaction_leaves_nothing()
    {
        await host.With(async uow =>
        {
            // The rollback undoes the row even though SaveChangesAsync already ran inside the
            // transaction, so the later count is 0.
            using var transaction = uow.BeginTransaction();
            await uow.GetRepository<Plan>().Add(NewPlan("Basic"));
            await uow.SaveChangesAsync();
            transaction.Rollback();
            return 0;
        });

        Assert.Equal(0, await CountPlans());
    }

    [Fact]
    public async Task An_out_of_scope_repository_reads_through_its_own_context()
    {
        var plan = NewPlan("Basic");
        await host.With(async uow =>
        {
            await uow.GetRepository<Plan>().Add(plan);
            await uow.SaveChangesAsync();

            // outofScope: true gives a repository with its own context, disposed by the using. It
            // reads the saved row as a new instance rather than returning the tracked plan object.
            using var outOfScope = uow.GetRepository<Plan>(outofScope: true);
            var read = await outOfScope.SingleAsync(plan.Id);
            Assert.NotNull(read);
            Assert.NotSame(plan, read);
            return 0;
        });
    }

    [Fact]
    public async Task Raw_sql_runs_and_specifications_build_sql()
    {
        await host.With(async uow =>
        {
            await uow.GetRepository<Plan>().AddRange([NewPlan("Basic"), NewPlan("Pro", 20)]);
            await uow.SaveChangesAsync();
            // The raw UPDATE runs only after the save that wrote both plans, so the Pro row
            // already exists when it executes.
            await uow.ExecuteSqlAsync("UPDATE Plans SET IsPublic = 1 WHERE Name = 'Pro'");
            return 0;
        });

        var publicPlans = await host.With(uow => Task.FromResult(uow.QuerySqlAsync<Plan>("SELECT * FROM Plans WHERE IsPublic = 1").ToList()));
        Assert.Equal("Pro", Assert.Single(publicPlans).Name);

        // GetSQL only renders the query text. AddPaging adds the LIMIT clause that the test looks
        // for.
        var sql = await host.With(uow => Task.FromResult(uow.GetRepository<Plan>().GetSQL(GenericSpecification<Plan>.Build(x => x.IsPublic).AddPaging(2, 5))));
        Assert.Contains("FROM \"Plans\"", sql);
        Assert.Contains("LIMIT", sql);
    }

    [Fact]
    public async Task Paged_specification_counts_all_matches_and_orders()
    {
        await host.With(async uow =>
        {
            await uow.GetRepository<Plan>().AddRange([NewPlan("A", 1), NewPlan("B", 2), NewPlan("C", 3)]);
            return (await uow.SaveChangesAsync()).Value;
        });

        // Sorting by name descending gives C, B, A. Page 2 with a page size of 2 holds only A,
        // while Total counts all 3 matches.
        var spec = GenericSpecification<Plan>.Build().AddOrderByDesc(x => x.Name!).AddPaging(2, 2);
        var page = await host.With(uow => uow.GetRepository<Plan>().Find(spec));

        Assert.Equal(3, spec.Total);
        Assert.Equal("A", Assert.Single(page).Name);
    }
}
