/*
 * Base classes for MediatR handlers with and without a response. Each constructor takes the unit
 * of work and fetches the TEntity repository once, so both fields are ready before any request
 * arrives. MediatR's Handle only forwards to the abstract HandleRequest that subclasses implement.
 * The RequestHandler pair only reorders the type parameters.
 */
using MediatR;

namespace LANBERO.Application.Common.Requests;

/// <summary>
/// A request handler with the unit of work and the repository of its entity at hand.
/// </summary>
public abstract class BaseRequestHandler<TRequest, TResponse, TEntity> : IRequestHandler<TRequest, TResponse>
    where TRequest : IRequest<TResponse>
    where TEntity : class
{
    protected readonly IUnitOfWork unitOfWork;
    protected readonly IRepository<TEntity> repository;

    protected BaseRequestHandler(IUnitOfWork unitOfWork)
    {
        this.unitOfWork = unitOfWork;
        // Because it is fetched here, the repository belongs to the unit of work the handler was
        // built with for the handler's whole lifetime.
        repository = unitOfWork.GetRepository<TEntity>();
    }

    public Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken) =>
        HandleRequest(request, cancellationToken);

    /// <summary>
    /// Nothing in the base saves, so changes made in HandleRequest are stored only when the
    /// subclass saves through unitOfWork, for example with GetResult.
    /// </summary>
    protected abstract Task<TResponse> HandleRequest(TRequest request, CancellationToken cancellationToken);
}

/// <summary>
/// The same for requests without a response.
/// </summary>
public abstract class BaseRequestHandler<TRequest, TEntity> : IRequestHandler<TRequest>
    where TRequest : IRequest
    where TEntity : class
{
    protected readonly IUnitOfWork unitOfWork;
    protected readonly IRepository<TEntity> repository;

    protected BaseRequestHandler(IUnitOfWork unitOfWork)
    {
        this.unitOfWork = unitOfWork;
        repository = unitOfWork.GetRepository<TEntity>();
    }

    public Task Handle(TRequest request, CancellationToken cancellationToken) =>
        HandleRequest(request, cancellationToken);

    protected abstract Task HandleRequest(TRequest request, CancellationToken cancellationToken);
}

/// <summary>
/// BaseRequestHandler with the entity named before the response.
/// </summary>
public abstract class RequestHandler<TRequest, TEntity, TResponse>(IUnitOfWork unitOfWork)
    : BaseRequestHandler<TRequest, TResponse, TEntity>(unitOfWork)
    where TRequest : IRequest<TResponse>
    where TEntity : class;

public abstract class RequestHandler<TRequest, TEntity>(IUnitOfWork unitOfWork)
    : BaseRequestHandler<TRequest, TEntity>(unitOfWork)
    where TRequest : IRequest
    where TEntity : class;
