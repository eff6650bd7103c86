/*
 * Serializes and then deserializes each listed integration event with
 * IntegrationEventProcessor.JsonOptions, then compares every public instance field and property.
 * Any member that these options fail to write or to restore makes the test fail.
 */
using System.Reflection;
using System.Text.Json;
using LANBERO.Application.Common.IntegrationEvents;
using LANBERO.Application.Web.Common.Events;
using LANBERO.Domain.Common;

namespace LANBERO.Tests;

public class OutboxTests
{
    [Fact]
    public void Every_integration_event_reads_back_from_the_outbox_with_all_its_values()
    {
        IntegrationEvent[] events =
        [
            new OrganisationCreatedIntegrationEvent(Guid.NewGuid(), "Ann Lee", "Acme", "ann@example.com", "REG1"),
            new ResetCodeGeneratedIntegrationEvent(Guid.NewGuid(), "Pxw1", "Ann Lee", "ann@example.com"),
            new SendOTPIntegrationEvent(Guid.NewGuid()),
            new SubscriptionCompletedIntegrationEvent(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid()),
            new UserCreatedIntegrationEvent(Guid.NewGuid(), "Bo Ng", "Acme", "bo@example.com", "REG2"),
            new UserImportFileIntegrationEvent(Guid.NewGuid())
        ];

        foreach (var sent in events)
        {
            // The runtime type is passed to both calls, not IntegrationEvent, so the members of
            // the concrete event are written and read.
            var type = sent.GetType();
            var read = JsonSerializer.Deserialize(JsonSerializer.Serialize(sent, type, IntegrationEventProcessor.JsonOptions), type,
                IntegrationEventProcessor.JsonOptions)!;

            // GetMembers also returns methods and constructors, but only fields and properties are
            // compared.
            foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                if (member is FieldInfo field) Assert.Equal(field.GetValue(sent), field.GetValue(read));
                if (member is PropertyInfo property) Assert.Equal(property.GetValue(sent), property.GetValue(read));
            }
        }
    }
}
