using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Common.IntegrationEvents;

/// <summary>
/// Hands each pending outbox row, read back into its event type, to that type's handlers. A row is
/// marked completed once all of them returned; a row whose handler threw stays pending for the
/// next call, and so does a row whose event has no handler.
/// </summary>
public class IntegrationEventProcessor(IUnitOfWork unitOfWork, IIntegrationEventMapper mapper, IServiceProvider services,
    ILogger<IntegrationEventProcessor> logger)
{
    /// <summary>
    /// How events are written to and read from the outbox's Data column.
    /// </summary>
    public static readonly JsonSerializerOptions JsonOptions = new() { IncludeFields = true };

    /// <summary>
    /// Returns the number of rows completed by this call.
    /// </summary>
    public async Task<int> ProcessPendingAsync()
    {
        var repository = unitOfWork.GetRepository<IntegrationOutBox>();
        var eventTypes = mapper.GetAssemblies().SelectMany(a => a.GetTypes())
            .Where(t => typeof(IntegrationEvent).IsAssignableFrom(t) && !t.IsAbstract).ToList();
        var completed = 0;

        foreach (var row in (await repository.Find(x => !x.Completed)).OrderBy(x => x.CreatedOn).ToList())
        {
            var eventType = eventTypes.FirstOrDefault(t => t.FullName == row.EventName);
            if (eventType is null) continue;

            var handlerType = typeof(IIntegrationEventHandler<>).MakeGenericType(eventType);
            var handlers = services.GetServices(handlerType).ToList();
            if (handlers.Count == 0) continue;

            row.Attempts++;
            row.LastAttemptOn = DateTimeOffset.UtcNow;
            try
            {
                var @event = JsonSerializer.Deserialize(row.Data, eventType, JsonOptions)!;
                foreach (var handler in handlers)
                {
                    await (Task)handlerType.GetMethod(nameof(IIntegrationEventHandler<IntegrationEvent>.HandleAsync))!
                        .Invoke(handler, new[] { @event })!;
                }

                row.Completed = true;
                row.EventStatus = EventStatus.PROCESSED;
                completed++;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Outbox event {Id} ({Name}) failed", row.Id, row.EventName);
            }

            repository.Update(row);
            await unitOfWork.SaveChangesAsync();
        }

        return completed;
    }
}
