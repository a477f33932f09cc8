/*
 * Models one action the user or the system can take on a validation result for an Outlook message:
 * accept, resolve or ignore. It holds the callbacks, captions and tooltips for each option.
 * Accept, Resolve and AutoResolve each run their callback through HandleAction from
 * MelvimexActionBase, inside a Message.Validations.DoAction() scope, and report the resulting
 * Handled state. Replace copies another action's definition into this instance and can optionally
 * keep the current handled state.
 */
using System;
using System.Collections.Generic;
using Melvimex.Common.Model;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.Localization.Provider;
using EViolationType = Melvimex.Communication.Api.Models.EViolationType;

namespace Melvimex.Internal.Models
{
	public class MelvimexValidationAction : MelvimexActionBase, IMelvimexValidationAction
	{
		private string _labelAccept;
		private string _labelIgnore;
		private string _labelResolve;

		public Func<bool> ActionAccept { get; set; }

		public Func<bool> ActionResolve { get; set; }

		public bool CanAccept => ActionAccept != null;

		/// <summary>
		/// When there is no current configuration, the ?. gives null, and null == false is false,
		/// so resolving is offered only when DLP-only mode is explicitly off.
		/// </summary>
		public bool CanResolve => ActionResolve != null && SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == false;

		public IEnumerable<IMelvimexViolationBase> ForItems { get; set; }

		public bool Internal { get; set; }

		public string LabelAccept
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(_labelAccept))
					return _labelAccept;

				// A null or whitespace custom label falls back to the localized caption; the same
				// applies to the other two labels.
				return ResourceProvider.GetString("melvimexActionButtonAccept_Caption");
			}
			set { _labelAccept = value; }
		}

		public string LabelIgnore
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(_labelIgnore))
					return _labelIgnore;

				return ResourceProvider.GetString("melvimexActionButtonIgnore_Caption");
			}
			set { _labelIgnore = value; }
		}

		public string LabelResolve
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(_labelResolve))
					return _labelResolve;

				return ResourceProvider.GetString("melvimexActionButtonResolve_Caption");
			}
			set { _labelResolve = value; }
		}

		public string LearnMore { get; set; }
		public IMelvimexMessageOutlookEmail Message { get; }
		public string Name { get; set; }

		public string TooltipAccept { get; set; }

		public string TooltipIgnore { get; set; }

		public string TooltipResolve { get; set; }

		public string ParentActionId { get; set; }

		public bool HandlingRequiresUserInteraction
		{
			get
			{
				// Blocking is checked first, so a blocking AutoResolve or Information action still
				// requires interaction.
				if (Blocking)
					return true;

				// These actions never require user interaction.
				if (ActionType == ActionType.AutoResolve || ActionType == ActionType.Information)
					return false;

				// A recipient violation needs no user decision when the message is not sent
				// through Melvimex.
				if (ViolationType == EViolationType.AccessRights && !Message.SendWithMelvimex)
					return false;

				return true;
			}
		}

		public MelvimexValidationAction(IMelvimexMessageOutlookEmail melvimexMessage)
											: base(melvimexMessage)
		{
			Message = melvimexMessage;
		}

		public bool Accept()
		{
			if (CanAccept)
			{
				// When IgnoreOnceAcceptedOrResolved is set, accepting is recorded as Ignore
				// instead of Accept.
				var handleMode = IgnoreOnceAcceptedOrResolved ? HandledMode.Ignore : HandledMode.Accept;
				using (Message.Validations.DoAction())
				{
					HandleAction(ActionAccept, handleMode);
				}
			}
			return Handled;
		}

		/// <summary>
		///     Internally handled to both check correct and resolve potential violation.
		/// </summary>
		public bool AutoResolve()
		{
			if (CanResolve || CanAccept)
			{
				var handleMode = HandledMode.Ignore;

				using (Message.Validations.DoAction())
				{
					// Resolve is preferred when both options are available; whichever runs, the
					// handled mode is Ignore.
					HandleAction(CanResolve ? ActionResolve : ActionAccept, handleMode);
					return Handled;
				}
			}
			return false;
		}

		public void Replace(IMelvimexValidationAction action, bool keepHandled = false)
		{
			ActionAccept = action.ActionAccept;
			ActionIgnore = action.ActionIgnore;
			ActionResolve = action.ActionResolve;
			// Reads through the getters, so an unset label on the source is stored here as the
			// localized fallback text.
			LabelAccept = action.LabelAccept;
			LabelIgnore = action.LabelIgnore;
			LabelResolve = action.LabelResolve;
			ActionType = action.ActionType;
			Details = action.Details;
			Name = action.Name;
			LearnMore = action.LearnMore;
			Blocking = action.Blocking;
			ForItems = action.ForItems;
			Internal = action.Internal;
			TooltipAccept = action.TooltipAccept;
			TooltipIgnore = action.TooltipIgnore;
			TooltipResolve = action.TooltipResolve;
			bool changeEventNeeded = false;

			// With keepHandled, the current handled state survives, and no event is raised unless
			// the OnceIgnored rule below applies.
			if (!keepHandled)
			{
				Handled = action.Handled;
				HandledMode = action.HandledMode;
				changeEventNeeded = true;
			}

			// An action the user ignored once stays ignored after its definition is replaced.
			if (OnceIgnored && !Handled)
			{
				Handled = true;
				HandledMode = HandledMode.Ignore;
				changeEventNeeded = true;
			}

			if (changeEventNeeded)
				OnPropertyChanged(EPropertyChanged.Handled);
		}

		public bool Resolve()
		{
			if (CanResolve)
			{
				var handleMode = IgnoreOnceAcceptedOrResolved ? HandledMode.Ignore : HandledMode.Resolve;

				using (Message.Validations.DoAction())
				{
					HandleAction(ActionResolve, handleMode);
				}
			}
			return Handled;
		}
	}
}
