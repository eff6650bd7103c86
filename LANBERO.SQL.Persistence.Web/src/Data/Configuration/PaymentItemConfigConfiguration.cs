/*
 * Stores payment item configuration as key and value pairs in the PaymentItemKeyValues table,
 * applied after the shared base configuration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PaymentItemConfigConfiguration : EntityTypeConfiguration<PaymentItemConfig>
{
    public override void Configure(EntityTypeBuilder<PaymentItemConfig> builder)
    {
        base.Configure(builder);
        // Key is required and capped at 150 characters. Value below is not marked required and
        // holds up to 250.
        builder.Property(p => p.Key)
            .IsRequired()
            .HasMaxLength(150);

        builder.Property(p => p.Value)
            .HasMaxLength(250);

        builder.ToTable("PaymentItemKeyValues");
    }
}
