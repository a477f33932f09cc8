// Stand-in for Redemption's profile manager (ProfMan), written from its callers: the configured MAPI
// profiles with their services, providers and profile sections (properties by tag), in memory. A host
// fills ProfManLoader.Configured.
using System.Collections.Generic;

namespace ProfMan
{
	public static class ProfManLoader
	{
		/// <summary>The profiles configured on this machine.</summary>
		public static List<Profile> Configured { get; } = new List<Profile>();

		public static Profiles new_Profiles() => new Profiles(Configured);
	}

	/// <summary>A list indexed from 1.</summary>
	public abstract class OneBasedList<T>
	{
		protected OneBasedList(List<T> items) { Items = items; }

		public List<T> Items { get; }
		public int Count => Items.Count;
		public T this[int index] => Items[index - 1];
	}

	public class Profiles : OneBasedList<Profile>
	{
		public Profiles(List<Profile> items) : base(new List<Profile>(items)) { }
	}

	public class Profile
	{
		public string Name { get; set; }
		public Services Services { get; } = new Services();
	}

	public class Services : OneBasedList<Service>
	{
		public Services() : base(new List<Service>()) { }
	}

	public class Service
	{
		public Providers Providers { get; } = new Providers();
		public ProfSect ProfSect { get; } = new ProfSect();
	}

	public class Providers : OneBasedList<Provider>
	{
		public Providers() : base(new List<Provider>()) { }
	}

	public class Provider
	{
		public ProfSect ProfSect { get; } = new ProfSect();
	}

	/// <summary>A profile section: properties by tag; a missing one reads as null.</summary>
	public class ProfSect
	{
		private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

		public object this[int propTag]
		{
			get => _values.TryGetValue(propTag, out var value) ? value : null;
			set => _values[propTag] = value;
		}
	}
}
