// Stand-in for Add-in Express (AddinExpress.MSO): command-bar and keyboard-shortcut components, written
// from their callers. ADXAddinModule.ClickCommandBarButton and RaiseKeyDown drive them.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
	public delegate void ADXClick_EventHandler(object sender);
	public delegate void ADXAction_EventHandler(object sender);

	public class ADXCommandBarControlCollection : Collection<ADXCommandBarControl>
	{
	}

	/// <summary>
	/// These properties only hold values here and nothing reaches an Office command bar. In Add-in
	/// Express, setting Caption, Visible or Enabled changes the live control.
	/// </summary>
	public abstract class ADXCommandBarControl : Component
	{
		protected ADXCommandBarControl(IContainer container)
		{
			container?.Add(this);
		}

		public string Caption { get; set; }
		public string ControlTag { get; set; }
		public bool Temporary { get; set; }
		public int UpdateCounter { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
	}

	public class ADXCommandBarButton : ADXCommandBarControl
	{
		public ADXCommandBarButton(IContainer container) : base(container)
		{
		}

		public Color ImageTransparentColor { get; set; }

		/// <summary>Index of the button's image in the module's image list; -1 for none.</summary>
		public int Image { get; set; } = -1;

		public event ADXClick_EventHandler Click;

		internal void RaiseClick() => Click?.Invoke(this);
	}

	public class ADXCommandBarPopup : ADXCommandBarControl
	{
		public ADXCommandBarPopup(IContainer container) : base(container)
		{
		}

		public ADXCommandBarControlCollection Controls { get; } = new ADXCommandBarControlCollection();
	}

	/// <summary>Outlook's explorer main menu.</summary>
	public class ADXOlExplorerMainMenu : Component
	{
		public ADXOlExplorerMainMenu(IContainer container)
		{
			container?.Add(this);
		}

		public string CommandBarName { get; set; }
		public string CommandBarTag { get; set; }
		public bool Temporary { get; set; }
		public int UpdateCounter { get; set; }
		public bool UseForRibbon { get; set; }
		public ADXCommandBarControlCollection Controls { get; } = new ADXCommandBarControlCollection();
	}

	public class ADXKeyboardShortcut : Component
	{
		public ADXKeyboardShortcut(IContainer container)
		{
			container?.Add(this);
		}

		/// <summary>Such as "CTRL+SHIFT+B".</summary>
		public string ShortcutText { get; set; }
		public ADXOfficeHostApp SupportedApps { get; set; }
		public bool Enabled { get; set; } = true;

		public event ADXAction_EventHandler Action;

		internal void RaiseAction() => Action?.Invoke(this);

		internal bool Matches(int virtualKey, bool ctrl, bool shift, bool alt)
		{
			if (!Enabled || string.IsNullOrWhiteSpace(ShortcutText))
			{
				return false;
			}

			var parts = ShortcutText.Split('+').Select(p => p.Trim().ToUpperInvariant()).ToList();
			var keyName = parts.LastOrDefault();
			if (parts.Contains("CTRL") != ctrl || parts.Contains("SHIFT") != shift || parts.Contains("ALT") != alt)
			{
				return false;
			}

			return Enum.TryParse(keyName, true, out Keys key) && (int)key == virtualKey;
		}
	}
}
