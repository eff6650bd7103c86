using LANBERO.Domain.ValueObjects;

namespace LANBERO.Application.Common;

/// <summary>
/// Saves the unit of work and wraps the outcome. A failed save throws with its message, so a caller
/// never goes on as if its changes were stored.
/// </summary>
public static class ResultExtensions
{
    public static async Task<Result> For(this ResultFactory factory, IUnitOfWork unitOfWork)
    {
        await unitOfWork.GetResult();
        return Result.Success();
    }

    public static Task<Result<T>> For<T>(this ResultFactory factory, IUnitOfWork unitOfWork, T value) =>
        Result<T>.GetResult.For(unitOfWork, value);

    public static async Task<Result<T>> For<T>(this ResultFactory<T> factory, IUnitOfWork unitOfWork, T value)
    {
        await unitOfWork.GetResult();
        return Result<T>.Success(value);
    }

    /// <summary>
    /// Saves and throws when the save failed, or, with requireChanges, when nothing was saved.
    /// </summary>
    public static async Task GetResult(this IUnitOfWork unitOfWork, bool requireChanges = false)
    {
        var saved = await unitOfWork.SaveChangesAsync();
        if (!saved.IsSuccess)
        {
            throw new InvalidOperationException(saved.Error);
        }

        if (requireChanges && saved.Value == 0)
        {
            throw new InvalidOperationException("No changes was made");
        }
    }
}
