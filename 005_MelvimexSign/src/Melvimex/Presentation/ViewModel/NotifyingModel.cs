using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Melvimex.Presentation.ViewModel
{
    /// <summary>
    /// Base of the models that views bind to: raises PropertyChanged when a property is set to a
    /// different value.
    /// </summary>
    public abstract class NotifyingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
