/*
 * Chains middleware factories into one request pipeline. Use appends factories and returns the
 * builder for chaining. Build wraps them around a final handler.
 */
using System;
using System.Collections.Generic;

namespace Melvimex.Extensions.Hosting
{
    public class ApplicationBuilder
    {
        private readonly List<Func<RequestDelegate, RequestDelegate>> _components = new List<Func<RequestDelegate, RequestDelegate>>();

        public ApplicationBuilder Use(Func<RequestDelegate, RequestDelegate> middleware)
        {
            _components.Add(middleware);

            return this;
        }

        public RequestDelegate Build(RequestDelegate handler)
        {
            if (handler is null) throw new ArgumentNullException(nameof(handler));

            // The handler is added as a factory that ignores its next delegate, so the empty
            // delegate below is never called.
            var components = new List<Func<RequestDelegate, RequestDelegate>>(_components) { _ => handler };

            RequestDelegate app = context => { };

            // Walking backward makes the first registered middleware the outermost: Use(A), Use(B)
            // gives A(B(handler)).
            for (var i = components.Count - 1; i >= 0; i--)
            {
                app = components[i](app);
            }

            return app;
        }
    }
}
