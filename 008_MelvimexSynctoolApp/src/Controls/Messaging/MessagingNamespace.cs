// The target view models import Melvimex.Synctool.App.Controls.Messaging but use nothing from it; this empty type
// only makes the namespace exist.
namespace Melvimex.Synctool.App.Controls.Messaging
{
    internal static class MessagingNamespace
    {
    }
}
