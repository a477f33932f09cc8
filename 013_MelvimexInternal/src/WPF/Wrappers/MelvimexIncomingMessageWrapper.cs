using System.Windows.Threading;

using Melvimex.Common.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;


namespace Melvimex.Internal.WPF.Wrappers
{
    /// <inheritdoc/>
    public class MelvimexIncomingMessageWrapper : WrapperBase<MelvimexIncomingMessage>
    {

        /// <inheritdoc/>
        public MelvimexIncomingMessageWrapper(Dispatcher dispatcher) : base(dispatcher) { }
        /// <inheritdoc/>
        public MelvimexIncomingMessageWrapper(IMelvimexIncomingMessage message, Dispatcher dispatcher) : base(message as MelvimexIncomingMessage, dispatcher) { }

        /// <inheritdoc/>
        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
    }
}
