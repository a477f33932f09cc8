/*
 * Extends the weighted step runner so that each step receives an object that a type registry
 * builds from the sync settings, optionally for one source. Objects are created when a step is
 * added, not when it runs, and are cached by type and source, so steps asking for the same type
 * and source share one instance. When the run ends, Close disposes every cached instance that is
 * disposable and empties the cache. The static Go helpers wrap a single step of weight 1 that runs
 * even when progress can no longer continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Common
{
	internal class FactorySteps : ProgressSteps
	{
		private readonly TypeRegistery _factories;
		private readonly SyncSettings _settings;
		/// <summary>
		/// Each key pairs the requested type with its source; instances built from settings alone
		/// use a null source, so they never collide with per-source ones.
		/// </summary>
		private readonly Dictionary<(Type, SourceSettings), object> _instances = new Dictionary<(Type, SourceSettings), object>();

		private FactorySteps(TypeRegistery factories, SyncSettings settings)
		{
			_factories = factories;
			_settings = settings;
		}

		public static FactorySteps Create(TypeRegistery factories, SyncSettings settings)
		{
			return new FactorySteps(factories, settings);
		}

		/// <summary>
		/// Returns the progress's CanContinue after the single step, so an error that stops
		/// progress makes this false.
		/// </summary>
		public static async Task<bool> Go<T>(TypeRegistery factories, SyncSettings settings, Action<T, ISyncProgress> step, ISyncProgress progress)
		{
			var steps = new FactorySteps(factories, settings).AddStep<T>(1, step, true);
			var result = await steps.Go(progress);
			return result;
		}

		public static async Task<bool> Go<T>(TypeRegistery factories, SyncSettings settings, Func<T, ISyncProgress, Task> step,
			ISyncProgress progress)
		{
			var steps = new FactorySteps(factories, settings).AddStep<T>(1, step, true);
			var result = await steps.Go(progress);
			return result;
		}

		public static async Task<bool> Go<T>(TypeRegistery factories, SyncSettings settings, SourceSettings source, Action<T, ISyncProgress> step,
			ISyncProgress progress)
		{
			var steps = new FactorySteps(factories, settings).AddStep<T>(1, source, step, true);
			var result = await steps.Go(progress);
			return result;
		}

		public static async Task<bool> Go<T>(TypeRegistery factories, SyncSettings settings, SourceSettings source, Func<T, ISyncProgress, Task> step,
			ISyncProgress progress)
		{
			var steps = new FactorySteps(factories, settings).AddStep<T>(1, source, step, true);
			var result = await steps.Go(progress);
			return result;
		}

		public FactorySteps AddStep<T>(double weight, Action<T, ISyncProgress> step, bool runWithError = false)
		{
			// Because the instance is created here, a factory exception surfaces from AddStep
			// itself, outside the error handling that Go applies to running steps.
			var instance = GetOrCreate<T>();
			base.AddStep(weight, p => step(instance, p), runWithError);

			return this;
		}

		public FactorySteps AddStep<T, T2>(double weight, Func<T, T2, ISyncProgress, Task> step, bool runWithError = false)
		{
			var instance = GetOrCreate<T>();
			var instance2 = GetOrCreate<T2>();
			base.AddStep(weight, p => step(instance, instance2, p), runWithError);

			return this;
		}

		public FactorySteps AddStep<T>(double weight, Func<T, ISyncProgress, Task> step, bool runWithError = false)
		{
			var instance = GetOrCreate<T>();
			base.AddStep(weight, p => step(instance, p), runWithError);

			return this;
		}

		public FactorySteps AddStep<T>(double weight, SourceSettings source, Action<T, ISyncProgress> step, bool runWithError = false, bool shared = true)
		{
			var instance = GetOrCreate<T>(source);
			base.AddStep(weight, p => step(instance, p), runWithError, shared);
			return this;
		}

		public FactorySteps AddStep<T>(double weight, SourceSettings source, Func<T, ISyncProgress, Task> step, bool runWithError = false)
		{
			var instance = GetOrCreate<T>(source);
			base.AddStep(weight, p => step(instance, p), runWithError);
			return this;
		}

		protected override void Close()
		{
			base.Close();

			// Disposal happens after base.Close marks the runner closed, so the instances are
			// released once and a later Go returns false without touching them.
			_instances.Select(kv => kv.Value as IDisposable)
				.WhereNotNull()
				.ForEach(d => d.Dispose());

			_instances.Clear();
		}

		private T GetOrCreate<T>()
		{
			if (!_instances.ContainsKey((typeof(T), null)))
			{
				_instances[(typeof(T), null)] = _factories.Create<T>(_settings);
			}

			return (T)_instances[(typeof(T), null)];
		}

		private T GetOrCreate<T>(SourceSettings source)
		{
			if (!_instances.ContainsKey((typeof(T), source)))
			{
				_instances[(typeof(T), source)] = _factories.Create<T>(source, _settings);
			}

			return (T)_instances[(typeof(T), source)];
		}
	}
}
