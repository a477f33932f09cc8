namespace Melvimex.Internal.WPF
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows;

	/// <summary>
	/// This class allows the use of ResourceDictionaries to be shared and
	/// merged into assemblies without causing duplication of the resources.
	/// </summary>
	public class SharedResourceDictionary : ResourceDictionary
	{
		/// <summary>
		/// Per-thread cache because ResourceDictionary objects belong to the thread that created
		/// them.
		/// </summary>
		private static readonly ThreadLocal<Dictionary<Uri, ResourceDictionary>> _sharedDictionaries 
			= new ThreadLocal<Dictionary<Uri, ResourceDictionary>>(() => new Dictionary<Uri, ResourceDictionary>());

		/// <summary>
		/// Initializes a new instance of the <see cref="SharedResourceDictionary"/> class.
		/// </summary>
		public SharedResourceDictionary()
		{
		}

		/// <summary>
		/// Reads the default of IsInDesignMode, which is true only when running in a designer.
		/// </summary>
		private static bool IsInDesignMode =>
			(bool)DependencyPropertyDescriptor
				.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject))
				.Metadata.DefaultValue;

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value>The source.</value>
		public new Uri Source
		{
			get
			{
				if (IsInDesignMode)
					return base.Source;

				// Returns the stored URI, since base.Source stays unset for merged copies.
				return _sourceUri;
			}

			set
			{
				if (IsInDesignMode)
				{
					base.Source = value;
					return;
				}

				_sourceUri = value;
				var dic = _sharedDictionaries.Value;
				lock (dic)
				{
					// The first dictionary for a URI loads it; later ones merge that instance
					// instead of loading a second copy.
					if (!dic.ContainsKey(value))
					{
						base.Source = value;
						dic.Add(value, this);
					}
					else
					{
						MergedDictionaries.Add(dic[value]);
					}
				}
			}
		}

		private Uri _sourceUri;
	}
}
