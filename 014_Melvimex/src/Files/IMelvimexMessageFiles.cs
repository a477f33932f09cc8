/*
 * File part of a message that applies settings from, or fills settings into,
 * MelvimexFilesModulePreferences.
 */
using Melvimex.Preferences;

namespace Melvimex.Files
{
    public interface IMelvimexMessageFiles
    {
        void ApplyPreferences(MelvimexFilesModulePreferences preferences);

        void FillPreferences(MelvimexFilesModulePreferences preferences);
    }
}
