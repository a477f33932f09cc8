// Stand-in for WPF's WindowsBase under Mono: the weak event manager (working), and empty shells of the other types
// the add-in and the WPF stand-ins name, so that their classes load; their members don't run here.
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
	/// <summary>
	/// Delivers a source's event to handlers it holds weakly, so that a listener isn't kept alive by the source.
	/// One manager of each type per thread; a subclass starts listening to a source when its first handler is added.
	/// </summary>
	public abstract class WeakEventManager : DispatcherObject
	{
		[ThreadStatic]
		private static Dictionary<Type, WeakEventManager> _managers;

		private readonly List<KeyValuePair<WeakReference, ListenerList>> _sources = new List<KeyValuePair<WeakReference, ListenerList>>();

		protected WeakEventManager()
		{
		}

		protected static WeakEventManager GetCurrentManager(Type managerType)
		{
			return _managers != null && _managers.TryGetValue(managerType, out var manager) ? manager : null;
		}

		protected static void SetCurrentManager(Type managerType, WeakEventManager manager)
		{
			(_managers ??= new Dictionary<Type, WeakEventManager>())[managerType] = manager;
		}

		protected abstract void StartListening(object source);

		protected abstract void StopListening(object source);

		protected virtual ListenerList NewListenerList() => new ListenerList();

		protected void ProtectedAddHandler(object source, Delegate handler)
		{
			var list = Find(source);
			if (list == null)
			{
				list = NewListenerList();
				_sources.Add(new KeyValuePair<WeakReference, ListenerList>(new WeakReference(source), list));
				StartListening(source);
			}

			list.AddHandler(handler);
		}

		protected void ProtectedRemoveHandler(object source, Delegate handler)
		{
			var list = Find(source);
			if (list == null)
			{
				return;
			}

			list.RemoveHandler(handler);
			if (list.IsEmpty)
			{
				_sources.RemoveAll(s => s.Value == list);
				StopListening(source);
			}
		}

		/// <summary>Passes the source's event to its live handlers.</summary>
		protected void DeliverEvent(object sender, EventArgs args)
		{
			Find(sender)?.DeliverEvent(sender, args, GetType());
		}

		private ListenerList Find(object source)
		{
			_sources.RemoveAll(s => !s.Key.IsAlive);
			foreach (var entry in _sources)
			{
				if (ReferenceEquals(entry.Key.Target, source))
				{
					return entry.Value;
				}
			}

			return null;
		}

		/// <summary>The handlers of one source: a handler's target is held weakly.</summary>
		protected class ListenerList
		{
			private readonly List<KeyValuePair<WeakReference, MethodInfo>> _listeners = new List<KeyValuePair<WeakReference, MethodInfo>>();
			private readonly List<Delegate> _static = new List<Delegate>();

			public int Count
			{
				get
				{
					Purge();
					return _listeners.Count + _static.Count;
				}
			}

			public bool IsEmpty => Count == 0;

			public void AddHandler(Delegate handler)
			{
				foreach (var single in handler.GetInvocationList())
				{
					if (single.Target == null)
					{
						_static.Add(single);
					}
					else
					{
						_listeners.Add(new KeyValuePair<WeakReference, MethodInfo>(new WeakReference(single.Target), single.Method));
					}
				}
			}

			public void RemoveHandler(Delegate handler)
			{
				foreach (var single in handler.GetInvocationList())
				{
					if (single.Target == null)
					{
						_static.Remove(single);
						continue;
					}

					int at = _listeners.FindIndex(l => ReferenceEquals(l.Key.Target, single.Target) && l.Value == single.Method);
					if (at >= 0)
					{
						_listeners.RemoveAt(at);
					}
				}
			}

			public bool Purge() => _listeners.RemoveAll(l => !l.Key.IsAlive) > 0;

			public virtual bool DeliverEvent(object sender, EventArgs args, Type managerType)
			{
				var call = new object[] { sender, args };
				foreach (var handler in _static.ToArray())
				{
					handler.DynamicInvoke(call);
				}

				foreach (var listener in _listeners.ToArray())
				{
					var target = listener.Key.Target;
					if (target != null)
					{
						listener.Value.Invoke(target, call);
					}
				}

				return Purge();
			}
		}

		protected class ListenerList<TEventArgs> : ListenerList
			where TEventArgs : EventArgs
		{
		}
	}

	public class DependencyObject : DispatcherObject
	{
	}

	public abstract class Freezable : DependencyObject
	{
	}

	/// <summary>
	/// A registered property with its metadata per type: overriding a type's metadata twice throws, as in WPF.
	/// </summary>
	public sealed class DependencyProperty
	{
		private readonly Dictionary<Type, PropertyMetadata> _metadata = new Dictionary<Type, PropertyMetadata>();

		private DependencyProperty(string name, Type propertyType, Type ownerType)
		{
			Name = name;
			PropertyType = propertyType;
			OwnerType = ownerType;
		}

		public string Name { get; }

		public Type PropertyType { get; }

		public Type OwnerType { get; }

		/// <summary>
		/// Registering the same name twice for one owner type gives a second, separate property
		/// here, unlike WPF, which throws an ArgumentException. A null name or type is not checked
		/// either, where WPF throws ArgumentNullException.
		/// </summary>
		public static DependencyProperty Register(string name, Type propertyType, Type ownerType) => new DependencyProperty(name, propertyType, ownerType);

		/// <summary>
		/// A null typeMetadata is stored here, unlike WPF, which throws ArgumentNullException.
		/// </summary>
		public void OverrideMetadata(Type forType, PropertyMetadata typeMetadata)
		{
			lock (_metadata)
			{
				if (_metadata.ContainsKey(forType))
				{
					throw new ArgumentException("Metadata of " + Name + " is already overridden for " + forType + ".");
				}

				_metadata[forType] = typeMetadata;
			}
		}
	}

	public class PropertyMetadata
	{
		public PropertyMetadata()
		{
		}

		public PropertyMetadata(object defaultValue)
		{
			DefaultValue = defaultValue;
		}

		public object DefaultValue { get; set; }
	}

	public struct DependencyPropertyChangedEventArgs
	{
	}

	public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

	public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

	public struct Size
	{
	}

	public struct Point
	{
	}

	public struct Rect
	{
	}

	public struct Vector
	{
	}

	public struct Int32Rect
	{
	}
}

namespace System.Windows.Media
{
	public struct Matrix
	{
	}
}

namespace System.Windows.Input
{
	public enum Key
	{
	}

	[Flags]
	public enum ModifierKeys
	{
	}
}

namespace System.Windows.Markup
{
	public abstract class InternalTypeHelper
	{
	}
}

namespace System.ComponentModel
{
	public sealed class DependencyPropertyDescriptor
	{
	}

	public interface ICollectionView
	{
	}
}
