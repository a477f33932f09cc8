/*
 * Code-behind for a control that handles a left-button click by asking the bound message's
 * conversation to allow external images. The click work runs as an async lambda passed to
 * CallWrapper.WrapCall, and nothing is requested unless the message, its item and its conversation
 * are all present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls
{
  public partial class AllowExternalImagesControl : UserControl
  {
    public static readonly DependencyProperty MessageProperty
    = DependencyProperty.Register(nameof(Message), typeof(MelvimexIncomingMessageWrapper), typeof(AllowExternalImagesControl), new PropertyMetadata());
    /// <summary>
    /// CLR wrapper over MessageProperty; the click handler reads it to reach the conversation.
    /// </summary>
    public MelvimexIncomingMessageWrapper Message
    {
      get => (MelvimexIncomingMessageWrapper)GetValue(MessageProperty);
      set => SetValue(MessageProperty, value);
    }

    public AllowExternalImagesControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The event is marked handled inside the wrapped lambda, and a null anywhere along
    /// Message.Item.Conversation turns the click into a no-op.
    /// </summary>
    private void AllowExternalImages_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      CallWrapper.WrapCall(async () =>
      {
        e.Handled = true;
        if (Message?.Item?.Conversation != null)
        {
          await Message.Item.Conversation.UserAllowedExternalImagesAsync();
        }
      });
    }
  }
}
