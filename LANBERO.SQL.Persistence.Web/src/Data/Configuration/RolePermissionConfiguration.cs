/*
 * Maps the RolePermission entity for Entity Framework Core. Each row links a UserRoleType, whose
 * Permissions collection holds it, to a PermissionType. It also seeds the fixed role-to-permission
 * grants and names the table RolePermissions.
 */
using LANBERO.Domain.Web.Entities.RoleAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration
{
    public class RolePermissionConfiguration : EntityTypeConfiguration<RolePermission>
    {
        public override void Configure(EntityTypeBuilder<RolePermission> builder)
        {
            base.Configure(builder);
            // UserRoleTypeId is the foreign key, and the inverse navigation Permissions lets a
            // role load its grants.
            builder.HasOne(o => o.UserRoleType)
                .WithMany(m => m.Permissions).HasForeignKey(f => f.UserRoleTypeId);
            // WithMany() with no argument gives PermissionType no collection back to its grants.
            builder.HasOne(o => o.PermissionType)
                .WithMany().HasForeignKey(f => f.PermissionTypeId);

            // Admin gets two grants, Subscriber four, and SuperAdmin only SuperUser. HasData rows
            // are applied through migrations, so editing this list changes the next migration.
            builder.HasData(new List<RolePermission>() {
            RolePermission.GetSeed(Shared.Enums.UserRoleType.Admin.Id,Shared.Enums.PermissionType.SubscriptionManagement.Id),
            RolePermission.GetSeed(Shared.Enums.UserRoleType.Subscriber.Id,Shared.Enums.PermissionType.SubscriptionManagement.Id),
            RolePermission.GetSeed(Shared.Enums.UserRoleType.Subscriber.Id,Shared.Enums.PermissionType.SubscriptionConfiguration.Id),
            RolePermission.GetSeed (Shared.Enums.UserRoleType.Subscriber.Id,Shared.Enums.PermissionType.PaymentManagement.Id),
            RolePermission.GetSeed (Shared.Enums.UserRoleType.Subscriber.Id,Shared.Enums.PermissionType.UserManagement.Id),
            RolePermission.GetSeed (Shared.Enums.UserRoleType.Admin.Id,Shared.Enums.PermissionType.UserManagement.Id),
               RolePermission.GetSeed (Shared.Enums.UserRoleType.SuperAdmin.Id,Shared.Enums.PermissionType.SuperUser.Id),
             });
            builder.ToTable("RolePermissions");
        }
    }
}
