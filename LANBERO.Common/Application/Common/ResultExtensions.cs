using LANBERO.Domain.ValueObjects;

namespace LANBERO.Application.Common;

/// <summary>
/// Saves the unit of work and wraps the outcome: a failed save gives a failed result.
/// </summary>
public static class ResultExtensions
{
    public static async Task<Result> For(this ResultFactory factory, IUnitOfWork unitOfWork)
    {
        var saved = await unitOfWork.SaveChangesAsync();
        return saved.IsSuccess ? Result.Success() : Result.Failure(saved.Error!, saved.Code);
    }

    public static Task<Result<T>> For<T>(this ResultFactory factory, IUnitOfWork unitOfWork, T value) =>
        Result<T>.GetResult.For(unitOfWork, value);

    public static async Task<Result<T>> For<T>(this ResultFactory<T> factory, IUnitOfWork unitOfWork, T value)
    {
        var saved = await unitOfWork.SaveChangesAsync();
        return saved.IsSuccess ? Result<T>.Success(value) : Result<T>.Failure(saved.Error!, saved.Code);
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
