/*
 * Edits one recipient of a document. The bound RecipientViewModel supplies the data, and a shared
 * static list offers the Signer and Reviewer choices with localized labels. A change of the
 * selected type is reported upward through ListRecipientTypeChanged, carrying the type that was
 * replaced. SigningOrder wraps the model's integer order as text for a text box binding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Melvimex.Localization.Provider;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Presentation.Event;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Component
{
    /// <summary>
    /// Interaction logic for RecipientControl.xaml
    /// </summary>
    public partial class RecipientControl : ContainerAwareControl
    {
        public static readonly DependencyProperty RecipientProperty =
            DependencyProperty.Register(
                "Recipient",
                typeof(RecipientViewModel),
                typeof(RecipientControl),
                new PropertyMetadata(default(RecipientViewModel)));

        public static readonly DependencyProperty ReadModeProperty =
            DependencyProperty.Register(
                "ReadMode",
                typeof(bool),
                typeof(RecipientControl),
                new PropertyMetadata(false));

        public event EventHandler<RecipientAwareEventArgs> ListRecipientTypeChanged;

        public RecipientViewModel Recipient
        {
            get => (RecipientViewModel)GetValue(RecipientProperty);
            set => SetValue(RecipientProperty, value);
        }

        public bool ReadMode
        {
            get => (bool)GetValue(ReadModeProperty);
            set => SetValue(ReadModeProperty, value);
        }

        public RecipientControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so the labels are looked up once when the class is first used and every instance
        /// shares the same two option objects.
        /// </summary>
        public static List<RecipientTypeOption> RecipientTypeOptions { get; } = new List<RecipientTypeOption>
        {
            new RecipientTypeOption
            {
                Label = ResourceProvider.GetString("melvimexSign_SignerOptionLabel"),
                Type = RecipientType.Signer
            },
            new RecipientTypeOption
            {
                Label = ResourceProvider.GetString("melvimexSign_ReviewerOptionLabel"),
                Type = RecipientType.Reviewer
            }
        };

        private void OnRecipientTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raises the event only when an item was both added and removed, that is, when the
            // selection moved from one type to another; a first selection with nothing removed is
            // not reported. The event carries the removed, previous type.
            if (e.AddedItems?.Count > 0)
            {
                if (e.RemovedItems?.Count > 0)
                {
                    ListRecipientTypeChanged?.Invoke(this, new RecipientAwareEventArgs(Recipient, ((RecipientTypeOption)e.RemovedItems[0]).Type));
                }
            }
        }

        public string SigningOrder
        {
            get => Recipient.SigningOrder.ToString();
            set
            {
                // Text that does not parse as an int, such as "abc" or an empty box, leaves the
                // order unchanged; "3" sets it to 3.
                if (Int32.TryParse(value, out int signingOrder))
                    Recipient.SigningOrder = signingOrder;
            }
        }
    }
}
