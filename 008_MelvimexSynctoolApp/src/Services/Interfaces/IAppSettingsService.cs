/*
 * Exposes the worker's ApplicationSettings object and a call that persists it.
 */
namespace Melvimex.Synctool.App.Services.Interfaces
{
    public interface IAppSettingsService
    {
        Worker.Common.ApplicationSettings Settings { get; }
        void SaveSettings();
    }
}
