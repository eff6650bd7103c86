/*
 * Maps PlanFeature as a row joining a Plan and a FeatureType, carrying a required key and value.
 * No table name is set here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.PlanAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PlanFeatureConfiguration : EntityTypeConfiguration<PlanFeature>
{
    public override void Configure(EntityTypeBuilder<PlanFeature> builder)
    {
        base.Configure(builder);

        builder.Property(p => p.FeatureKey).HasMaxLength(200).IsRequired();
        builder.Property(p => p.FeatureValue).HasMaxLength(100).IsRequired();

        builder.HasOne(p => p.Plan)
       .WithMany(m => m.PlanFeatures)
       .HasForeignKey(f => f.PlanId);

        builder.HasOne(p => p.FeatureType)
            .WithMany(m => m.PlanFeatures)
            .HasForeignKey(f => f.FeatureTypeId);

        // A plan may hold the same feature type more than once only under different keys. For
        // example, two rows with equal PlanId, FeatureTypeId and FeatureKey fail on insert.
        builder.HasIndex(i => new
        {
            i.PlanId,
            i.FeatureTypeId,
            i.FeatureKey
        }).IsUnique();

    }
}
