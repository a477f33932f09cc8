namespace Melvimex.Common.Model.Contracts
{
    #region References
    using System;
    using System.Threading.Tasks;
    #endregion

    /// <summary>
    /// Base of all objects in the Melvimex model: property change events, owners and closing.
    /// </summary>
    public interface IMelvimexBase : IWeakEventHandlerSource<PropertyChangedEventArgs>, IMelvimexOnPropertyChanged
    {
        event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        WeakEventHandler<PropertyChangedEventArgs> PropertyChangedWeak { get; set; }

        bool AddOwner(IMelvimexBase owner);

        bool RemoveOwner(IMelvimexBase owner);

        bool IsOwned(IMelvimexBase owner);

        bool IsIndirectActive();

        Task Close();

        bool StopPropertyUpdates { get; set; }

        void ReOpen();
    }
}
