/*
 * Maps invoices to the Invoices table through a generic static method, so derived invoice types
 * can reuse the same mapping with their own builders. The charge is stored as an owned amount and
 * currency, and each invoice points to a plan history and a subscription.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class InvoiceConfiguration : EntityTypeConfiguration<Invoice>
{
    public override void Configure(EntityTypeBuilder<Invoice> builder)
    {
        base.Configure(builder);
        ConfigureEntity(builder);
       
    }
    
    /// <summary>
    /// T is constrained to Invoice, so every property lambda below also resolves for derived types.
    /// </summary>
    public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T : Invoice
    {
        builder.Property(p => p.InvoiceDescription).IsRequired().HasMaxLength(300);
        builder.OwnsOne(p => p.Charge, m =>
        {
            // Amount keeps two decimal places, and Currency is capped at three characters,
            // matching codes such as EUR.
            m.Property(p => p.Amount).HasColumnType("decimal").HasPrecision(18,2);
            m.Property(p => p.Currency).HasMaxLength(3).IsRequired();
        });

        // The datetimeoffset(3) type keeps millisecond precision together with the offset.
        builder.Property(p => p.StartDate).HasColumnType("datetimeoffset(3)");
        builder.Property(p => p.EndDate).HasColumnType("datetimeoffset(3)");
        builder.Property(p => p.DueOn).HasColumnType("datetimeoffset(3)");
        builder.Property(p => p.PaidOn).HasColumnType("datetimeoffset(3)");

        builder.HasOne(p=>p.PlanHistory).WithMany();
        // With NoAction, the database does not cascade a subscription delete to its invoices. The
        // Invoices navigation on Subscription is named by string.
        builder.HasOne(p => p.Subscription)
            .WithMany("Invoices")
            .OnDelete(DeleteBehavior.NoAction);
        
        builder.ToTable("Invoices");
    }
}
