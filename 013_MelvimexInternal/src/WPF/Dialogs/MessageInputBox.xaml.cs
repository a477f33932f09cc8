/*
 * Shows a message with an icon, an editable text value and a row of caller-supplied button labels.
 * It reports the index of the clicked button, read from that button's Tag. SelectedButton starts
 * at the cancel index, and ButtonClicked tells a button close apart from any other close.
 * InputResult gives the edited text through the Input wrapper.
 */
using Melvimex.Common;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Dialogs
{
	/// <summary>
	/// Interaction logic for MessageInputBox.xaml
	/// </summary>
	public partial class MessageInputBox: MelvimexWindowBase {
		private readonly EMessageBoxIcon _bigIcon;
		private readonly int _cancelButton;
		private readonly int _defaultButton;
		private readonly NotifyWrapper<string> _input;
		private readonly string _message;

		private readonly ObservableCollection<string> _buttons = new ObservableCollection<string>();

		private bool _buttonClicked;

		public EMessageBoxIcon BigIcon {
			get { return _bigIcon; }
		}

		public bool ButtonClicked {
			get { return _buttonClicked; }
		}

		public ObservableCollection<string> Buttons {
			get { return _buttons; }
		}

		public int CancelButton {
			get { return _cancelButton; }
		}

		public int DefaultButton {
			get { return _defaultButton; }
		}

		public NotifyWrapper<string> Input {
			get { return _input; }
		}

		public string InputResult {
			get { return _input.Value; }
		}

		public string Message {
			get { return _message; }
		}

		/// <summary>
		/// Index of the button clicked, default value is CancelButton's index.
		/// </summary>
		public int SelectedButton { get; private set; }

		public MessageInputBox( string title, string message, string input,
						   EMessageBoxIcon icon = EMessageBoxIcon.Information,
						   IEnumerable<string> buttons = null,
						   int defaultButton = 0, int cancelButton = 1 )
			: base( true ) {
			try {
				_bigIcon = icon;
				_message = message;
				_defaultButton = defaultButton;
				_cancelButton = cancelButton;
				// Stays at the cancel index unless a button click overwrites it, so closing the
				// window any other way reports cancel.
				SelectedButton = cancelButton;
				// A null buttons argument leaves the list empty.
				buttons?.Map( _buttons.Add );
				Title = title;
				_input = new NotifyWrapper<string>( input, Dispatcher );
				InitializeComponent();
				InitBase();
			} catch( Exception e ) {
				// Construction errors are logged, and the window is still returned.
				MelvimexCore.Get<Common.Interfaces.ILogger>().LogException( e );
			}
		}

		private void Button_Click( object sender, RoutedEventArgs e ) {
			// Any other sender closes the window without changing SelectedButton or ButtonClicked.
			if( sender is Button btn ) {
				_buttonClicked = true;
				// Tag must hold a boxed int index, or this cast throws InvalidCastException.
				SelectedButton = (int)btn.Tag;
			}

			Close();
		}
	}
}
