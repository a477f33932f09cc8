/*
 * Gives a type extended and short text forms besides its standard ToString.
 */
namespace Melvimex.Synctool.Worker.DataModel
{
    public interface IToStringEx
    {
        string ToExtendedString();
        string ToShortString();
    }
}
