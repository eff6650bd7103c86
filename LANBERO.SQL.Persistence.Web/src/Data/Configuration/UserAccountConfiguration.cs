/*
 * Maps the UserAccount entity for Entity Framework Core. Configure runs the base setup, then
 * ConfigureEntity, and ConfigureEntity is static and generic so derived types can reuse it. It
 * sets string lengths, nullability and datetimeoffset(3) columns, indexes the activation and
 * one-time codes, and names the table UserAccount.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration
{
    public class UserAccountConfiguration : EntityTypeConfiguration<UserAccount>
    {
        public override void Configure(EntityTypeBuilder<UserAccount> builder)
        {
            base.Configure(builder);
     
            ConfigureEntity(builder);
        }

        public static void ConfigureEntity<T>(EntityTypeBuilder<T> builder) where T :UserAccount
        {
            // The unique index plus IsRequired means every account needs its own non-null code of
            // up to 150 characters.
            builder.HasIndex(p=>p.ActivationCode).IsUnique();
            builder.Property(p=>p.ActivationCode).HasMaxLength(150).IsRequired();
            builder.Property(p=>p.OTPCode).HasMaxLength(8).IsRequired(false);
            builder.Property(p=>p.AccountActivatedOn).HasColumnType("datetimeoffset(3)").IsRequired(false);
            builder.Property(p=>p.EmailNotifiedOn).HasColumnType("datetimeoffset(3)").IsRequired(false);
            builder.Property(p=>p.LastLoginOn).HasColumnType("datetimeoffset(3)").IsRequired(false);
            builder.Property(p=>p.Password).HasMaxLength(250).IsRequired();

            // Unlike Password, the salt may be null.
            builder.Property(p=>p.PasswordSalt).HasMaxLength(150).IsRequired(false);
           
            builder.HasIndex(p=>p.ActivationCode);
            // OTPCode's index is not unique and the column is nullable, so many accounts can hold
            // no code, or the same code, at once.
            builder.HasIndex(p=>p.OTPCode);

            builder.ToTable("UserAccount");
        }

    }
}
