/*
 * Lists the three kinds of change a resource can have: Add, Remove and Update.
 */
namespace Melvimex.Synctool.Worker.DataModel
{
    public enum EChange
    {
        Add,
        Remove,
        Update
    }
}
