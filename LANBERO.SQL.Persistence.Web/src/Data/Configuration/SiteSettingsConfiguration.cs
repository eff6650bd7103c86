/*
 * Configures the SiteSettings columns for Entity Framework Core after the base setup. SettingId
 * and Key are capped at 250 characters and Value at 350.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration
{
    public class SiteSettingsConfiguration : EntityTypeConfiguration<SiteSettings>
    {
        public override void Configure(EntityTypeBuilder<SiteSettings> builder)
        {
            base.Configure(builder);
            builder.Property(p => p.SettingId).HasMaxLength(250);
            builder.Property(p => p.Key).HasMaxLength(250);
            builder.Property(p => p.Value).HasMaxLength(350);
        }
    }
}
