/*
 * Choices for merging source data: KeepNew, KeepOld, Conflict or Update.
 */
namespace Melvimex.Synctool.Worker.Settings.Current
{
    public enum ESourceMergeStrategy
    {
        KeepNew,
        KeepOld,
        Conflict,
        Update
    }
}
