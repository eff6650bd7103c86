/*
 * Maps the Subscription entity for Entity Framework Core. Configure runs the base setup, then
 * ConfigureEntity, then names the table Subscriptions. ConfigureEntity is static and generic over
 * T : Subscription, so the same column and relationship rules fit any builder for Subscription or
 * a derived type.
 */
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration
{
    public class SubscriptionConfiguration : EntityTypeConfiguration<Subscription>
    {
        public override void Configure(EntityTypeBuilder<Subscription> builder)
        {
            base.Configure(builder);

            ConfigureEntity(builder);
            builder.ToTable("Subscriptions");
        }

        public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T : Subscription
        {
            builder.Property(p => p.PaymentRef).HasMaxLength(350);
            builder.Property(p => p.PaymentMode).HasMaxLength(30);
            // datetimeoffset(3) is a SQL Server type that keeps the offset and millisecond
            // precision. The five date columns below use it too.
            builder.Property(p => p.NextBillingDate).HasColumnType("datetimeoffset(3)");
            builder.Property(p => p.StartDate).HasColumnType("datetimeoffset(3)");
            builder.Property(p => p.EndDate).HasColumnType("datetimeoffset(3)");
            builder.Property(p => p.UnSubscribedOn).HasColumnType("datetimeoffset(3)");
            builder.Property(p => p.TrialEndDate).HasColumnType("datetimeoffset(3)");
            builder.Property(p => p.TrialStartDate).HasColumnType("datetimeoffset(3)");
            builder.Property(p => p.BillingCycle).IsRequired(true);
            builder.Property(p => p.Status).IsRequired(true);
            // Plan has no collection back, so many subscriptions can share one plan.
            builder.HasOne(p => p.Plan).WithMany();
            // One-to-one with the current history row, keyed by a CurrentPlanHistoryId column on
            // the Subscription side.
            builder.HasOne(p => p.CurrentPlanHistory).WithOne().HasForeignKey<Subscription>("CurrentPlanHistoryId");

            // Each history points back through a Subscription navigation and a SubscriptionId key.
            // NoAction keeps the database from cascading a subscription delete to its histories.
            builder.HasMany(p => p.PlanHistories).WithOne("Subscription").HasForeignKey("SubscriptionId").OnDelete(DeleteBehavior.NoAction);
            // Subscription holds OrganisationId, so it is the dependent side of this one-to-one.
            builder.HasOne(p => p.Organisation).WithOne("Subscription").HasForeignKey<Subscription>("OrganisationId");
        }
    }
}
