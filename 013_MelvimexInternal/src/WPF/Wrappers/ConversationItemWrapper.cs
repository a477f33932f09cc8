/*
 * Base type for the items listed in a conversation view: each subclass reports its kind through
 * ItemType and supplies its own Dispose, and the reply/forward flag is a plain settable property.
 */
using System;
using System.Windows.Threading;

namespace Melvimex.Internal.WPF.Wrappers
{
    public abstract class ConversationItemWrapper : NotifyImpl, IDisposable
    {
        #region Constructors

        protected ConversationItemWrapper(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        #endregion
        
        #region Properties

        public abstract EItemWrapperType ItemType { get; }

        public bool ShowReplyForwardButtons { get; set; }

        #endregion
        
        public abstract void Dispose();
    }
}
