/*
 * Holds one bindable value with WPF validation through INotifyDataErrorInfo. Setting a new Value
 * stores it, starts the optional asynchronous check without waiting for it, and raises a change
 * for Value. The check first posts a temporary "checking" error, then replaces it with the
 * checker's message or clears it. Errors are reported only for the Value property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class NotifyWrapper<T> : NotifyImpl, INotifyDataErrorInfo
    {
        #region Constructors

        public NotifyWrapper(Dispatcher dispatcher, Func<IEnumerable<string>, T>? errorCheck = null)
            : base(dispatcher)
        {
            _errorCheck = errorCheck;
        }
        
        public NotifyWrapper(T value, Dispatcher dispatcher, Func<IEnumerable<string>, T>? errorCheck = null) : this(dispatcher, errorCheck)
        {
            _value = value;
        }
        
        #endregion

        #region Properties

        public Func<T, Task<string>>? AsyncErrorChecker { get; set; }

        public string? Error => _errors?.FirstOrDefault();
        
        public bool HasErrors => _errors?.Any() ?? false;

        public T Value
        {
            get => _value!;
            set
            {
                // A null current value counts as different from anything, so assigning while it is
                // null always stores and notifies, even when assigning null again.
                if (_value is null || !_value.Equals(value))
                {
                    _value = value;

                    // Not awaited: the check runs synchronously up to its first unfinished await,
                    // and then the Value change is raised while the check goes on.
                    CheckErrors();

                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        #endregion
        
        #region Members

        private readonly Func<IEnumerable<string>, T>? _errorCheck;
        private IEnumerable<string>? _errors;
        private T _value;        

        #endregion

        #region Events

        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        #endregion

        #region Methods

        public void ClearErrors()
        {
            SetErrors(null);
        }

        public IEnumerable? GetErrors(string? propertyName)
        {
            // Errors belong only to Value; any other name, including null, gets null.
            if (propertyName != nameof(Value))
            {
                return null;
            }

            IEnumerable? errors = _errors;
            return errors;
        }

        public void SetErrors(IEnumerable<string>? errors)
        {
            _errors = errors;
            OnUIThread(() =>
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
            });

            // soKiller stays set while HasErrors and Error are raised, so a SetErrors call made
            // from inside those notifications skips raising them again.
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

        private async Task CheckErrors()
        {
            if (AsyncErrorChecker is not null)
            {
                SetErrors(new List<string>() { ResourceProvider.GetString("melvimexLoginCheckingPassword_Text") });

                // The value is captured before the await. If Value changed in the meantime the
                // result is dropped, so a slow check of an earlier value cannot overwrite the
                // state for the current one.
                T loadingValue = Value;
                string? err = await AsyncErrorChecker(Value);

                if (EqualityComparer<T>.Default.Equals(loadingValue, Value))
                {
                    if (string.IsNullOrWhiteSpace(err))
                    {
                        ClearErrors();
                    }
                    else
                    {
                        SetErrors(new List<string>() { err });
                    }
                }
            }
        }

        #endregion
        private bool soKiller = false;
    }
}
