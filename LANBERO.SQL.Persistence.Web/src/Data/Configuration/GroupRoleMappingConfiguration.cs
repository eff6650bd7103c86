/*
 * Configures the join entity between roles and user groups, linking it to both sides through
 * string-named foreign keys RoleId and GroupId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.RoleAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class GroupRoleMappingConfiguration : EntityTypeConfiguration<UserGroupRoleMapping>
{
    public override void Configure(EntityTypeBuilder<UserGroupRoleMapping> builder)
    {
        base.Configure(builder);
        builder.HasOne(o => o.Role)
            .WithMany(m => m.Groups)
            .HasForeignKey("RoleId");
            
        builder.HasOne(o => o.Group)
            .WithMany(m => m.Roles)
            .HasForeignKey("GroupId");

        // The composite unique index stops the same role being mapped to the same group more than
        // once.
        builder.HasIndex("RoleId", "GroupId").IsUnique();
        
        builder.ToTable("UserGroupRoleMapping");
    }
}
