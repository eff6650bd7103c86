using System.Text.Json;
using MediatR;
using Microsoft.EntityFrameworkCore;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Events;
using LANBERO.Application.Common.IntegrationEvents;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;

namespace LANBERO.SQL.Persistence.Web.Common;

/// <summary>
/// On save, publishes the domain events of the tracked entities and writes the integration event of
/// each one to the outbox in the same save.
/// </summary>
public abstract class DbContextBase : DbContext
{
    private readonly DbContextOptions options;
    private readonly IMediator mediator;
    private readonly IIntegrationEventMapper eventMapper;

    protected DbContextBase(DbContextOptions options, IMediator mediator, IIntegrationEventMapper eventMapper) : base(options)
    {
        this.options = options;
        this.mediator = mediator;
        this.eventMapper = eventMapper;
    }

    /// <summary>
    /// A new context of the same type on the same options and services.
    /// </summary>
    public DbContextBase Clone() => (DbContextBase)Activator.CreateInstance(GetType(), options, mediator, eventMapper)!;

    public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        var entities = ChangeTracker.Entries<DomainEntity>().Select(e => e.Entity).Where(e => e.DomainEvents.Count > 0).ToList();
        var domainEvents = entities.SelectMany(e => e.DomainEvents).ToList();
        // Cleared first: a handler may save again, and those events must not go out twice.
        entities.ForEach(e => e.ClearDomainEvents());

        foreach (var domainEvent in domainEvents)
        {
            await mediator.Publish((object)domainEvent, cancellationToken);

            var integrationEvent = eventMapper.Map(domainEvent);
            if (integrationEvent is not EmptyEvent)
            {
                var type = integrationEvent.GetType();
                Set<IntegrationOutBox>().Add(new IntegrationOutBox(integrationEvent.Id, type.FullName!,
                    JsonSerializer.Serialize(integrationEvent, type, IntegrationEventProcessor.JsonOptions)));
            }
        }

        return await base.SaveChangesAsync(cancellationToken);
    }
}
