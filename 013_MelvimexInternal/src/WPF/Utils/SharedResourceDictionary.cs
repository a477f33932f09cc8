/*
 * A ResourceDictionary that loads each Source once per thread. The first instance given a Uri
 * loads it and is cached under that Uri; later instances with the same Uri merge the cached
 * instance instead of loading the file again. In design mode it behaves as a plain
 * ResourceDictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Melvimex.Internal.WPF.Utils
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly ThreadLocal<Dictionary<Uri, ResourceDictionary>> _sharedDictionaries = new ThreadLocal<Dictionary<Uri, ResourceDictionary>>(() => []);

        /// <summary>
        /// Reads the default value of the IsInDesignMode property's metadata, which a designer sets
        /// to true.
        /// </summary>
        private static bool IsInDesignMode => (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject)).Metadata.DefaultValue;

        public new Uri Source
        {
            get
            {
                if (IsInDesignMode)
                {
                    return base.Source;
                }

                // A merging instance never sets base.Source, so the Uri is kept separately for the
                // getter.
                return _sourceUri;
            }
            set
            {
                if (IsInDesignMode)
                {
                    base.Source = value;
                }
                else
                {
                    this._sourceUri = value;
                    var dictionary = _sharedDictionaries.Value;
                    lock (dictionary)
                    {
                        if (!dictionary.ContainsKey(value))
                        {
                            base.Source = value;
                            dictionary.Add(value, this);
                        }
                        else
                        {
                            MergedDictionaries.Add(dictionary[value]);
                        }
                    }
                }
            }
        }

        private Uri _sourceUri;
    }
}
