namespace LANBERO.Domain.Common;

/// <summary>
/// Base of every stored entity: a Guid key assigned on creation and the creation time.
/// </summary>
public abstract class IntegrationEntity
{
    public Guid Id { get; protected set; } = Guid.NewGuid();

    public DateTimeOffset CreatedOn { get; protected set; } = DateTimeOffset.UtcNow;
}
