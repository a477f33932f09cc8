// Stand-in for WPF's WindowsBase under Mono: the dispatcher. Each thread gets its own dispatcher with a queue of
// operations ordered by priority; Run works the queue on that thread until InvokeShutdown, Invoke runs work on the
// dispatcher's thread and waits for it, BeginInvoke queues it. Written from the add-in's calls.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace System.Windows.Threading
{
	public enum DispatcherPriority
	{
		Invalid = -1,
		Inactive = 0,
		SystemIdle = 1,
		ApplicationIdle = 2,
		ContextIdle = 3,
		Background = 4,
		Input = 5,
		Loaded = 6,
		Render = 7,
		DataBind = 8,
		Normal = 9,
		Send = 10,
	}

	public sealed class Dispatcher
	{
		[ThreadStatic]
		private static Dispatcher _current;

		private readonly List<DispatcherOperation> _queue = new List<DispatcherOperation>();
		private bool _shutdown;

		private Dispatcher(Thread thread)
		{
			Thread = thread;
		}

		public static Dispatcher CurrentDispatcher => _current ??= new Dispatcher(Thread.CurrentThread);

		public Thread Thread { get; }

		public bool HasShutdownStarted => _shutdown;

		public bool HasShutdownFinished { get; private set; }

		public event DispatcherUnhandledExceptionEventHandler UnhandledException;

		public bool CheckAccess() => Thread == Thread.CurrentThread;

		public void VerifyAccess()
		{
			if (!CheckAccess())
			{
				throw new InvalidOperationException("The calling thread cannot access this object because a different thread owns it.");
			}
		}

		/// <summary>Works the current thread's dispatcher queue until the dispatcher shuts down.</summary>
		public static void Run()
		{
			CurrentDispatcher.Loop();
		}

		/// <summary>Stops the dispatcher: its Run returns after the operation in hand; queued operations are aborted.</summary>
		public void InvokeShutdown()
		{
			lock (_queue)
			{
				_shutdown = true;
				Monitor.PulseAll(_queue);
			}
		}

		public void Invoke(Action callback)
		{
			Invoke<object>(() =>
			{
				callback();
				return null;
			});
		}

		/// <summary>Runs the work on the dispatcher's thread (at once when called there) and returns its result; what it throws is thrown here.</summary>
		public TResult Invoke<TResult>(Func<TResult> callback)
		{
			if (CheckAccess())
			{
				return callback();
			}

			var operation = Enqueue(DispatcherPriority.Send, callback, null, waited: true);
			((IAsyncResult)operation.Task).AsyncWaitHandle.WaitOne();
			if (operation.Task.IsCanceled)
			{
				return default;
			}

			operation.Task.GetAwaiter().GetResult();
			return operation.Result is TResult result ? result : default;
		}

		public DispatcherOperation BeginInvoke(Delegate method, params object[] args) => Enqueue(DispatcherPriority.Normal, method, args);

		public DispatcherOperation BeginInvoke(DispatcherPriority priority, Delegate method) => Enqueue(priority, method, null);

		private DispatcherOperation Enqueue(DispatcherPriority priority, Delegate method, object[] args, bool waited = false)
		{
			var operation = new DispatcherOperation(this, priority, method, args) { Waited = waited };
			lock (_queue)
			{
				if (_shutdown)
				{
					operation.Abort();
					return operation;
				}

				int at = _queue.FindIndex(o => o.Priority < priority);
				_queue.Insert(at < 0 ? _queue.Count : at, operation);
				Monitor.PulseAll(_queue);
			}

			return operation;
		}

		private void Loop()
		{
			while (true)
			{
				DispatcherOperation operation;
				lock (_queue)
				{
					while (_queue.Count == 0 && !_shutdown)
					{
						Monitor.Wait(_queue);
					}

					if (_shutdown)
					{
						break;
					}

					operation = _queue[0];
					_queue.RemoveAt(0);
				}

				var failure = operation.Run();
				if (failure != null && !operation.Waited)
				{
					var args = new DispatcherUnhandledExceptionEventArgs(this, failure);
					UnhandledException?.Invoke(this, args);
					if (!args.Handled)
					{
						throw new TargetInvocationException(failure);
					}
				}
			}

			List<DispatcherOperation> left;
			lock (_queue)
			{
				left = new List<DispatcherOperation>(_queue);
				_queue.Clear();
			}

			foreach (var operation in left)
			{
				operation.Abort();
			}

			HasShutdownFinished = true;
		}
	}

	/// <summary>Work queued on a dispatcher: its result, and a task that completes when it has run (or is aborted).</summary>
	public sealed class DispatcherOperation
	{
		private readonly TaskCompletionSource<object> _done = new TaskCompletionSource<object>();
		private readonly Delegate _method;
		private readonly object[] _args;

		internal DispatcherOperation(Dispatcher dispatcher, DispatcherPriority priority, Delegate method, object[] args)
		{
			Dispatcher = dispatcher;
			Priority = priority;
			_method = method;
			_args = args;
		}

		public Dispatcher Dispatcher { get; }

		public DispatcherPriority Priority { get; }

		public object Result { get; private set; }

		public Task Task => _done.Task;

		/// <summary>Set for Invoke, whose caller gets the exception instead of the dispatcher.</summary>
		internal bool Waited { get; set; }

		public TaskAwaiter GetAwaiter() => Task.GetAwaiter();

		internal Exception Run()
		{
			try
			{
				Result = _method.DynamicInvoke(_args ?? new object[0]);
				_done.TrySetResult(Result);
				return null;
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				_done.TrySetException(ex.InnerException);
				return ex.InnerException;
			}
			catch (Exception ex)
			{
				_done.TrySetException(ex);
				return ex;
			}
		}

		internal void Abort() => _done.TrySetCanceled();
	}

	public class DispatcherEventArgs : EventArgs
	{
		internal DispatcherEventArgs(Dispatcher dispatcher)
		{
			Dispatcher = dispatcher;
		}

		public Dispatcher Dispatcher { get; }
	}

	public sealed class DispatcherUnhandledExceptionEventArgs : DispatcherEventArgs
	{
		internal DispatcherUnhandledExceptionEventArgs(Dispatcher dispatcher, Exception exception)
			: base(dispatcher)
		{
			Exception = exception;
		}

		public Exception Exception { get; }

		public bool Handled { get; set; }
	}

	public delegate void DispatcherUnhandledExceptionEventHandler(object sender, DispatcherUnhandledExceptionEventArgs e);

	/// <summary>Send and Post run the work on the dispatcher's thread: Send waits for it, Post queues it.</summary>
	public sealed class DispatcherSynchronizationContext : SynchronizationContext
	{
		private readonly Dispatcher _dispatcher;

		public DispatcherSynchronizationContext()
			: this(Dispatcher.CurrentDispatcher)
		{
		}

		public DispatcherSynchronizationContext(Dispatcher dispatcher)
		{
			_dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
		}

		public override void Send(SendOrPostCallback d, object state) => _dispatcher.Invoke(() => d(state));

		public override void Post(SendOrPostCallback d, object state) => _dispatcher.BeginInvoke(d, state);

		public override SynchronizationContext CreateCopy() => new DispatcherSynchronizationContext(_dispatcher);
	}

	/// <summary>An object that belongs to the dispatcher of the thread that created it.</summary>
	public abstract class DispatcherObject
	{
		protected DispatcherObject()
		{
			Dispatcher = Dispatcher.CurrentDispatcher;
		}

		public Dispatcher Dispatcher { get; }

		public bool CheckAccess() => Dispatcher.CheckAccess();

		public void VerifyAccess() => Dispatcher.VerifyAccess();
	}
}
