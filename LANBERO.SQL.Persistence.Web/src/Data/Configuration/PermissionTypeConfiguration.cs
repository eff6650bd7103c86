/*
 * Maps the PermissionType enumeration to a table with a unique name. It seeds one row for each
 * value that CustomEnumeration.GetAll returns, so migrations follow the values defined in code.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Shared.Enums;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PermissionTypeConfiguration : IEntityTypeConfiguration<PermissionType>
{
    public void Configure(EntityTypeBuilder<PermissionType> builder)
    {
        builder.HasKey(p => p.Id);
        builder.Property(p => p.Name).HasMaxLength(150).IsRequired();
        builder.HasIndex(p => p.Name).IsUnique();
        // Seed rows are keyed by Id, so changing a value's Id or name shows up as a data change in
        // the next migration.
        builder.HasData(CustomEnumeration.GetAll<PermissionType>().Select(e => new PermissionType(e.Id, e.Name)));
    }
}
