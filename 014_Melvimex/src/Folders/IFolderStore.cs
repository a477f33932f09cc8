/*
 * Returns folder names as a single string for a folder entry id.
 */
namespace Melvimex.Folders
{
    public interface IFolderStore
    {
        string GetFolderNames(string folderEntryId);
    }
}
