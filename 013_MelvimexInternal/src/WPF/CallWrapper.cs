/*
 * Runs delegates so that any exception, including one raised after an await, is logged and
 * swallowed instead of reaching the caller. The result is then default, just as it is for a null
 * delegate. Every caller here leaves reThrow false.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF
{
    internal static class CallWrapper
    {
        /// <summary>
        /// A null action is a no-op. The action is adapted to a Func that returns null, so one
        /// implementation serves both forms.
        /// </summary>
        public static void WrapCall(Action call)
        {
            if (call != null)
            {
                WrapImpl(delegate
                {
                    call();
                    return (object)null;
                });
            }
        }

        public static T WrapCall<T>(Func<T> call)
        {
            return call == null ? default : WrapImpl(call);
        }

        public static async Task<T> WrapCallAsync<T>(Func<Task<T>> call)
        {
            return call != null
                ? await WrapImplAsync(call)
                : default;
        }

        public static async Task WrapCallAsync(Func<Task> call)
        {
            if (call != null)
            {
                await WrapImplAsync(async () =>
                {
                    await call();
                    return (object)null;
                });
            }
        }

        private static T WrapImpl<T>(Func<T> call, bool reThrow = false)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
                if (reThrow)
                {
                    throw;
                }

                return default;
            }
        }

        private static async Task<T> WrapImplAsync<T>(Func<Task<T>> call, bool reThrow = false)
        {
            try
            {
                // The await sits inside the try, so faults of the returned task are caught as well
                // as synchronous throws from call.
                var result = await call();
                return result;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
                if (reThrow)
                {
                    throw;
                }

                return default;
            }
        }
    }
}
