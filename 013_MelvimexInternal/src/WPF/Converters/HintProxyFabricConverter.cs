/*
 * Hands the bound value, cast to Control or null if it is not one, to HintProxyFabric.Get and
 * returns the resulting hint proxy. One lazily created Instance can be shared from markup, and
 * ConvertBack returns Binding.DoNothing, so nothing is written back.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using MaterialDesignThemes.Wpf;

namespace Melvimex.Internal.WPF.Converters
{
    public class HintProxyFabricConverter : IValueConverter
    {
        private static readonly Lazy<HintProxyFabricConverter> _instance = new Lazy<HintProxyFabricConverter>();

        public static HintProxyFabricConverter Instance => _instance.Value;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HintProxyFabric.Get(value as Control);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
