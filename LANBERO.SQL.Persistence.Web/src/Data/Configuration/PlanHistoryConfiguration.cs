/*
 * Maps PlanHistory to the PlanHistory table. Configure runs the base configuration and then the
 * static generic ConfigureEntity, which holds the column rules so a type derived from PlanHistory
 * can apply them to its own builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PlanHistoryConfiguration : EntityTypeConfiguration<PlanHistory>
{
    public override void Configure(EntityTypeBuilder<PlanHistory> builder)
    {
        base.Configure(builder);

        PlanHistoryConfiguration.ConfigureEntity(builder);
        builder.ToTable("PlanHistory");
    }
    public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T : PlanHistory
    {
        builder.Property(p => p.StartDate).HasColumnType("datetimeoffset(3)");
        builder.Property(p => p.EndDate).HasColumnType("datetimeoffset(3)");
        // The foreign key is named by a string, so PlanId need not exist on the class. Plan has no
        // collection pointing back.
        builder.HasOne(p => p.Plan).WithMany().HasForeignKey("PlanId");
        builder.Property(p => p.BillingCycle).IsRequired();
        // Money is owned, so it is stored as amount and currency columns in the same row.
        builder.OwnsOne(p => p.Money, m =>
        {
            m.Property(p => p.Amount).HasColumnType("decimal").HasPrecision(18, 2);
            m.Property(p => p.Currency).HasMaxLength(3).IsRequired();
        });
    }
}
