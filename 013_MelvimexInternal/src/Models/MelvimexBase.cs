/*
 * Gives every model object a shared base: it pulls its services from MelvimexCore at construction,
 * tracks the objects that own it, and raises PropertyChanged notifications. OnPropertyChanged is
 * the single exit point for change events, filtered by the StopPropertyUpdates flag and by the
 * closed state. The flag is normally toggled through StopPropertyUpdating. Subscribers can attach
 * strongly through PropertyChanged, or weakly through PropertyChangedWeak, which goes through the
 * nested WPF WeakEventManager so listeners can be collected while the model lives on. Ownership
 * links feed IsIndirectActive, which walks up through the owners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Internal.Utils;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Internal.Models
{
	/// <summary>
	///     <see cref="MelvimexBase" /> is the base of all objects in the Melvimex universe.
	/// </summary>
	public class MelvimexBase : IMelvimexBase
    {
		/// <summary>
		/// Owners of this object; being a set, adding the same owner twice is a no-op, and AddOwner
		/// then returns false.
		/// </summary>
		private readonly HashSet<IMelvimexBase> _ownedBy = new();
		protected readonly IRetryManager _retryManager;
		protected readonly IActiveObject _melvimexActiveObject;
		protected readonly IApiClientFactory _melvimexApiClientFactory;
		protected readonly ILogger _melvimexLogReporter;
		protected readonly MelvimexMain _melvimexMain;
		protected readonly IPluginCaller _melvimexPluginCaller;
		protected readonly IAccountModeResolver _accountModeResolver;
		protected readonly ITaskScheduler _melvimexTaskScheduler;
		protected readonly IUIController _melvimexUIController;
		/// <summary>
		/// Volatile because Close and ReOpen may run on a different thread from the one that raises
		/// events.
		/// </summary>
		private volatile bool _closed;

		public bool StopPropertyUpdates { get; set; }

		public MelvimexBase()
		{
			// Every service is looked up from MelvimexCore at construction, so the container must
			// be set up before any model is created.
			_melvimexMain = MelvimexCore.Get<MelvimexMain>();
			_melvimexApiClientFactory = MelvimexCore.Get<IApiClientFactory>();
			_melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();
			_melvimexUIController = MelvimexCore.Get<IUIController>();
			_melvimexLogReporter = MelvimexCore.Get<ILogger>();
			_melvimexActiveObject = MelvimexCore.Get<IActiveObject>();
			_melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();
			_accountModeResolver = MelvimexCore.Get<IAccountModeResolver>();
			_retryManager = MelvimexCore.Get<IRetryManager>();
			PropertyChangedWeak = new WeakEventHandler<PropertyChangedEventArgs>(this);
		}

		public WeakEventHandler<PropertyChangedEventArgs> PropertyChangedWeak { get; set; }

		public event EventHandler<PropertyChangedEventArgs> PropertyChanged;

		/// <summary>
		/// Explicit interface implementation, so weak subscriptions are only reachable through the
		/// IWeakEventHandlerSource view, for example via PropertyChangedWeak.
		/// </summary>
		void IWeakEventHandlerSource<PropertyChangedEventArgs>.AddHandler(EventHandler<PropertyChangedEventArgs> handler)
		{
			PropertyChangedWeakEventManager.AddHandler(this, handler);
		}

		public bool AddOwner(IMelvimexBase owner)
		{
			return _ownedBy.Add(owner);
		}

		public virtual async Task Close()
		{
			// The flag is set before the notification, so PropertyChanged subscribers no longer
			// receive events from here on, while OnPropertyChangedHook still receives this one.
			_closed = true;
			OnPropertyChanged(EPropertyChanged.Closed);
			await Task.FromResult(0);
		}

		/// <summary>
		///     Object is active on its own merit of when one of its owner/s is active.
		/// </summary>
		public virtual bool IsIndirectActive()
		{
			// Recurses through each owner's own IsIndirectActive, so activity propagates up the
			// whole owner chain; even then the result is true only while the application itself is
			// activated.
			if (_melvimexActiveObject.IsActive(this) || _ownedBy.Any(o => o.IsIndirectActive()))
			{
				return GeneralUtils.ApplicationIsActivated();
			}

			return false;
		}

		public bool IsOwned(IMelvimexBase owner)
		{
			return _ownedBy.Contains(owner);
		}

		void IWeakEventHandlerSource<PropertyChangedEventArgs>.RemoveHandler(
											EventHandler<PropertyChangedEventArgs> handler)
		{
			PropertyChangedWeakEventManager.RemoveHandler(this, handler);
		}

		public bool RemoveOwner(IMelvimexBase owner)
		{
			return _ownedBy.Remove(owner);
		}

		/// <summary>
		///     NOTE: Could in rare situations cause previous state events to get triggered again. Use with caution.
		/// </summary>
		public virtual void ReOpen()
		{
			// Only clears the flag; any owners and handlers that are still attached start
			// receiving events again.
			_closed = false;
		}

		/// <summary>
		/// Returns a scope that restores the previous flag value, not false, on dispose. When
		/// scopes are nested, the inner dispose restores true and only the outer dispose restores
		/// false.
		/// </summary>
		public DisposableAction<bool> StopPropertyUpdating()
		{
			// Save old state and Stop
			bool oldState = StopPropertyUpdates;
			StopPropertyUpdates = true;

			// Revert to previous state on dispose
			return new DisposableAction<bool>(oldState, b => StopPropertyUpdates = b);
		}

		/// <summary>
		///     DO NOT USE! Only PUBLIC for legacy reasons.
		/// </summary>
		[Obsolete("DO NOT USE! Only PUBLIC for legacy reasons.")]
		public void OnPropertyChanged(EPropertyChanged propertyName, object propertyData = null,
											PropertyChangedEventArgs subProperty = null)
		{
			// While updates are stopped, an event passes only if its own property, or its
			// sub-property, is in _doNotSkipUpdate. For example, a Closed event with no
			// sub-property is dropped, but one carrying a SendProgress sub-property is raised.
			if (StopPropertyUpdates && !_doNotSkipUpdate.Contains(propertyName))
			{
				if (subProperty == null || !_doNotSkipUpdate.Contains(subProperty.ChangedProperty))
					return;
			}

			// The delegate is copied to a local so that a concurrent unsubscribe cannot null it
			// between the check and the invocation.
			var handler = PropertyChanged;
			var eventArgs = new PropertyChangedEventArgs(propertyName, propertyData, subProperty);
			if (handler != null && !_closed)
			{
				handler(this, eventArgs);
			}

			// The hook runs even when there are no subscribers or the object is closed; it is
			// skipped only by the StopPropertyUpdates filter above.
			OnPropertyChangedHook(eventArgs);
		}

		protected virtual void OnPropertyChangedHook(PropertyChangedEventArgs eventArgs)
		{ }

		protected void Relay_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Re-raises a child object's event as this object's own, keeping the property, data
			// and sub-property, so it passes through the same filters.
			OnPropertyChanged(e.ChangedProperty, e.ChangedData, e.ChangedSubProperty);
		}

		protected void RunAndForget(Action work)
		{
			_melvimexTaskScheduler.RunAndForget(work);
		}

		protected void RunAndForget(Func<Task> work)
		{
			_melvimexTaskScheduler.RunAndForget(work);
		}

		/// <summary>
		/// Properties that reporting progress depends on, which keep flowing even inside a
		/// StopPropertyUpdating scope.
		/// </summary>
		private static readonly HashSet<EPropertyChanged> _doNotSkipUpdate = new HashSet<EPropertyChanged>
		{
			EPropertyChanged.SendProgress,
			EPropertyChanged.SendStatus,
			EPropertyChanged.IsSending
		};

		/// <summary>
		///     Specialized Weak Event Manager for PropertyChanged.
		///     Supports Weak Binding in WPF Property Bindings.
		/// </summary>
		private class PropertyChangedWeakEventManager : WeakEventManager
		{
			// Keep a single instance in the application
			private static PropertyChangedWeakEventManager CurrentManager
			{
				get
				{
					var managerType = typeof(PropertyChangedWeakEventManager);
					// WeakEventManager keeps registered managers by type; the first access
					// registers a new one and later accesses reuse it.
					var manager = (PropertyChangedWeakEventManager)GetCurrentManager(managerType);
					if (manager == null)
					{
						manager = new PropertyChangedWeakEventManager();
						SetCurrentManager(managerType, manager);
					}

					return manager;
				}
			}

			// Disable accidental initialization, only use Currentmanager
			private PropertyChangedWeakEventManager()
			{ }

			public static void AddHandler(IMelvimexBase source, EventHandler<PropertyChangedEventArgs> handler)
			{
				if (source == null) throw new ArgumentNullException(nameof(source));
				if (handler == null) throw new ArgumentNullException(nameof(handler));

				// WeakEventManager calls StartListening when a source gets its first weak
				// listener.
				CurrentManager.ProtectedAddHandler(source, handler);
			}

			public static void RemoveHandler(IMelvimexBase source, EventHandler<PropertyChangedEventArgs> handler)
			{
				if (source == null) throw new ArgumentNullException(nameof(source));
				if (handler == null) throw new ArgumentNullException(nameof(handler));

				CurrentManager.ProtectedRemoveHandler(source, handler);
			}

			protected override ListenerList NewListenerList()
			{
				return new ListenerList<PropertyChangedEventArgs>();
			}

			/// <summary>
			/// Here the manager subscribes strongly to the source, and DeliverEvent forwards each
			/// event to the weakly held listeners.
			/// </summary>
			protected override void StartListening(object source)
			{
				var typedsource = (IMelvimexBase)source;
				typedsource.PropertyChanged += OnPropertyChanged;
			}

			protected override void StopListening(object source)
			{
				var typedsource = (IMelvimexBase)source;
				typedsource.PropertyChanged -= OnPropertyChanged;
			}

			private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				DeliverEvent(sender, e);
			}
		}
	}
}
