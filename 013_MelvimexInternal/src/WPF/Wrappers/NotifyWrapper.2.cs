/*
 * Wraps a single value of type T for binding, with change notification and error reporting through
 * INotifyDataErrorInfo keyed to the Value property. Assigning a new value starts an optional
 * asynchronous check whose result replaces the error list. Every error change raises ErrorsChanged
 * plus HasErrors and Error notifications.
 */
using Melvimex.Localization.Provider;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Melvimex.Internal.WPF.Wrappers;

public class NotifyWrapper<T> : NotifyImpl, INotifyDataErrorInfo
{
    private readonly Func<IEnumerable<string>?, T>? _errorCheck;
    private IEnumerable<string>? _errors;
    private T _value;
    /// <summary>
    /// Set while the HasErrors and Error notifications are being raised, so a nested SetErrors from
    /// a handler does not raise them again.
    /// </summary>
    private bool soKiller;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public Func<T, Task<string>>? AsyncErrorChecker
    {
        get; set;
    }

    public string? Error => _errors is not null ? _errors.FirstOrDefault() : null;

    public bool HasErrors => _errors is not null && _errors.Any();

    public T Value
    {
        get => _value;
        set
        {
            if (_value is null || !_value.Equals(value))
            {
                _value = value;
                _ = CheckErrors();
                OnPropertyChanged(nameof(Value));
            }
        }
    }

    public NotifyWrapper(Dispatcher dispatcher, Func<IEnumerable<string>?, T>? errorCheck = null)
        : base(dispatcher)
    {
        _errorCheck = errorCheck;
    }

    public NotifyWrapper(T value, Dispatcher dispatcher, Func<IEnumerable<string>?, T>? errorCheck = null)
        : this(dispatcher, errorCheck)
    {
        _value = value;
    }

    public void ClearErrors() => SetErrors(null);

    /// <summary>
    /// Only the Value property has errors; any other name gets null.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) => propertyName == nameof(Value) ? _errors! : null!;

    public void SetErrors(IEnumerable<string>? errors)
    {
        _errors = errors;
        OnUIThread(() =>
        {
            var handler = ErrorsChanged;
            handler?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
        });

        if (!soKiller)
        {
            try
            {
                soKiller = true;
                OnPropertiesChanged(nameof(HasErrors), nameof(Error));
            }
            finally
            {
                soKiller = false;
            }
        }
    }

    /// <summary>
    /// Shows a placeholder error while the checker runs, then applies the result only if Value is
    /// unchanged: if the value changed from a to ab before the check for a finished, that stale
    /// result is dropped and the check for ab decides. An empty or whitespace result clears the
    /// errors.
    /// </summary>
    private async Task CheckErrors()
    {
        if (AsyncErrorChecker is not null)
        {
            SetErrors([ResourceProvider.GetString("melvimexLoginCheckingPassword_Text")]);
            var preValue = Value;
            var newError = await AsyncErrorChecker(Value);
            if (EqualityComparer<T>.Default.Equals(preValue, Value))
            {
                if (string.IsNullOrWhiteSpace(newError))
                {
                    ClearErrors();
                }
                else
                {
                    SetErrors([newError]);
                }
            }
        }
    }
}
