/*
 * Abstract base for items in a conversation list, carrying a type tag, a reply/forward visibility
 * flag and a required disposal method.
 */
using System;
using System.Windows.Threading;
using Melvimex.Internal.WPF.Utils;

namespace Melvimex.Internal.WPF.Wrappers;

public abstract class ConversationItemWrapper : NotifyImpl, IDisposable
{
    public abstract EItemWrapperType ItemType { get; }

    public bool ShowReplyForwardButtons
    {
        get; set;
    }

    protected ConversationItemWrapper(Dispatcher dispatcher)
        : base(dispatcher)
    {
    }

    public abstract void Dispose();
}
