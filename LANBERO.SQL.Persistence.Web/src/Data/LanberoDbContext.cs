using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using LANBERO.Application.Common;
using LANBERO.SQL.Persistence.Web.Common;

namespace LANBERO.SQL.Persistence.Web.Data;

/// <summary>
/// The model of every configuration in Data/Configuration.
/// </summary>
public class LanberoDbContext(DbContextOptions<LanberoDbContext> options, IMediator mediator, IIntegrationEventMapper eventMapper)
    : DbContextBase(options, mediator, eventMapper)
{
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(LanberoDbContext).Assembly);

        if (Database.IsSqlite())
        {
            // SQLite cannot order or compare DateTimeOffset values, so they are stored as numbers.
            foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties())
                         .Where(p => p.ClrType == typeof(DateTimeOffset) || p.ClrType == typeof(DateTimeOffset?)))
            {
                property.SetValueConverter(new DateTimeOffsetToBinaryConverter());
            }
        }
    }
}
