/*
 * Picks between two data templates for a combo box: when the item's container has the ComboBox
 * itself as templated parent, as the presenter of the closed selection box does,
 * SelectedItemTemplate is used, and every other container, including a null or
 * non-FrameworkElement one, gets ItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTemplate { get; set; }

        public DataTemplate SelectedItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            bool parentIsComboBox = false;
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                DependencyObject parent = element.TemplatedParent;
                if (parent != null)
                {
                    if (parent is ComboBox)
                        parentIsComboBox = true;
                }
            }
            return parentIsComboBox ? SelectedItemTemplate : ItemTemplate;
        }
    }
}
