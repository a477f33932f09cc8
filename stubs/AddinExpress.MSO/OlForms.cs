// Stand-in for Add-in Express (AddinExpress.OL): Outlook panes, written from their callers. An ADXOlForm
// stays a System.Windows.Forms.Form, so panes show as plain windows. The host tells the forms manager
// which Outlook window opened, became active or closed (ShowForms, ActivateWindow, CloseWindow); the
// manager creates each item's form by FormClassName and raises the pane events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace AddinExpress.OL
{
	public enum ADXOlCachingStrategy { None, OncePerWindowId, OncePerSession }

	public enum ADXOlInspectorMode { Read, Write, Both }

	public enum ADXOlSplitterBehavior { Standard, None }

	public enum ADXRegionBorderStyle { ObpBorderSingle, ObpBorderNone }

	[Flags]
	public enum ADXOlInspectorItemTypes { olMail = 1, olPost = 2 }

	[Flags]
	public enum ADXOlExplorerItemTypes { olMail = 1, olPost = 2 }

	[Flags]
	public enum ADXOlInspectorAllowedDropRegions { ilTop3Section = 1, ilMiddle3Section = 2, ilBottom3Section = 4 }

	[Flags]
	public enum ADXOlExplorerAllowedDropRegions { erTop = 1, erBottom = 2 }

	[Flags]
	public enum ADXOlInspectorLayout { Unknown = 0, RightTop = 1, Bottom = 2, MiddleTop = 4, Middle7Section = 8 }

	public enum ADXOlExplorerLayout { Unknown, TopOfListView, BottomOfListView, BottomOfContent }

	public class ADXAfterFormHideEventArgs : EventArgs
	{
		public ADXAfterFormHideEventArgs(bool windowClosing) { WindowClosing = windowClosing; }
		public bool WindowClosing { get; }
	}

	public class ADXInspectorActivateEventArgs : EventArgs
	{
		public ADXInspectorActivateEventArgs(object inspector) { Inspector = inspector; }
		public object Inspector { get; }
	}

	public class ADXNewInspectorEventArgs : EventArgs
	{
		public ADXNewInspectorEventArgs(object inspector) { Inspector = inspector; }
		public object Inspector { get; }
	}

	public delegate void ADXAfterFormHideEventHandler(object sender, ADXAfterFormHideEventArgs e);
	public delegate void ADXAfterFormShowEventHandler();
	public delegate void ADXBeforeFormShowEventHandler();
	public delegate void ADXSelectionChangeEventHandler();
	public delegate void ADXInspectorActivateEventHandler(object sender, ADXInspectorActivateEventArgs e);
	public delegate void ADXNewInspectorEventHandler(object sender, ADXNewInspectorEventArgs e);

	/// <summary>A pane shown in an Outlook inspector or explorer window.</summary>
	public class ADXOlForm : Form
	{
		public object InspectorObj { get; internal set; }
		public object ExplorerObj { get; internal set; }
		public ADXAddinModule AddinModule { get; internal set; }
		public ADXOlFormsManager FormsManager { get; internal set; }
		public ADXOlFormsCollectionItem Item { get; internal set; }

		public event ADXAfterFormHideEventHandler ADXAfterFormHide;
		public event ADXAfterFormShowEventHandler ADXAfterFormShow;
		public event ADXBeforeFormShowEventHandler ADXBeforeFormShow;
		public event ADXSelectionChangeEventHandler ADXSelectionChange;
		public event ADXInspectorActivateEventHandler ADXInspectorActivate;
		public event ADXNewInspectorEventHandler ADXNewInspector;

		/// <summary>Gives the focus back to the host window's own pane.</summary>
		public void ActivateStandardPane()
		{
			// This stub only clears the form's active control. In Add-in Express, the call moves
			// the keyboard focus to the Outlook window's own pane.
			ActiveControl = null;
		}

		internal void RaiseBeforeFormShow() => ADXBeforeFormShow?.Invoke();
		internal void RaiseAfterFormShow() => ADXAfterFormShow?.Invoke();
		internal void RaiseAfterFormHide(bool closing) => ADXAfterFormHide?.Invoke(this, new ADXAfterFormHideEventArgs(closing));
		internal void RaiseSelectionChange() => ADXSelectionChange?.Invoke();
		internal void RaiseInspectorActivate(object inspector) => ADXInspectorActivate?.Invoke(this, new ADXInspectorActivateEventArgs(inspector));
		internal void RaiseNewInspector(object inspector) => ADXNewInspector?.Invoke(this, new ADXNewInspectorEventArgs(inspector));
	}

	public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem>
	{
		private readonly ADXOlFormsManager _owner;

		internal ADXOlFormsCollection(ADXOlFormsManager owner) { _owner = owner; }

		protected override void InsertItem(int index, ADXOlFormsCollectionItem item)
		{
			if (item == null || Contains(item))
			{
				return;
			}

			item.FormsManager = _owner;
			base.InsertItem(index, item);
		}
	}

	public class ADXOlFormsManager : Component
	{
		private object _currentWindow;

		public ADXOlFormsManager(IContainer container)
		{
			container?.Add(this);
			Items = new ADXOlFormsCollection(this);
		}

		public ADXOlFormsCollection Items { get; }
		public ADXAddinModule Module { get; private set; }

		/// <summary>The Outlook window the host made active last.</summary>
		public object CurrentWindow => _currentWindow;

		public void SetOwner(ADXAddinModule module) => Module = module;

		#region Host side

		/// <summary>An inspector (a read or a compose window) or an explorer opened: each item for that kind
		/// of window gets its form, which is told about the window, shown, and made current.</summary>
		public IReadOnlyList<ADXOlForm> ShowForms(object window, bool isInspector, bool composing = false)
		{
			_currentWindow = window;
			var mode = composing ? ADXOlInspectorMode.Write : ADXOlInspectorMode.Read;
			var shown = new List<ADXOlForm>();
			foreach (var item in Items.Where(i => i.IsForInspector == isInspector).ToList())
			{
				if (isInspector && item.InspectorMode != ADXOlInspectorMode.Both && item.InspectorMode != mode)
				{
					continue;
				}

				var form = item.GetOrCreateForm(window, isInspector);
				if (form == null)
				{
					continue;
				}

				if (isInspector)
				{
					form.RaiseNewInspector(window);
				}

				form.RaiseBeforeFormShow();
				form.Show();
				form.RaiseAfterFormShow();
				shown.Add(form);
			}

			return shown;
		}

		/// <summary>A window became active (inspector) or changed its selection (explorer).</summary>
		public void ActivateWindow(object window)
		{
			_currentWindow = window;
			foreach (var item in Items.ToList())
			{
				var form = item.FormFor(window);
				if (form == null)
				{
					continue;
				}

				if (item.IsForInspector)
				{
					form.RaiseInspectorActivate(window);
				}

				form.RaiseSelectionChange();
			}
		}

		/// <summary>A window closed: its forms are hidden (and dropped unless cached for the session).</summary>
		public void CloseWindow(object window)
		{
			foreach (var item in Items.ToList())
			{
				item.Close(window);
			}

			if (ReferenceEquals(_currentWindow, window))
			{
				_currentWindow = null;
			}
		}

		#endregion
	}

	public class ADXOlFormsCollectionItem : Component
	{
		private readonly Dictionary<object, ADXOlForm> _forms = new Dictionary<object, ADXOlForm>();
		private ADXOlForm _sessionForm;

		public ADXOlFormsCollectionItem(IContainer container)
		{
			container?.Add(this);
		}

		public ADXOlFormsManager FormsManager { get; internal set; }
		public string FormClassName { get; set; }
		public ADXOlCachingStrategy Cached { get; set; }
		public bool AlwaysShowHeader { get; set; }
		public bool IsHiddenStateAllowed { get; set; } = true;
		public bool IsMinimizedStateAllowed { get; set; } = true;
		public bool RestoreFromMinimizedState { get; set; }
		public ADXOlSplitterBehavior Splitter { get; set; }
		public ADXRegionBorderStyle RegionBorder { get; set; }
		public ADXOlInspectorItemTypes InspectorItemTypes { get; set; }
		public ADXOlInspectorLayout InspectorLayout { get; set; }
		public ADXOlInspectorMode InspectorMode { get; set; }
		public ADXOlInspectorAllowedDropRegions InspectorAllowedDropRegions { get; set; }
		public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
		public ADXOlExplorerLayout ExplorerLayout { get; set; }
		public ADXOlExplorerAllowedDropRegions ExplorerAllowedDropRegions { get; set; }

		internal bool IsForInspector => ExplorerItemTypes == 0;

		/// <summary>The form of this item in the current Outlook window, or null.</summary>
		public ADXOlForm GetCurrentForm()
		{
			var window = FormsManager?.CurrentWindow;
			return window == null ? null : FormFor(window);
		}

		internal ADXOlForm FormFor(object window)
		{
			if (Cached == ADXOlCachingStrategy.OncePerSession && _sessionForm != null && !_sessionForm.IsDisposed)
			{
				return ReferenceEquals(_sessionForm.InspectorObj ?? _sessionForm.ExplorerObj, window) ? _sessionForm : null;
			}

			return _forms.TryGetValue(window, out var form) && !form.IsDisposed ? form : null;
		}

		internal ADXOlForm GetOrCreateForm(object window, bool isInspector)
		{
			var form = Cached == ADXOlCachingStrategy.OncePerSession && _sessionForm != null && !_sessionForm.IsDisposed
				? _sessionForm
				: FormFor(window);
			if (form == null)
			{
				var type = FindFormType();
				if (type == null)
				{
					return null;
				}

				form = (ADXOlForm)Activator.CreateInstance(type);
				form.AddinModule = FormsManager?.Module;
				form.FormsManager = FormsManager;
				form.Item = this;
			}

			form.InspectorObj = isInspector ? window : null;
			form.ExplorerObj = isInspector ? null : window;
			if (Cached == ADXOlCachingStrategy.OncePerSession)
			{
				_sessionForm = form;
			}
			else
			{
				_forms[window] = form;
			}

			return form;
		}

		internal void Close(object window)
		{
			var form = FormFor(window);
			if (form == null)
			{
				return;
			}

			form.Hide();
			form.RaiseAfterFormHide(true);
			if (form != _sessionForm)
			{
				_forms.Remove(window);
				form.Dispose();
			}
		}

		private Type FindFormType()
		{
			if (string.IsNullOrEmpty(FormClassName))
			{
				return null;
			}

			var moduleAssembly = FormsManager?.Module?.GetType().Assembly;
			return moduleAssembly?.GetType(FormClassName)
				?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(FormClassName)).FirstOrDefault(t => t != null);
		}
	}
}
