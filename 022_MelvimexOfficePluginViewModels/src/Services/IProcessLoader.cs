/*
 * Launches a process from a string, so view models can open links through an injectable service.
 */
namespace Melvimex.OfficePlugin.ViewModels.Services;

public interface IProcessLoader
{
    void Start(string fileName);
}
