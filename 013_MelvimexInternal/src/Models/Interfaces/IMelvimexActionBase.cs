/*
 * Contract for an action item that can block, can be ignored once or for analytics, and can be
 * marked handled. Callers supply the ignore check and the handling action as Func<bool> delegates
 * together with a HandledMode.
 */
using System;
using Melvimex.Communication.Api.Models;
using Melvimex.Messages;
using Melvimex.Common.Model.Contracts;

namespace Melvimex.Internal.Models.Interfaces
{
    public interface IMelvimexActionBase : IMelvimexBase
    {
        Func<bool> ActionIgnore { get; set; }

        bool ActionShouldBeIgnoredForAnalytics { get; set; }

        ActionType ActionType { get; set; }

        bool Blocking { get; set; }

        bool CanIgnore { get; } 

        string Details { get; set; }

        bool Handled { get; set; }

        HandledMode HandledMode { get; }

        string Id { get; set; }

        bool IgnoreOnceAcceptedOrResolved { get; set; }

        bool IsServerSideBusinessRule { get; set; }

        bool OnceIgnored { get; set; }

        EViolationType? ViolationType { get; set; }

        /// <summary>
        /// HandledMode is passed in here, while the property above has only a getter.
        /// </summary>
        void HandleAction(Func<bool> action, HandledMode handleMode);

        bool Ignore();

        void IndirectHandled();
    }
}
