/*
 * Base for view-model wrappers that raises property-change notifications on the dispatcher's
 * thread. Every notification goes through OnUIThread, which runs work at once when already on that
 * thread and otherwise queues it, so callers on background threads can raise changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Utils;

namespace Melvimex.Internal.WPF.Wrappers;

public class NotifyImpl : INotifyPropertyChanged
{
    protected Dispatcher _dispatcher;

    public event PropertyChangedEventHandler? PropertyChanged;

    public NotifyImpl(Dispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    protected void OnPropertiesChanged(params string[] propertyNames) => OnPropertiesChanged(propertyNames.ToList());

    protected void OnPropertiesChanged(IEnumerable<string> propertyNames)
    {
        OnUIThread(() =>
        {
            var handler = PropertyChanged;
            if (handler is not null)
            {
                propertyNames.Map(nm => handler.Invoke(this, new PropertyChangedEventArgs(nm)));
            }
        });
    }

    protected void OnPropertyChanged(string propertyName)
    {
        OnUIThread(() =>
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        });
    }

    /// <summary>
    /// On the UI thread the work runs before this returns; from any other thread it is queued with
    /// BeginInvoke and runs later.
    /// </summary>
    protected void OnUIThread(Action work) => CallWrapper.WrapCall(() =>
    {
        if (_dispatcher.CheckAccess())
        {
            work();
        }
        else
        {
            _ = _dispatcher.BeginInvoke(work);
        }
    });
}
