/*
 * Chooses between two templates depending on where a ComboBox item appears: the closed selection
 * box or the drop-down list.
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
            var inSelectedTemplate = false;

            // The presenter for the selection box belongs to the ComboBox's own template, so its
            // TemplatedParent is the ComboBox; drop-down items are templated by a ComboBoxItem
            // instead.
            if (container is FrameworkElement frameworkElement &&
                frameworkElement.TemplatedParent is ComboBox)
            {
                inSelectedTemplate = true;
            }

            if (inSelectedTemplate)
            {
                return SelectedItemTemplate;
            }
            else
            {
                return ItemTemplate;
            }
        }
    }
}
