using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class AllowExternalImagesControl
    {
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
              nameof(Message)
            , typeof(MelvimexIncomingMessageWrapper)
            , typeof(AllowExternalImagesControl)
            , new PropertyMetadata());

        public MelvimexIncomingMessageWrapper Message
        {
            get => (MelvimexIncomingMessageWrapper)GetValue(MessageProperty);
            
            set => SetValue(MessageProperty, value);
        }

        public AllowExternalImagesControl()
        {
            InitializeComponent();
        }

        // This mouse event implementation is necessary because the "Allow external images" UI is inside a context menu which triggers the window behind it before the user can click "Allow" 
        private void AllowExternalImages_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The body does nothing when Message, its Item or the Conversation is null.
            CallWrapper.WrapCall<Task>(async () =>
            {
                // Marking the event handled keeps the click from reaching the window behind the
                // menu.
                e.Handled = true;

                if (Message?.Item?.Conversation != null)
                {
                    await Message.Item.Conversation.UserAllowedExternalImagesAsync();
                }
            });
        }
    }
}
