/*
 * Passes Visibility.Hidden to the base EqualToVisibilityConverter constructor and adds nothing
 * else.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Converters
{
    public class EqualToVisibilityConverterHidden : EqualToVisibilityConverter
    {
        public EqualToVisibilityConverterHidden()
            : base(Visibility.Hidden)
        {
        }
    }
}
