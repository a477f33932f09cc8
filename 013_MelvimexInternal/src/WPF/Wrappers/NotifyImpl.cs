/*
 * Base for the WPF wrappers. It raises INotifyPropertyChanged events and runs work on the
 * dispatcher passed in, which subclasses share through _dispatcher. Every notification goes
 * through OnUIThread, so subscribers are called on that dispatcher's thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class NotifyImpl : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructors

        public NotifyImpl(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        #endregion
        
        #region Events

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        #endregion
        
        #region Members

        protected Dispatcher _dispatcher;
        
        #endregion

        #region Methods

        protected void OnPropertiesChanged(params string[] propertyNames)
        {
            OnPropertiesChanged(propertyNames.ToList());
        }

        protected void OnPropertiesChanged(IEnumerable<string> propertyNames)
        {
            OnUIThread(() =>
            {
                var handler = PropertyChanged;
            
                if (handler != null)
                {
                    // The handler is read once, so every name goes to the same subscribers, with
                    // one event per name in the given order.
                    propertyNames.Map(nm => handler(this, new System.ComponentModel.PropertyChangedEventArgs(nm)));
                }
            });
        }

        protected void OnPropertyChanged(string? propertyName)
        {
            OnUIThread(() =>
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            });
        }

        /// <summary>
        /// On the dispatcher thread the work runs at once. From any other thread it is queued with
        /// BeginInvoke and this method returns before the work runs, so changes raised off-thread
        /// arrive later, in queue order.
        /// </summary>
        protected void OnUIThread(Action work)
        {
            CallWrapper.WrapCall(() => 
            {
                if (!_dispatcher.CheckAccess())
                {
                    _dispatcher.BeginInvoke(work);
                    return;
                }

                work();
            });
        }

        #endregion
    }
}
