/*
 * Maps UserGroup to the UserGroups table with a required name of up to 150 characters, and links
 * each group to its user and role mappings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.RoleAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserGroupConfiguration : EntityTypeConfiguration<UserGroup>
{
    public override void Configure(EntityTypeBuilder<UserGroup> builder)
    {
        base.Configure(builder);
        
        builder.Property(p => p.GroupName).HasMaxLength(150).IsRequired();
        // This is the same relationship that UserGroupMappingConfiguration keys with GroupId.
        builder.HasMany(m => m.Users).WithOne(m => m.Group);
        builder.HasMany(m => m.Roles).WithOne(m => m.Group);
        builder.ToTable("UserGroups");
    }
}
