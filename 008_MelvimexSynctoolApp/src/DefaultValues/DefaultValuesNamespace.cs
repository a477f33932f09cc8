// The data view models import Melvimex.Synctool.App.DefaultValues but use nothing from it; this empty type only
// makes the namespace exist.
namespace Melvimex.Synctool.App.DefaultValues
{
    internal static class DefaultValuesNamespace
    {
    }
}
