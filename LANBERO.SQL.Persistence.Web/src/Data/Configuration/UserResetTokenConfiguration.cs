/*
 * Maps reset tokens to the ResetTokens table, each tied to one user through UserId and indexed by
 * its reset code for lookup.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

public class UserResetTokenConfiguration : EntityTypeConfiguration<UserResetToken>
{
    public override void Configure(EntityTypeBuilder<UserResetToken> builder)
    { 
        base.Configure(builder);
        
        builder.Property(p => p.ResetCode).IsRequired().HasMaxLength(150);
        // datetimeoffset(3) is the SQL Server type with millisecond precision that keeps the
        // offset alongside the expiry time.
        builder.Property(p => p.ExpiresOn).HasColumnType("datetimeoffset(3)");
        builder.HasOne(p => p.User)
            .WithMany(x => x.ResetTokens)
            .HasForeignKey("UserId");
        builder.HasIndex(p => p.ResetCode);
        builder.ToTable("ResetTokens");
    }
}
