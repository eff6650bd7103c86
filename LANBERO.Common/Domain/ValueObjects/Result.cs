namespace LANBERO.Domain.ValueObjects;

/// <summary>
/// The outcome of an operation: success, or failure with a message and an optional code.
/// </summary>
public class Result
{
    protected Result(bool isSuccess, string? error, int code)
    {
        IsSuccess = isSuccess;
        Error = error;
        Code = code;
    }

    public bool IsSuccess { get; }
    public string? Error { get; }
    public int Code { get; }

    /// <summary>
    /// Entry point of the save-and-wrap extensions, as in Result.GetResult.For(unitOfWork).
    /// </summary>
    public static ResultFactory GetResult { get; } = new();

    public static Result Success() => new(true, null, 0);
}

public class Result<T> : Result
{
    private readonly T value;

    private Result(bool isSuccess, T value, string? error, int code) : base(isSuccess, error, code)
    {
        this.value = value;
    }

    /// <summary>
    /// The value of a successful result; reading it from a failure throws with the failure's message.
    /// </summary>
    public T Value => IsSuccess ? value : throw new InvalidOperationException(Error);

    public static new ResultFactory<T> GetResult { get; } = new();

    public static Result<T> Success(T value) => new(true, value, null, 0);

    public static Result<T> Failure(string error, int code = 0) => new(false, default!, error, code);
}

public sealed class ResultFactory
{
}

public sealed class ResultFactory<T>
{
}
