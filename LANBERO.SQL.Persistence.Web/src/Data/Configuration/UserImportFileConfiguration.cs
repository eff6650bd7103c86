/*
 * Maps UserImportFile to the UserImportFiles table with a required file location of up to 500
 * characters and a reference to its organisation.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserImportFileConfiguration : EntityTypeConfiguration<UserImportFile>
{
    public override void Configure(EntityTypeBuilder<UserImportFile> builder)
    {
        base.Configure(builder);

        builder.Property(p => p.FileLocation).HasMaxLength(500).IsRequired();

        // With NoAction, deleting an organisation is not cascaded in the database to its import
        // files.
        builder.HasOne(p => p.Organisation)
            .WithMany()
            .HasForeignKey("OrganisationId")
            .OnDelete(DeleteBehavior.NoAction);

        builder.ToTable("UserImportFiles");
    }
}
