/*
 * A generic host that adds an ApplicationBuilder for the request pipeline and a synchronous Start,
 * and marks StartAsync obsolete.
 */
using System;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Extensions.Hosting
{
    public interface IApplicationHost : IHost, IDisposable
    {
        ApplicationBuilder App { get; }

        void Start();

        [Obsolete("Use IApplicationHost.Start instead.")]
        Task StartAsync(CancellationToken cancellationToken = default);
    }
}
