/*
 * Maps feature type items to the FeatureTypes table, linking each to its plan features and seeding
 * one row per FeatureType enumeration value.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class FeaturesConfiguration : IEntityTypeConfiguration<FeatureTypeItem>
{
    public void Configure(EntityTypeBuilder<FeatureTypeItem> builder)
    {
        builder.HasKey(p => p.Id);
        builder.Property(p => p.Name).HasMaxLength(150).IsRequired();
        builder.Property(p => p.FeatureTypeName).HasMaxLength(250);
        builder.Property(p => p.FeatureStringFormat).HasMaxLength(250);
        // The unique index on Name means two enumeration values sharing a name could not both be
        // seeded.
        builder.HasIndex(p => p.Name).IsUnique();
        
        builder.HasMany(m => m.PlanFeatures)
            .WithOne(o => o.FeatureType)
            .HasForeignKey(f => f.FeatureTypeId);

        // Each seed row reuses the enumeration value's Id and Name, and FeatureTypeName records
        // its runtime type name, or an empty string when that is null.
        builder.HasData(CustomEnumeration.GetAll<FeatureType>()
            .Select(e => new FeatureTypeItem(e.Id, e.Name) 
                { FeatureTypeName = e.GetType().AssemblyQualifiedName ?? "" }));
        
        builder.ToTable("FeatureTypes");
    }


}
