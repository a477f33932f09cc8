using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.OfficePlugin
{
    /// <summary>
    /// Synchronous base for the add-in's command handlers: MediatR's own synchronous
    /// RequestHandler base is gone from MediatR 12, so the handlers derive from this one.
    /// </summary>
    public abstract class RequestHandler<TRequest> : IRequestHandler<TRequest>
        where TRequest : IRequest
    {
        Task IRequestHandler<TRequest>.Handle(TRequest request, CancellationToken cancellationToken)
        {
            Handle(request);
            return Task.CompletedTask;
        }

        protected abstract void Handle(TRequest request);
    }

    public abstract class RequestHandler<TRequest, TResponse> : IRequestHandler<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        Task<TResponse> IRequestHandler<TRequest, TResponse>.Handle(TRequest request, CancellationToken cancellationToken)
            => Task.FromResult(Handle(request));

        protected abstract TResponse Handle(TRequest request);
    }
}
