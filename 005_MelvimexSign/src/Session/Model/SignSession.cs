using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Model.Contracts;

namespace Melvimex.Sign.Session.Model
{
    /// <summary>
    /// The Sign pane of one draft, kept while the draft's inspector is open.
    /// </summary>
    public class SignSession : ISignSession
    {
        public SignSession(IMelvimexDraftMessage melvimexDraftMessage, MelvimexSignPaneViewModel viewModel, int? inspectorSessionId)
        {
            MelvimexDraftMessage = melvimexDraftMessage;
            ViewModel = viewModel;
            InspectorSessionId = inspectorSessionId;
        }

        public IMelvimexDraftMessage MelvimexDraftMessage { get; }

        public MelvimexSignPaneViewModel ViewModel { get; }

        /// <summary>
        /// The inspector the session was started in, if one was active.
        /// </summary>
        public int? InspectorSessionId { get; }
    }
}
