/*
 * Runs a list of weighted steps in order and gives each a slice of progress proportional to its
 * weight. Once progress cannot continue, a step is skipped unless it was added to run with errors.
 * Any exception a step throws is reported as a fatal unknown error. After one run the instance is
 * closed, and later runs return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melvimex.Synctool.Worker.Common
{
	public class ProgressSteps
	{
		private readonly List<Step> _steps = new List<Step>();
		private bool _closed;

		/// <summary>
		/// A shared step runs on the shared thread pool; an unshared one on the calling thread.
		/// </summary>
		public ProgressSteps AddStep(double weight, Action<ISyncProgress> step, bool runWithError = false, bool shared = true)
		{
			_steps.Add(new Step
			{
				Weight = weight,
				Work = shared ? p => Task.Run(() => step(p)) : p => { step(p); return Task.CompletedTask; },
				RunWithError = runWithError
			});
			return this;
		}

		public ProgressSteps AddStep(double weight, Func<ISyncProgress, Task> step, bool runWithError = false)
		{
			_steps.Add(new Step
			{
				Weight = weight,
				Work = p => step(p),
				RunWithError = runWithError
			});
			return this;
		}

		public async Task<bool> Go(ISyncProgress progress)
		{
			if (_closed)
			{
				return false;
			}

			var weightTotal = _steps.Sum(s => s.Weight);
			var currentProgress = 0d;
			foreach (var step in _steps)
			{
				if (progress.CanContinue || step.RunWithError)
				{
					// With weights 1 and 3 the total is 4, so the first step reports into 0 to
					// 0.25 and the second into 0.25 to 1.0.
					var subProgress = new SubSyncProgress(progress, currentProgress, currentProgress + step.Weight / weightTotal);
					try
					{
						// An unshared step throws synchronously from this call, and the call still
						// sits inside the try.
						await step.Work(subProgress);
					}
					catch (Exception e)
					{
						progress.ReportError("An unknown error occured", true, EEventId.UnknownError, e.ToString());
					}
				}
				// This also advances for skipped steps, so later slices stay where their weights
				// place them.
				currentProgress += step.Weight / weightTotal;
			}

			Close();
			return progress.CanContinue;
		}

		protected virtual void Close()
		{
			_closed = true;
		}

		public T As<T>() where T : ProgressSteps
		{
			return this as T;
		}

		private class Step
		{
			public double Weight;
			public Func<ISyncProgress, Task> Work;
			public bool RunWithError;
		}
	}
}
