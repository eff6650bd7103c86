using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using LANBERO.Application.Common;
using LANBERO.SQL.Persistence.Web.Common;
using LANBERO.SQL.Persistence.Web.Data;

namespace LANBERO.SQL.Persistence.Web;

public static class DependencyInjection
{
    /// <summary>
    /// Registers the context, on the provider the options choose, as DbContextBase, and the unit of
    /// work over it.
    /// </summary>
    public static IServiceCollection AddPersistence(this IServiceCollection services, Action<DbContextOptionsBuilder> options)
    {
        services.AddDbContext<LanberoDbContext>(options);
        services.AddScoped<DbContextBase>(provider => provider.GetRequiredService<LanberoDbContext>());
        services.AddScoped<IUnitOfWork, UnitOfWork>();
        return services;
    }
}
