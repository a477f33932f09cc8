using System.ComponentModel;

namespace Melvimex.Common.Model
{
    /// <summary>
    /// Base of plain models that tell bindings and listeners when a property changed.
    /// </summary>
    public class NotifyingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
