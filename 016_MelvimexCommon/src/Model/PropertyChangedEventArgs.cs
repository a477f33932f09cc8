namespace Melvimex.Common.Model
{
    #region References
    using System;
    #endregion

    /// <summary>
    /// A changed property of a Melvimex object, with its data and, for a relayed change, the change it came from.
    /// </summary>
    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(EPropertyChanged changedProperty, object changedData = null,
            PropertyChangedEventArgs changedSubProperty = null)
        {
            ChangedProperty = changedProperty;
            ChangedData = changedData;
            ChangedSubProperty = changedSubProperty;
        }

        public EPropertyChanged ChangedProperty { get; }

        public object ChangedData { get; }

        public PropertyChangedEventArgs ChangedSubProperty { get; }
    }
}
