/*
 * Maps UserRole and seeds one row for each UserRoleType enumeration value, so the role table
 * follows the values defined in code.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserRoleTypeConfiguration : IEntityTypeConfiguration<UserRole>
{
    public void Configure(EntityTypeBuilder<UserRole> builder)
    {
        builder.HasKey(p => p.Id);
        builder.Property(p => p.Name).HasMaxLength(150).IsRequired();
        builder.HasIndex(p => p.Name).IsUnique();
        builder.HasMany(m => m.Permissions)
            .WithOne(o => o.UserRoleType)
            .HasForeignKey(f => f.UserRoleTypeId);
        
        builder.HasMany(m => m.Groups).WithOne(m => m.Role);
        builder.HasMany(m => m.Users).WithOne(o => o.Role).HasForeignKey(f => f.RoleId);
        
        // HasData turns these rows into migration inserts keyed by the enumeration ids, so a
        // changed id or name shows up in the next migration. Two entries sharing a name would
        // break the unique name index.
        builder.HasData(
            CustomEnumeration.GetAll<UserRoleType>().Select(e => new UserRole(e.Id, e.Name))
        );
    }
}
