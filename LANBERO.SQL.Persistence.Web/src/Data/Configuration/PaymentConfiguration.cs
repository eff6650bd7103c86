/*
 * Maps Payment to the Payments table: it runs the base configuration first, then adds an owned
 * charge, the reference and date columns, and links to a subscription and a plan.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PaymentConfiguration : EntityTypeConfiguration<Payment>
{
    public override void Configure(EntityTypeBuilder<Payment> builder)
    {
        base.Configure(builder);

        // Charge is an owned type, so its Amount and Currency are stored as columns of the
        // Payments row.
        builder.OwnsOne(p => p.Charge, m =>
        {

            m.Property(p => p.Amount).HasColumnType("decimal").HasPrecision(18, 2);
            m.Property(p => p.Currency).HasMaxLength(3).IsRequired();
        });


        builder.Property(p => p.PaymentRef).HasMaxLength(250).IsRequired();
        builder.Property(p => p.PaymentDate).HasColumnType("datetimeoffset(3)");
        // With NoAction, deleting a subscription does not cascade to its payments.
        builder.HasOne(p => p.Subscription)
            .WithMany()
            .OnDelete(DeleteBehavior.NoAction);

        builder.HasOne(p => p.Plan)
            .WithMany();

        // A second payment with the same PaymentRef fails on insert.
        builder.HasIndex(p => p.PaymentRef)
            .IsUnique();

        builder.ToTable("Payments");
    }
}
