/*
 * Maps the PaymentConfigBox entity to its own table with EF Core's fluent API. Configure only
 * delegates to the static generic ConfigureEntity, so a type derived from PaymentConfigBox can
 * reuse the same key, column and length rules on its own builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class PaymentConfigBoxConfiguration : IEntityTypeConfiguration<PaymentConfigBox>
{
    public void Configure(EntityTypeBuilder<PaymentConfigBox> builder)
    {
        PaymentConfigBoxConfiguration.ConfigureEntity(builder);
    }

    public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T : PaymentConfigBox
    {
        builder.HasKey(k => k.Id);

        builder.Property(p => p.CreatedOn).HasColumnType("datetimeoffset(3)");
        builder.Property(p => p.LastModifiedOn).HasColumnType("datetimeoffset(3)");
        // Version is checked on update and delete, so a stale row makes SaveChanges throw a
        // concurrency exception instead of overwriting.
        builder.Property(p => p.Version).IsConcurrencyToken();
        builder.Property(p => p.PaymentName)
            .HasMaxLength(150)
            .IsRequired();

        builder.Property(p => p.Data)
            .HasMaxLength(500)
            .IsRequired();

        // The table name is always PaymentConfigBox, even when T is a derived type.
        builder.ToTable(nameof(PaymentConfigBox));
    }
}
