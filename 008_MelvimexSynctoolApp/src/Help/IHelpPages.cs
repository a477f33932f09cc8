/*
 * Help navigation contract that raises property-change notifications and exposes the current page,
 * button handling and going back; ENextSource names the values First, Last and Next.
 */
using System.ComponentModel;

namespace Melvimex.Synctool.App.Help
{
    public enum ENextSource { First, Last, Next }
    public interface IHelpPages : INotifyPropertyChanged
    {
        HelpPage CurrentPage { get; set; }
        void OnButtonClick(HelpButton button);
        void OnPreviousClick();
    }
}
