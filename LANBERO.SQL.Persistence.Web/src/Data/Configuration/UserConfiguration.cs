/*
 * Maps the User entity to the Users table in EF Core, with required name columns, an owned email
 * value, links to organisation, account and group mappings, and indexes for name lookups.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserConfiguration : EntityTypeConfiguration<User>
{
    public override void Configure(EntityTypeBuilder<User> builder)
    {
        base.Configure(builder);
        ConfigureEntity(builder);

        builder.Property(p => p.FirstName).HasMaxLength(150).IsRequired();
        builder.Property(p => p.LastName).HasMaxLength(150).IsRequired();

        // The email value object is owned, so its Address becomes an EmailAddress column in the
        // Users row, and the unique index rejects a second user with the same address.
        builder.OwnsOne(p => p.EmailAddress, m =>
        {
            m.Property(p => p.Address).HasColumnName("EmailAddress").HasMaxLength(150).IsRequired();
            m.HasIndex(i => i.Address).IsUnique();
        });

        builder.HasOne(p => p.Organisation).WithMany(o => o.Users);
        builder.HasOne(o => o.UserAccount)
            .WithOne();
        builder.HasMany(m => m.UserGroups).WithOne(m => m.User);
        builder.HasIndex(i => i.FirstName);
        builder.HasIndex(i => i.LastName);
        builder.HasIndex(i => new { i.FirstName, i.LastName });
        builder.ToTable("Users");
    }

    public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T : User
    {
    }
}
