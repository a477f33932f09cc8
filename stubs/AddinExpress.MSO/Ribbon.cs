// Stand-in for Add-in Express (AddinExpress.MSO): ribbon components, written from their callers.
// The controls keep their state in memory; ADXAddinModule.ClickRibbonControl raises a button's OnClick.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace AddinExpress.MSO
{
	/// <summary>The control passed to ribbon callbacks.</summary>
	public interface IRibbonControl
	{
		string Id { get; }
		string Tag { get; }
		object Context { get; }
	}

	public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

	[Flags]
	public enum ADXRibbons
	{
		msrNone = 0,
		msrOutlookMailRead = 1,
		msrOutlookMailCompose = 2,
		msrOutlookExplorer = 4,
	}

	public enum ADXRibbonXControlSize { RibbonControlSizeRegular, RibbonControlSizeLarge }

	public class ADXRibbonControlCollection : Collection<ADXRibbonCustomControl>
	{
	}

	public abstract class ADXRibbonCustomControl : Component, IRibbonControl
	{
		protected ADXRibbonCustomControl(IContainer container)
		{
			container?.Add(this);
		}

		public string Id { get; set; }
		public string Caption { get; set; }
		public string ScreenTip { get; set; }
		public string SuperTip { get; set; }
		public string Tag { get; set; }
		/// <summary>
		/// Visible and Enabled only hold values here. In Add-in Express a change to them is passed
		/// on to the Office ribbon.
		/// </summary>
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public ADXRibbons Ribbons { get; set; }
		public Color ImageTransparentColor { get; set; }

		/// <summary>The window the last click came from.</summary>
		public object Context { get; internal set; }

		internal virtual void RaiseClick(bool pressed)
		{
		}
	}

	public abstract class ADXRibbonContainerControl : ADXRibbonCustomControl
	{
		protected ADXRibbonContainerControl(IContainer container) : base(container)
		{
		}

		public ADXRibbonControlCollection Controls { get; } = new ADXRibbonControlCollection();
	}

	public class ADXRibbonTab : ADXRibbonContainerControl
	{
		public ADXRibbonTab(IContainer container) : base(container)
		{
		}
	}

	public class ADXRibbonGroup : ADXRibbonContainerControl
	{
		public ADXRibbonGroup(IContainer container) : base(container)
		{
		}
	}

	public class ADXRibbonMenu : ADXRibbonContainerControl
	{
		public ADXRibbonMenu(IContainer container) : base(container)
		{
		}

		public Image Glyph { get; set; }
		public ADXRibbonXControlSize Size { get; set; }
	}

	public class ADXRibbonButton : ADXRibbonCustomControl
	{
		public ADXRibbonButton(IContainer container) : base(container)
		{
		}

		public Image Glyph { get; set; }
		public ADXRibbonXControlSize Size { get; set; }
		public bool Pressed { get; set; }

		public event ADXRibbonOnAction_EventHandler OnClick;

		internal override void RaiseClick(bool pressed)
		{
			Pressed = pressed;
			OnClick?.Invoke(this, this, pressed);
		}
	}
}
