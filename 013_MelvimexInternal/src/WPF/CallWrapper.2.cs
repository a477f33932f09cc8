using Melvimex.Accounts;
using System.Windows;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF
{
	using System;
	using System.Threading.Tasks;
	using Melvimex.Common;

	internal static class CallWrapper
	{
		/// <summary>
		/// Wraps an action call (void) in a try-catch block log any exceptions that may occur.
		/// </summary>
		/// <param name="call">The call.</param>
		public static void WrapCall(Action call)
		{
			if (call != null)
			{
				// The discarded result is always null; the wrapper only logs exceptions.
				_ = WrapImpl(() =>
				{
					call();
					return null as object;
				});
			}
		}

		/// <summary>
		/// Wraps a function call in a try-catch block log any exceptions that may occur.
		/// </summary>
		/// <param name="call">The call.</param>
		public static T WrapCall<T>(Func<T> call)
		{
			if (call != null)
			{
				return WrapImpl(call);
			}
			else
			{
				return default;
			}
		}

		public static async Task<T> WrapCallAsync<T>(Func<Task<T>> call)
		{
			if (call != null)
			{
				// Exceptions from awaiting call are logged, and default is returned.
				var result = await WrapImplAsync(() => call());
				return result;
			}

			return default;
		}

		public static async Task WrapCallAsync(Func<Task> call)
		{
			if (call != null)
			{
				await WrapImplAsync(async () =>
				{
					await call();
					return null as object;
				});
			}
		}

		/// <summary>
		/// Wraps the call.
		/// </summary>
		/// <param name="call">The call.</param>
		/// <param name="reThrow">if set to <c>true</c> [re throw].</param>
		private static T WrapImpl<T>(Func<T> call, bool reThrow = false)
		{
			try
			{
				var res = call();
				return res;
			}
			catch (Exception e)
			{
				MelvimexCore.Get<ILogger>().LogException(e);
				// No caller in this class passes reThrow, so exceptions are always swallowed after
				// logging.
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
				var res = await call();
				return res;
			}
			catch (Exception e)
			{
				MelvimexCore.Get<ILogger>().LogException(e);
				if (reThrow)
				{
					throw;
				}

				return default;
			}
		}
	}
}
