using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Behaviours;
using LANBERO.Application.Common.IntegrationEvents;
using LANBERO.Application.Common.Providers;
using LANBERO.Application.Web.Common.EventMappers;
using LANBERO.Application.Web.Common.Services;
using LANBERO.Domain.Services;
using LANBERO.Domain.Web.Common.Payment;
using LANBERO.Application.Web.Common.Events;
using LANBERO.Application.Web.Common.Events.Handlers;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Web.Events;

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
        services.AddAutoMapper(Assembly.GetExecutingAssembly());

        services.AddSingleton<IIntegrationEventMapper, WebApplicationIntegrationEventMapper>();
        services.AddScoped<IntegrationEventProcessor>();
        services.AddScoped<IJwtConfigProvider, JwtConfigProvider>();
        services.AddScoped<IEmailSender, SmtpEmailSender>();
        services.AddScoped<IPaymentGatewayMapper, PaymentGatewayMapper>();
        services.AddScoped<IPaymentConfigMapper, PaymentConfigMapper>();

        return services;
    }

    /// <summary>
    /// Registers by reflection every type in this assembly that implements the generic integration
    /// event handler interface.
    /// </summary>
    private static void RegisterIntegrationEventHandlers(IServiceCollection services)
    {
        // Matching uses the generic name, so any implementation of IIntegrationEventHandler for any
        // argument is found.
        var integrationType = typeof(IIntegrationEventHandler<>);
        var types = Assembly.GetExecutingAssembly().GetTypes()
            .Where(x => x.GetInterface(integrationType.Name) != null).ToList();

        foreach (var type in types)
        {
            services.AddScoped(type);
        }

        // This query is the same as the one above: each handler is also registered under its
        // closed handler interface.
        var handlers = Assembly.GetExecutingAssembly().GetTypes()
            .Where(x => x.GetInterface(integrationType.Name) != null).ToList();

        foreach (var type in handlers)
        {
            services.AddTransient(type.GetInterface(integrationType.Name)!, type);
        }
    }
}
