/*
 * Configures the join entity between users and groups, joined through foreign key columns named
 * GroupId and UserId.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.RoleAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserGroupMappingConfiguration : EntityTypeConfiguration<UserGroupMapping>
{
    public override void Configure(EntityTypeBuilder<UserGroupMapping> builder)
    {
        base.Configure(builder);
        
        builder.HasOne(o => o.Group).WithMany(m => m.Users).HasForeignKey("GroupId");
        builder.HasOne(o => o.User).WithMany(m => m.UserGroups).HasForeignKey("UserId");
        // The unique composite index stops the same user being mapped to one group twice.
        builder.HasIndex("GroupId", "UserId").IsUnique();
    }
}
