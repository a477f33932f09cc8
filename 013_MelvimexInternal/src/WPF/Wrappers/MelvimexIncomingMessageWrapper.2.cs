/*
 * Wraps an incoming message model for the UI through the shared wrapper base and adds no members
 * of its own.
 */
namespace Melvimex.Internal.WPF.Wrappers;

using System.Windows.Threading;
using Melvimex.Common.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;

#pragma warning disable CA1001
public class MelvimexIncomingMessageWrapper : WrapperBase<MelvimexIncomingMessage>
#pragma warning restore CA1001
{
    public MelvimexIncomingMessageWrapper(Dispatcher dispatcher)
        : base(dispatcher)
    {
    }

    public MelvimexIncomingMessageWrapper(IMelvimexIncomingMessage message, Dispatcher dispatcher)
        : base(message as MelvimexIncomingMessage, dispatcher)
    {
    }

    /// <summary>
    /// Left empty, so changes on the wrapped message raise no notifications on this wrapper.
    /// </summary>
    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }
}
