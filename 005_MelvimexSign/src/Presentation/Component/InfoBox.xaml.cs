/*
 * A user control whose only added state is a bindable Text dependency property, null by default.
 */
using System.Windows;
using System.Windows.Controls;
namespace Melvimex.Sign.Presentation.Component
{
    public partial class InfoBox : UserControl
    {
        public static readonly DependencyProperty TextProperty =      DependencyProperty.Register("Text", typeof (string), typeof (InfoBox), new PropertyMetadata(default(string)));
        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public InfoBox()
        {
            this.InitializeComponent();
        }
    }
}
