/*
 * Shows validation results on input controls through attached properties. Setting Validator,
 * ForSource or Validate calls UpdateValidation. Once the control is loaded, that method takes a
 * key name and looks up the matching result in the validator dictionary for the given source
 * settings. The key name is the Validate value, or else a name built from the control's own
 * binding. It then copies the result's State and ErrorMessage onto the control, where styles can
 * read them. While the control isn't loaded yet, the update is deferred to its Loaded event.
 */
using MahApps.Metro.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;
using ValidationResult = Melvimex.Synctool.App.Services.ValidationResult;

namespace Melvimex.Synctool.App.Views.Behaviors
{
    public static class ValidationHelper
    {
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.RegisterAttached("ErrorMessage", typeof(string), typeof(ValidationHelper));
        public static readonly DependencyProperty ForSourceProperty = DependencyProperty.RegisterAttached("ForSource", typeof(object), typeof(ValidationHelper), new PropertyMetadata(UpdateValidation));
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(EValidationState), typeof(ValidationHelper));
        public static readonly DependencyProperty ValidateProperty = DependencyProperty.RegisterAttached("Validate", typeof(string), typeof(ValidationHelper), new PropertyMetadata(UpdateValidation));
        public static readonly DependencyProperty ValidatorProperty = DependencyProperty.RegisterAttached("Validator", typeof(object), typeof(ValidationHelper), new PropertyMetadata(UpdateValidation));

        /// <summary>
        /// Bound properties to try, in order, per control type when deriving a key name. For a
        /// ComboBox, a usable SelectedItem binding wins over a Text binding.
        /// </summary>
        private static readonly Dictionary<Type, List<DependencyProperty>> _propertiesMap = new Dictionary<Type, List<DependencyProperty>>
        {
            { typeof(TextBox), new List<DependencyProperty>{ TextBox.TextProperty } },
            { typeof(ComboBox), new List<DependencyProperty>{ Selector.SelectedItemProperty, ComboBox.TextProperty } },
            { typeof(PasswordBox), new List<DependencyProperty>{ PasswordBoxBindingBehavior.PasswordProperty } }
        };

        public static string GeErrorMessage(DependencyObject obj)
        {
            return (string)obj.GetValue(ErrorMessageProperty);
        }

        public static object GeForSource(DependencyObject obj)
        {
            return obj.GetValue(ForSourceProperty);
        }

        public static EValidationState GeState(DependencyObject obj)
        {
            return (EValidationState)obj.GetValue(StateProperty);
        }

        public static string GeValidate(DependencyObject obj)
        {
            return (string)obj.GetValue(ValidateProperty);
        }

        public static object GeValidator(DependencyObject obj)
        {
            return obj.GetValue(ValidatorProperty);
        }


        public static void SeErrorMessage(DependencyObject obj, string value)
        {
            obj.SetValue(ErrorMessageProperty, value);
        }

        public static void SetForSource(DependencyObject obj, object value)
        {
            obj.SetValue(ForSourceProperty, value);
        }

        public static void SetState(DependencyObject obj, EValidationState value)
        {
            obj.SetValue(StateProperty, value);
        }

        public static void SetValidate(DependencyObject obj, string value)
        {
            obj.SetValue(ValidateProperty, value);
        }

        public static void SetValidator(DependencyObject obj, object value)
        {
            obj.SetValue(ValidatorProperty, value);
        }

        /// <summary>
        /// Detaches itself first so each deferred subscription runs at most once, then reruns the
        /// update now that the element has loaded.
        /// </summary>
        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Loaded -= Element_Loaded;
            UpdateValidation(sender as DependencyObject, default);
        }

        /// <summary>
        /// Returns "TypeName.PropertyName" for the first listed binding that didn't end in a path
        /// error. For example, a binding to property Port on an object of type Foo gives
        /// "Foo.Port". The interpolated string is never null, so the first such binding always
        /// wins. Returns null for unmapped control types or when no binding qualifies.
        /// </summary>
        private static string GetPropertyName(FrameworkElement element)
        {
            foreach (var property in _propertiesMap.Get(element.GetType()) ?? new List<DependencyProperty>())
                if (element.GetBindingExpression(property) is var expression && expression != null
                        && expression.Status != System.Windows.Data.BindingStatus.PathError
                        && $"{expression.ResolvedSource?.GetType()?.Name?.Split(".")?.Last()}.{expression.ResolvedSourcePropertyName}" is var name)
                    return name;

            return default;
        }

        /// <summary>
        /// The event args are never read, which lets Element_Loaded call this with default.
        /// </summary>
        private static void UpdateValidation(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (GeValidator(d) is Dictionary<Tuple<string, SourceSettings>, ValidationResult> validator && element != null && element.IsLoaded)
            {
                var source = GeForSource(d) as SourceSettings;
                // An explicit Validate key takes precedence over the name derived from the
                // binding.
                var validate = GeValidate(d) ?? GetPropertyName(element);
                // Matches by suffix on the entry key's name, so a key "Port" matches both "Port"
                // and "Foo.Port". The key's settings must also equal ForSource under ==.
                if (!string.IsNullOrWhiteSpace(validate) && validator.Find(v => validate.EndsWith(v.Item1) && v.Item2 == source) is var validation && validation != null)
                {
                    SetState(d, validation.State);
                    SeErrorMessage(d, validation.ErrorMessage);
                    return;
                }
            }
            else if (element != null)
                element.Loaded += Element_Loaded;

            // Reached when nothing matches, no validator dictionary is set, or the element isn't
            // loaded yet. The control shows Unknown with no message until a later update finds a
            // result.
            SetState(d, EValidationState.Unknown);
            SeErrorMessage(d, default);
        }
    }
}
