/*
 * Tracks whether one action on an Outlook message has been handled, and how. While a handler runs,
 * every write to Handled is buffered, so ActionHandled is raised at most once per run, after the
 * handler finishes. Ignore and IndirectHandled both work through that same flag.
 */
using System;

using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
	public class MelvimexActionBase : MelvimexBase, IMelvimexActionBase
	{
		private readonly IMelvimexMessageOutlookEmail _melvimexMessage;
		/// <summary>
		/// Buffered value of Handled, used while _delayHandled is set; HandleAction copies it back
		/// to Handled when it finishes.
		/// </summary>
		private bool _delayedHandled;
		private volatile bool _delayHandled;
		private bool _handled;
		private HandledMode _handledMode;

		public MelvimexActionBase(IMelvimexMessageOutlookEmail melvimexMessage)
		{
			this._delayHandled = false;
			this._melvimexMessage = melvimexMessage;
		}

		public Func<bool> ActionIgnore { get; set; }

		public bool ActionShouldBeIgnoredForAnalytics { get; set; }

		public ActionType ActionType { get; set; }

		public bool Blocking { get; set; }

		public bool CanIgnore
		{
			get => ActionIgnore != null && !Handled;
		}

		public string Details { get; set; }

		public bool Handled
		{
			get => _handled;
			set
			{
				if (_handled != value)
				{
					// During HandleAction the new value is only stored and no change event is
					// raised, so a handler that toggles Handled several times produces no events
					// of its own.
					if (!_delayHandled)
					{
						_handled = value;
						OnPropertyChanged(Common.Model.EPropertyChanged.ActionHandled);
					}
					else
					{
						_delayedHandled = value;
					}
				}
			}
		}

		public HandledMode HandledMode
		{
			get => _handledMode;
			internal set
			{
				_handledMode = value;
				// OnceIgnored is only ever set to true here and is never cleared, so it records
				// that an ignore happened at some point.
				if (_handledMode == HandledMode.Ignore)
				{
					OnceIgnored = true;
				}
			}
		}

		public string Id { get; set; }

		public bool IgnoreOnceAcceptedOrResolved { get; set; }

		public bool IsServerSideBusinessRule { get; set; }

		public bool OnceIgnored { get; set; }

		public Melvimex.Communication.Api.Models.EViolationType? ViolationType { get; set; }

		public void HandleAction(Func<bool> action, HandledMode handleMode)
		{
			if (action != null)
			{
				try
				{
					// The buffer starts from the current value, so if action throws, the finally
					// block writes back the unchanged value and no event is raised.
					this._delayHandled = true;
					this._delayedHandled = this.Handled;
					this.Handled = action();
				}
				catch (Exception exception)
				{
					this._melvimexLogReporter.LogException(exception);
				}
				finally
				{
					this._delayHandled = false;
					this.Handled = this._delayedHandled;
					// The mode is recorded only when the action left the item handled; a false
					// result keeps the previous mode.
					if (this.Handled) this.HandledMode = handleMode;
				}
			}
		}

		public bool Ignore()
		{
			if (CanIgnore && !Handled)
			{
				// The ignore handler runs inside the message's Validations.DoAction scope, and the
				// result is read after that scope ends.
				using (_melvimexMessage.Validations.DoAction())
				{
					HandleAction(ActionIgnore, HandledMode.Ignore);
				}
			}

			return Handled;
		}

		public void IndirectHandled()
		{
			// Accept is kept over IndirectHandled, so an action already accepted does not lose
			// that mode when it is later handled indirectly.
			this.HandledMode = this.HandledMode == HandledMode.Accept ? HandledMode.Accept : HandledMode.IndirectHandled;
			this.Handled = true;
		}
	}
}
