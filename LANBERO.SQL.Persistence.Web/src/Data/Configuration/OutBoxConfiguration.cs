/*
 * Maps integration outbox events to the OutBoxIntegrationEvents table through a generic static
 * method that derived types can reuse. Each row carries an event name, data, an attempt count, a
 * completion flag and timestamps. Version acts as a concurrency token, and indexes support lookups
 * by attempts, completion and last attempt time.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class OutBoxConfiguration : IEntityTypeConfiguration<IntegrationOutBox>
{
    public void Configure(EntityTypeBuilder<IntegrationOutBox> builder)
    {
        ConfigureEntity(builder);
    }

    public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T : IntegrationOutBox
    {
        builder.HasKey(k => k.Id);
        builder.Property(p => p.CreatedOn)
            .HasColumnType("datetimeoffset(3)");

            builder.Property(p => p.LastModifiedOn)
            .HasColumnType("datetimeoffset(3)");
        
        // Version is checked on update, so a save fails with a concurrency error if another writer
        // changed the row after it was read.
        builder.Property(p => p.Version)
            .IsConcurrencyToken();
        builder.Property(p => p.LastAttemptOn)
            .HasColumnType("datetimeoffset(3)");
        builder.Property(p => p.EventName)
            .HasMaxLength(150)
            .IsRequired();
        // Data is capped at 500 characters, so larger payloads will not fit the column.
        builder.Property(p => p.Data)
            .HasMaxLength(500)
            .IsRequired();
        // The composite index serves filters on both Attempts and Completed, while the
        // single-column indexes below serve each one alone.
        builder.HasIndex(i => new {i.Attempts, i.Completed});
        builder.HasIndex(i => i.Attempts); 
        builder.HasIndex(i => i.Completed); 
        builder.HasIndex(i => i.LastAttemptOn);
        builder.ToTable("OutBoxIntegrationEvents");
    }
}
