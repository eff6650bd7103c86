using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using LANBERO.Application.Common.Behaviours;
using LANBERO.Application.Common.Interfaces.Services;
using LANBERO.Application.Web.Common.Events;
using LANBERO.Application.Web.Common.Events.Handlers;
using LANBERO.Application.Web.UseCases.Organisations.Commands.CreateOrganisation;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Services.Messages;
using LANBERO.Domain.Web.Events;
using LANBERO.Shared.Constants;

namespace LANBERO.Application.Web;

public static class DependencyInjection
{
    public static IServiceCollection AddApplication(this IServiceCollection services)
    {
        //. register integration event handlers
        RegisterIntegrationEventHandlers(services);

        // Behaviours run in registration order, so the exception behaviour wraps validation and
        // sees its failures.
        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssembly(Assembly.GetExecutingAssembly());
            cfg.AddBehavior(typeof(IPipelineBehavior<,>), typeof(UnhandledExceptionBehaviour<,>));
            cfg.AddBehavior(typeof(IPipelineBehavior<,>), typeof(ValidationBehaviour<,>));
        });

        services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly());

        return services;
    }

    /// <summary>
    /// Registers by reflection every type in this assembly that implements the generic integration
    /// event interface.
    /// </summary>
    private static void RegisterIntegrationEventHandlers(IServiceCollection services)
    {
        // Matching uses the generic name, so any implementation of IIntegrationEvent for any
        // argument is found.
        var integrationType = typeof(IIntegrationEvent<>);
        var types = Assembly.GetExecutingAssembly().GetTypes()
            .Where(x => x.GetInterface(integrationType.Name.ToString()) != null).ToList();

        foreach (var type in types)
        {
            services.AddScoped(type);
        }

        // This query is the same as the one above, so the types registered under the handler
        // interface are the event types.
        var handlers = Assembly.GetExecutingAssembly().GetTypes()
            .Where(x => x.GetInterface(integrationType.Name.ToString()) != null).ToList();

        foreach (var type in handlers)
        {
            // Registering an implementation against the open generic interface requires the type
            // itself to be an open generic.
            services.AddTransient(typeof(IIntegrationEventHandler<>), type);
        }
    }
}
