/*
 * Exceptions for a missing item, denied access and invalid input; the first two carry a fixed
 * message and the last carries the caller's.
 */
namespace LANBERO.Application.Common.Exceptions;

public class NotFoundException : Exception
{
    public NotFoundException() : base("The requested item was not found.")
    {
    }
}

public class ForbiddenAccessException : Exception
{
    public ForbiddenAccessException() : base("Access is forbidden.")
    {
    }
}

public class ValidationException : Exception
{
    public ValidationException(string message) : base(message)
    {
    }
}
