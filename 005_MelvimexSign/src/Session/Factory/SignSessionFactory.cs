using Melvimex.Interop.Provider.Contracts;
using Melvimex.Messages;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Factory.Contracts;
using Melvimex.Sign.Session.Model;
using Melvimex.Sign.Session.Model.Contracts;

namespace Melvimex.Sign.Session.Factory
{
    /// <summary>
    /// Makes a session for a draft, tied to the inspector that is active when the pane starts it.
    /// </summary>
    public class SignSessionFactory : ISignSessionFactory
    {
        private readonly IInspectorSessionProvider _inspectorSessionProvider;

        public SignSessionFactory(IInspectorSessionProvider inspectorSessionProvider)
        {
            _inspectorSessionProvider = inspectorSessionProvider;
        }

        public ISignSession Create(IMelvimexDraftMessage melvimexDraftMessage, MelvimexSignPaneViewModel melvimexSignPaneViewModel)
        {
            return new SignSession(melvimexDraftMessage, melvimexSignPaneViewModel, _inspectorSessionProvider.Active?.Id);
        }
    }
}
