using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using LANBERO.Domain.Common;

namespace LANBERO.SQL.Persistence.Web.Data.Configuration;

/// <summary>
/// Sets the Guid key, which the entity assigns itself, so an entity first seen through a navigation
/// is inserted rather than updated.
/// </summary>
public abstract class EntityTypeConfiguration<T> : IEntityTypeConfiguration<T> where T : IntegrationEntity
{
    public virtual void Configure(EntityTypeBuilder<T> builder)
    {
        builder.HasKey(p => p.Id);
        builder.Property(p => p.Id).ValueGeneratedNever();
    }
}
