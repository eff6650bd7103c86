/*
 * Maps PaymentConfig to the PaymentGateways table after the base configuration. It sets length
 * limits and adds non-unique lookup indexes on Name and PaymentGateWayName.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.PaymentAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PaymentGatewayConfiguration : EntityTypeConfiguration<PaymentConfig>
{
    public override void Configure(EntityTypeBuilder<PaymentConfig> builder)
    {
        base.Configure(builder);

        builder.Property(p => p.Name).HasMaxLength(150);
        builder.HasIndex(p => p.Name);
        builder.HasIndex(p => p.PaymentGateWayName);

        builder.Property(p => p.PaymentGateWayName).HasMaxLength(100);
        builder.Property(p => p.Data).HasMaxLength(600);
        builder.Property(p => p.Description).HasMaxLength(350);
        // The one-to-many to PaymentOptions has no navigation back from the option side.
        builder.HasMany(m => m.PaymentOptions).WithOne();

        builder.ToTable("PaymentGateways");
    }
}
