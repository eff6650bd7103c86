/*
 * Configures the join entity between users and roles, with RoleId and UserId foreign keys and a
 * unique pair so that a user holds a given role only once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.RoleAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserRoleMappingConfiguration : EntityTypeConfiguration<UserRoleMapping>
{
    public override void Configure(EntityTypeBuilder<UserRoleMapping> builder)
    {
        base.Configure(builder);
        
        builder.HasOne(o => o.Role).WithMany(m => m.Users).HasForeignKey("RoleId");
        // Deleting a user cascades to their role mappings.
        builder.HasOne(o => o.User).WithMany(m => m.UserRoles).HasForeignKey("UserId").OnDelete(DeleteBehavior.Cascade);
        builder.HasIndex("RoleId", "UserId").IsUnique();
    }
}
