/*
 * Maps Plan to the Plans table after the base configuration. A plan has a required name and
 * description and two owned price values.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.PlanAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PlanConfiguration : EntityTypeConfiguration<Plan>
{
    public override void Configure(EntityTypeBuilder<Plan> builder)
    {
        base.Configure(builder);

        builder.Property(p => p.Description).HasMaxLength(250).IsRequired();
        builder.Property(p => p.Name).HasMaxLength(150).IsRequired();


        // MonthlyPrice and YearlyPrice share one shape, and each is stored as its own amount and
        // currency columns in the Plans row. Precision 18, 2 allows 16 digits before the point and
        // 2 after.
        builder.OwnsOne(p => p.MonthlyPrice, m =>
        {
            m.Property(p => p.Amount).HasColumnType("decimal").HasPrecision(18, 2);
            m.Property(p => p.Currency).HasMaxLength(3).IsRequired();
        });

        builder.OwnsOne(p => p.YearlyPrice, m =>
        {
            m.Property(p => p.Amount).HasColumnType("decimal").HasPrecision(18, 2);
            m.Property(p => p.Currency).HasMaxLength(3).IsRequired();
        });

        // No two plans may share a name.
        builder.HasIndex(p => p.Name).IsUnique();

        builder.ToTable("Plans");
    }
}
