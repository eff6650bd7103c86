/*
 * Maps UserOrganisation to the UserOrganisations table, including admins, subscription, a parent
 * and client hierarchy, and indexes for webhook key and external id lookups.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserOrganisationConfiguration : EntityTypeConfiguration<UserOrganisation>
{
    public override void Configure(EntityTypeBuilder<UserOrganisation> builder)
    {
        base.Configure(builder);
        ConfigureEntity(builder);
    }

    /// <summary>
    /// This is generic over subtypes, so an entity deriving from UserOrganisation can reuse these
    /// mappings; Configure calls it after the base setup.
    /// </summary>
    public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T: UserOrganisation
    {
        builder.Property(p => p.Name).HasMaxLength(150).IsRequired();
        builder.HasMany(p => p.Users);
        builder.HasMany(p => p.Admins)
            .WithOne("UserOrganisation")
            .HasForeignKey("OrganisationId");
        // In a one-to-one relationship EF cannot infer which side holds the key, so the type
        // argument puts OrganisationId on Subscription.
        builder.HasOne(p => p.Subscription)
            .WithOne("Organisation")
            .HasForeignKey<Domain.Web.Entities.SubscriptionAggregate.Subscription>("OrganisationId");
        // This is a self-reference: each organisation may have one parent, which lists it among
        // its Clients.
        builder.HasOne(p => p.ParentOrganisation)
            .WithMany("Clients")
            .HasForeignKey("ParentOrganisationId");
        builder.Property(p => p.WebHookApiKey).HasMaxLength(400);
        builder.Property(p => p.ExternalUserId).HasMaxLength(200);
        builder.HasIndex(i => i.ExternalUserId);
        builder.HasIndex(i => i.WebHookApiKey);
        builder.HasIndex("ExternalUserId", "ParentOrganisationId");
        builder.HasIndex("ParentOrganisationId");
        builder.Ignore(p => p.Location);

        builder.ToTable("UserOrganisations");
    }
}
