/*
 * Maps PaymentItem to the PaymentOptions table after the base configuration, with a required name
 * and a one-to-many link to its Config entries.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.PaymentAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PaymentItemConfiguration : EntityTypeConfiguration<PaymentItem>
{
    public override void Configure(EntityTypeBuilder<PaymentItem> builder)
    {
        base.Configure(builder);

        builder.Property(p => p.Name).HasMaxLength(150).IsRequired();
        builder.Property(p => p.PaymentType);
        // IsRequired makes every Config row need a parent item, and NoAction stops deleting an
        // item from cascading to those rows.
        builder.HasMany(m => m.Config)
            .WithOne()
            .IsRequired()
            .OnDelete(DeleteBehavior.NoAction);

        builder.ToTable("PaymentOptions");

    }
}
