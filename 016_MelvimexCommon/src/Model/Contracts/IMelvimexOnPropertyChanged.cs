/*
 * Reports a change with the same three values PropertyChangedEventArgs holds.
 */
namespace Melvimex.Common.Model.Contracts
{
    public interface IMelvimexOnPropertyChanged
    {
        void OnPropertyChanged(EPropertyChanged propertyName, object propertyData = null,
            PropertyChangedEventArgs subProperty = null);
    }
}
