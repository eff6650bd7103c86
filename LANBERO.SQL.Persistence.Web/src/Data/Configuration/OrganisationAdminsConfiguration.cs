/*
 * Links each organisation admin row to a single user through a UserId key, and to the organisation
 * whose Admins collection holds it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class OrganisationAdminsConfiguration : EntityTypeConfiguration<OrganisationAdmin>
{
    public override void Configure(EntityTypeBuilder<OrganisationAdmin> builder)
    {
        base.Configure(builder);
        // The relationship is one-to-one with the user. NoAction means the database will not
        // delete this row along with the user.
        builder.HasOne(p => p.Admin)
            .WithOne()
            .HasForeignKey<OrganisationAdmin>("UserId")
            .OnDelete(DeleteBehavior.NoAction);

        builder.HasOne(p => p.UserOrganisation)
            .WithMany(p=>p.Admins)
            .HasForeignKey("OrganisationId");
    }
}
