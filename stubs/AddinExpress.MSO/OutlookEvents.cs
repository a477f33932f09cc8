// Stand-in for Add-in Express (AddinExpress.MSO): Outlook application and item event classes, written from
// their callers. Outlook objects are plain objects here. The host raises application events through the
// Raise* methods of ADXOutlookAppEvents, and item events by calling the Process* methods of the event
// classes connected to an item (ADXAddinModule.ItemEventClasses).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AddinExpress.MSO
{
	public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);
	public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
	public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
	public delegate void ADXOlNewMailEx_EventHandler(object sender, string entryIDCollection);
	public delegate void ADXOlExplorerInlineResponse_EventHandler(object sender, object itemObject);

	public class ADXOlItemSendEventArgs : ADXCancelEventArgs
	{
		public ADXOlItemSendEventArgs(object item)
		{
			Item = item;
		}

		/// <summary>The Outlook item being sent.</summary>
		public object Item { get; }
	}

	public class ADXOutlookAppEvents : Component
	{
		public ADXOutlookAppEvents(IContainer container)
		{
			container?.Add(this);
		}

		public HandledOutlookEvents HandleEvents { get; set; } = new HandledOutlookEvents(true, true);

		public event ADXOlItemSend_EventHandler ItemSend;
		public event EventHandler Quit;
		public event ADXOlInspector_EventHandler NewInspector;
		public event ADXOlInspector_EventHandler InspectorActivate;
		public event ADXOlInspector_EventHandler InspectorDeactivate;
		public event ADXOlInspector_EventHandler InspectorClose;
		public event ADXOlExplorer_EventHandler ExplorerActivate;
		public event ADXOlExplorer_EventHandler ExplorerClose;
		public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
		public event ADXOlNewMailEx_EventHandler NewMailEx;
		public event ADXOlExplorerInlineResponse_EventHandler ExplorerInlineResponse;

		/// <summary>Which groups of Outlook events are passed on.</summary>
		public class HandledOutlookEvents
		{
			public HandledOutlookEvents(bool inspectorEvents, bool explorerEvents)
			{
				InspectorEvents = inspectorEvents;
				ExplorerEvents = explorerEvents;
			}

			public bool InspectorEvents { get; set; }
			public bool ExplorerEvents { get; set; }
		}

		#region Host side

		/// <summary>Returns true when a handler cancelled the send.</summary>
		public bool RaiseItemSend(object item)
		{
			var args = new ADXOlItemSendEventArgs(item);
			ItemSend?.Invoke(this, args);
			return args.Cancel;
		}

		public void RaiseQuit() => Quit?.Invoke(this, EventArgs.Empty);

		public void RaiseNewMailEx(string entryIDCollection) => NewMailEx?.Invoke(this, entryIDCollection);

		public void RaiseExplorerInlineResponse(object item) => ExplorerInlineResponse?.Invoke(this, item);

		public void RaiseNewInspector(object inspector, string folderName) => RaiseInspector(NewInspector, inspector, folderName);

		public void RaiseInspectorActivate(object inspector, string folderName) => RaiseInspector(InspectorActivate, inspector, folderName);

		public void RaiseInspectorDeactivate(object inspector, string folderName) => RaiseInspector(InspectorDeactivate, inspector, folderName);

		public void RaiseInspectorClose(object inspector, string folderName) => RaiseInspector(InspectorClose, inspector, folderName);

		public void RaiseExplorerActivate(object explorer) => RaiseExplorer(ExplorerActivate, explorer);

		public void RaiseExplorerClose(object explorer) => RaiseExplorer(ExplorerClose, explorer);

		public void RaiseExplorerSelectionChange(object explorer) => RaiseExplorer(ExplorerSelectionChange, explorer);

		private void RaiseInspector(ADXOlInspector_EventHandler handler, object inspector, string folderName)
		{
			if (HandleEvents?.InspectorEvents != false)
			{
				handler?.Invoke(this, inspector, folderName);
			}
		}

		private void RaiseExplorer(ADXOlExplorer_EventHandler handler, object explorer)
		{
			if (HandleEvents?.ExplorerEvents != false)
			{
				handler?.Invoke(this, explorer);
			}
		}

		#endregion
	}

	/// <summary>Base of a class that receives the events of one Outlook item at a time.</summary>
	public abstract class ADXOutlookItemEvents
	{
		private static readonly List<WeakReference<ADXOutlookItemEvents>> _all = new List<WeakReference<ADXOutlookItemEvents>>();

		protected ADXOutlookItemEvents(ADXAddinModule module)
		{
			Module = module;
			lock (_all)
			{
				_all.Add(new WeakReference<ADXOutlookItemEvents>(this));
			}
		}

		public ADXAddinModule Module { get; }

		/// <summary>The connected item, or null.</summary>
		public object ItemObj { get; private set; }

		/// <summary>The live event classes connected to this item (host side).</summary>
		public static IReadOnlyList<ADXOutlookItemEvents> ConnectedTo(object item)
		{
			lock (_all)
			{
				_all.RemoveAll(w => !w.TryGetTarget(out _));
				return _all.Select(w => w.TryGetTarget(out var e) ? e : null)
					.Where(e => e != null && item != null && ReferenceEquals(e.ItemObj, item))
					.ToList();
			}
		}

		/// <summary>Connects to an item; a null item gives false and leaves no connection.</summary>
		public virtual bool ConnectTo(object olItem, bool eventClassReleasesComObject)
		{
			// The eventClassReleasesComObject flag is ignored in this stub and no COM event sink
			// is attached: the item is only remembered, so that ConnectedTo can find this
			// instance. In Add-in Express, the flag decides whether the event class releases the
			// item's COM object when it disconnects.
			if (ItemObj != null)
			{
				RemoveConnection();
			}

			ItemObj = olItem;
			return olItem != null;
		}

		public virtual void RemoveConnection()
		{
			// The reference is only dropped here, and nothing is released, whatever flag ConnectTo
			// was given. In Add-in Express, the event sink is detached, and the item's COM object
			// is released if ConnectTo was asked to do so.
			ItemObj = null;
		}

		public abstract void ProcessAttachmentAdd(object attachment);
		public abstract void ProcessAttachmentRead(object attachment);
		public abstract void ProcessAttachmentRemove(object attachment);
		public abstract void ProcessBeforeAttachmentAdd(object attachment, ADXCancelEventArgs e);
		public abstract void ProcessBeforeAttachmentPreview(object attachment, ADXCancelEventArgs e);
		public abstract void ProcessBeforeAttachmentRead(object attachment, ADXCancelEventArgs e);
		public abstract void ProcessBeforeAttachmentSave(object attachment, ADXCancelEventArgs e);
		public abstract void ProcessBeforeAttachmentWriteToTempFile(object attachment, ADXCancelEventArgs e);
		public abstract void ProcessBeforeAutoSave(ADXCancelEventArgs e);
		public abstract void ProcessBeforeCheckNames(ADXCancelEventArgs e);
		public abstract void ProcessBeforeDelete(object item, ADXCancelEventArgs e);
		public abstract void ProcessClose(ADXCancelEventArgs e);
		public abstract void ProcessCustomAction(object action, object response, ADXCancelEventArgs e);
		public abstract void ProcessCustomPropertyChange(string name);
		public abstract void ProcessForward(object forward, ADXCancelEventArgs e);
		public abstract void ProcessOpen(ADXCancelEventArgs e);
		public abstract void ProcessPropertyChange(string name);
		public abstract void ProcessRead();
		public abstract void ProcessReply(object response, ADXCancelEventArgs e);
		public abstract void ProcessReplyAll(object response, ADXCancelEventArgs e);
		public abstract void ProcessSend(ADXCancelEventArgs e);
		public abstract void ProcessUnload();
		public abstract void ProcessWrite(ADXCancelEventArgs e);
	}
}
