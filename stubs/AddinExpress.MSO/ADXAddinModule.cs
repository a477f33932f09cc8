// Stand-in for Add-in Express (AddinExpress.MSO): the add-in module base class, written from its callers.
// A host program creates the module with Create, then raises its lifecycle events, key presses, ribbon and
// command-bar clicks and keyboard shortcuts through the Raise*/Click*/Run* methods.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace AddinExpress.MSO
{
	public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
	public delegate void ADXKeyDown_EventHandler(object sender, ADXKeyDownEventArgs e);

	[Flags]
	public enum ADXOfficeHostApp { ohaExcel = 1, ohaWord = 2, ohaOutlook = 4, ohaPowerPoint = 8 }

	public enum ADXOfficeHostBitness { Bitness32, Bitness64 }

	public class ADXCancelEventArgs : EventArgs
	{
		public ADXCancelEventArgs(bool cancel = false) { Cancel = cancel; }
		public bool Cancel { get; set; }
	}

	public class ADXKeyDownEventArgs : EventArgs
	{
		public ADXKeyDownEventArgs(int virtualKey, bool ctrl, bool shift, bool alt)
		{
			VirtualKey = virtualKey;
			Ctrl = ctrl;
			Shift = shift;
			Alt = alt;
		}

		public int VirtualKey { get; }
		public bool Ctrl { get; }
		public bool Shift { get; }
		public bool Alt { get; }
		public bool Handled { get; set; }
	}

	public class ADXAddinModule : Component
	{
		private static ADXAddinModule _current;

		public ADXAddinModule()
		{
			_current = this;
		}

		/// <summary>The module the host created last.</summary>
		public static ADXAddinModule CurrentInstance => _current;

		public object HostApplication { get; private set; }
		public string HostName { get; private set; } = string.Empty;
		public string HostVersion { get; private set; } = string.Empty;
		public ADXOfficeHostBitness HostBitness { get; private set; } = Environment.Is64BitProcess ? ADXOfficeHostBitness.Bitness64 : ADXOfficeHostBitness.Bitness32;
		public string AddinName { get; set; }
		public bool HandleShortcuts { get; set; }
		public ADXOfficeHostApp SupportedApps { get; set; }

		public event ADXEvents_EventHandler AddinInitialize;
		public event ADXEvents_EventHandler AddinStartupComplete;
		public event ADXEvents_EventHandler AddinBeginShutdown;
		public event ADXEvents_EventHandler AddinFinalize;
		public event ADXKeyDown_EventHandler OnKeyDown;

		public virtual IContainer GetContainer() => null;

		/// <summary>COM registration: nothing to write outside Windows, the host creates the module itself.</summary>
		public static void ADXRegister(Type t) { }

		public static void ADXUnregister(Type t) { }

		public virtual void UninstallControls() { }

		#region Updates of a network-deployed MSI

		/// <summary>The network folder the add-in's MSI package was installed from; null when it was not
		/// network-deployed (set by the host).</summary>
		public string MSINetworkLocation { get; set; }

		/// <summary>The package LaunchMSIUpdates was last asked to install.</summary>
		public string LaunchedMSIUpdate { get; private set; }

		public bool IsMSINetworkDeployed() => !string.IsNullOrEmpty(MSINetworkLocation);

		public bool IsMSIUpdatable() => IsMSINetworkDeployed() && Directory.Exists(MSINetworkLocation);

		/// <summary>The path of an MSI package in the network location newer than the installed add-in,
		/// or an empty string when there is none.</summary>
		public string CheckForMSIUpdates()
		{
			var installed = File.GetLastWriteTimeUtc(GetType().Assembly.Location);
			var newest = new DirectoryInfo(MSINetworkLocation).GetFiles("*.msi")
				.Where(f => f.LastWriteTimeUtc > installed)
				.OrderByDescending(f => f.LastWriteTimeUtc)
				.FirstOrDefault();
			return newest?.FullName ?? string.Empty;
		}

		/// <summary>Hands the package to the host to install after Outlook closes.</summary>
		public void LaunchMSIUpdates(string appPath)
		{
			LaunchedMSIUpdate = appPath;
		}

		#endregion

		/// <summary>Components of the module's container, of the given type.</summary>
		public IEnumerable<T> GetComponents<T>() where T : class
		{
			var container = GetContainer();
			return container == null ? Enumerable.Empty<T>() : container.Components.OfType<T>().ToList();
		}

		#region Host side

		/// <summary>Creates the module as the loader does: constructor, then the host fields, then AddinInitialize.</summary>
		public static ADXAddinModule Create(Type moduleType, object hostApplication, string hostName, string hostVersion)
		{
			var module = (ADXAddinModule)Activator.CreateInstance(moduleType);
			module.Connect(hostApplication, hostName, hostVersion);
			return module;
		}

		public void Connect(object hostApplication, string hostName, string hostVersion)
		{
			_current = this;
			HostApplication = hostApplication;
			HostName = hostName ?? string.Empty;
			HostVersion = hostVersion ?? string.Empty;
			AddinInitialize?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseStartupComplete() => AddinStartupComplete?.Invoke(this, EventArgs.Empty);

		public void RaiseBeginShutdown() => AddinBeginShutdown?.Invoke(this, EventArgs.Empty);

		/// <summary>Raises AddinFinalize and lets go of the host application.</summary>
		public void RaiseFinalize()
		{
			AddinFinalize?.Invoke(this, EventArgs.Empty);
			HostApplication = null;
			if (_current == this)
			{
				_current = null;
			}
		}

		/// <summary>A key press in the host. OnKeyDown is raised when HandleShortcuts is on; a shortcut
		/// component whose text matches runs its Action. Returns true when the press was handled.</summary>
		public bool RaiseKeyDown(int virtualKey, bool ctrl, bool shift, bool alt)
		{
			if (!HandleShortcuts)
			{
				return false;
			}

			var args = new ADXKeyDownEventArgs(virtualKey, ctrl, shift, alt);
			OnKeyDown?.Invoke(this, args);

			foreach (var shortcut in GetComponents<ADXKeyboardShortcut>())
			{
				if (shortcut.Matches(virtualKey, ctrl, shift, alt))
				{
					shortcut.RaiseAction();
					args.Handled = true;
				}
			}

			return args.Handled;
		}

		/// <summary>Clicks the ribbon control with this Id in the given window. Returns false when no such
		/// control shows: it, or a tab, group or menu holding it, is hidden or disabled.</summary>
		public bool ClickRibbonControl(string id, bool pressed = false, object context = null)
		{
			var controls = GetComponents<ADXRibbonCustomControl>().ToList();
			var control = controls.FirstOrDefault(c => c.Id == id);
			if (control == null || !IsShown(control, controls))
			{
				return false;
			}

			control.Context = context;
			control.RaiseClick(pressed);
			return true;
		}

		private static bool IsShown(ADXRibbonCustomControl control, List<ADXRibbonCustomControl> controls)
		{
			if (!control.Enabled || !control.Visible)
			{
				return false;
			}

			var holder = controls.OfType<ADXRibbonContainerControl>().FirstOrDefault(c => c.Controls.Contains(control));
			return holder == null || IsShown(holder, controls);
		}

		/// <summary>Clicks the command-bar button with this caption or control tag.</summary>
		public bool ClickCommandBarButton(string captionOrTag)
		{
			var button = GetComponents<ADXCommandBarButton>().FirstOrDefault(b => b.Caption == captionOrTag || b.ControlTag == captionOrTag);
			if (button == null || !button.Enabled || !button.Visible)
			{
				return false;
			}

			button.RaiseClick();
			return true;
		}

		#endregion
	}
}
