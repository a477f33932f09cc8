/*
 * Walks settings object graphs by reflection over public properties. It descends only into
 * properties marked Traversable, holding either a List<> of child objects or a single child.
 * ApplyWithAttribute rewrites marked string values, DeepCopy copies one graph into an existing
 * one, and FindChanges lists "Type.Property" names whose values differ. All three follow the same
 * descent rule, so an unmarked object property is treated as a single value. Copy and change
 * detection skip XmlIgnore properties, while ApplyWithAttribute does not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Settings
{
    /// <summary>
    /// Marker checked on properties only. It tells the traversal methods to descend into the value
    /// instead of handling it as a leaf.
    /// </summary>
    public class TraversableAttribute : Attribute
    {
    }

    static class SettingsTraverser
    {
        /// <summary>
        /// Public entry points are typed to SyncSettings; the recursive workers accept any object
        /// so they can descend into child settings.
        /// </summary>
        public static void ApplyWithAttribute(SyncSettings settings, System.Type attribute, System.Func<object, string, string> apply)
        {
            ApplyWithAttributeImpl(settings, attribute, apply);
        }

        public static void DeepCopy(SyncSettings from, SyncSettings to)
        {
            DeepCopyImpl(from, to);
        }

        public static List<string> FindChanges(SyncSettings from, SyncSettings to)
        {
            return FindChangesImpl(from, to);
        }

        private static void ApplyWithAttributeImpl(object obj, System.Type attribute, System.Func<object, string, string> apply)
        {
            // A null child or null list item ends this branch of the recursion.
            if (obj == null)
                return;

            foreach (var property in obj.GetType().GetProperties())
            {
                // Check if we should traverse
                if (property.GetCustomAttributes(typeof(TraversableAttribute), false).Any())
                {
                    // Traverse list
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        // The list is expected to be non-null, since Count is read directly.
                        var propertyValue1 = property.GetValue(obj) as IList;
                        for (int i = 0; i < propertyValue1.Count; ++i)
                        {
                            ApplyWithAttributeImpl(propertyValue1[i], attribute, apply);
                        }
                    }
                    // Traverse single
                    else
                    {
                        var propertyValue1 = property.GetValue(obj);
                        ApplyWithAttributeImpl(propertyValue1, attribute, apply);
                    }
                    continue;
                }

                // Check if the attribute is present
                object[] attributes = property.GetCustomAttributes(attribute, true);
                if (attributes.Any() && property.PropertyType == typeof(string))
                {
                    var value = property.GetValue(obj) as string;
                    // Null strings are skipped. Any other value is replaced by apply's result,
                    // even if unchanged, so the property needs a setter.
                    if (value != null)
                    {
                        var newValue = apply(attributes.First(), value);
                        property.SetValue(obj, newValue);
                    }
                }
            }
        }


        /// <summary>
        /// Copies into the existing target graph instead of replacing it, so objects already
        /// referenced from `to` keep their identity where types match. Properties are read from
        /// `from`'s runtime type and then applied to `to`, so both must have them.
        /// </summary>
        private static void DeepCopyImpl(object from, object to)
        {
            if (from == null || to == null)
                return;

            foreach (var property in from.GetType().GetProperties())
            {
                // Check if we should traverse
                if (property.GetCustomAttributes(typeof(TraversableAttribute), false).Any())
                {
                    // Traverse list
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var propertyValueFrom = property.GetValue(from) as IList;
                        var propertyValueTo = property.GetValue(to) as IList;
                        // Example: `from` has 3 items and `to` has 5. Items 0 to 2 are copied
                        // pairwise, then the trailing loop removes indices 4 and 3. If `from` has
                        // 4 and `to` has 2, items 2 and 3 are appended as the very objects from
                        // `from`.
                        for (int i = 0; i < propertyValueFrom.Count; ++i)
                        {
                            if (propertyValueTo.Count > i)
                            {
                                if (propertyValueFrom[i].GetType() == propertyValueTo[i].GetType())
                                {
                                    DeepCopyImpl(propertyValueFrom[i], propertyValueTo[i]);
                                }
                                else
                                {
                                    // When runtime types differ, the target item is replaced by
                                    // the source item itself, so both lists then share that
                                    // object.
                                    propertyValueTo.RemoveAt(i);
                                    propertyValueTo.Insert(i, propertyValueFrom[i]);
                                }                                
                            }
                            else
                            {
                                propertyValueTo.Add(propertyValueFrom[i]);
                            }
                        }
                        // Removing from the end keeps the indices still to be removed valid.
                        for (int i = propertyValueTo.Count-1; i >= propertyValueFrom.Count; --i)
                        {
                            propertyValueTo.RemoveAt(i);
                        }
                    }
                    // Traverse single
                    else
                    {
                        // If either side is null, the reference is assigned, so `to` either
                        // becomes null or shares `from`'s child object.
                        if (property.GetValue(from) == null || property.GetValue(to) == null)
                        {
                            property.SetValue(to, property.GetValue(from));
                        }
                        else
                        {
                            DeepCopyImpl(property.GetValue(from), property.GetValue(to));
                        }
                    }
                }
                // Check if value should be set
                else if (!property.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).Any())
                {
                    // Leaf values are copied by reference. An unmarked List<> property is assigned
                    // directly, so both graphs then share one list.
                    property.SetValue(to, property.GetValue(from));
                }
            }
        }

        /// <summary>
        /// Follows the same traversal as DeepCopyImpl but records "RuntimeTypeName.PropertyName"
        /// instead of copying. Names carry no path or index, so the same property changing in
        /// several list items collapses to one entry.
        /// </summary>
        private static List<string> FindChangesImpl(object from, object to)
        {
            var list = new List<string>();

            if (from == null || to == null)
                return list;

            var parentType = from.GetType();

            foreach (var property in parentType.GetProperties())
            {
                // Check if we should traverse
                if (property.GetCustomAttributes(typeof(TraversableAttribute), false).Any())
                {
                    // Traverse list
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var propertyValueFrom = property.GetValue(from) as IList;
                        var propertyValueTo = property.GetValue(to) as IList;
                        for (int i = 0; i < propertyValueFrom.Count; ++i)
                        {
                            if (propertyValueTo.Count > i)
                            {
                                // A type mismatch, an extra item on either side, or a missing item
                                // reports the list property itself, not the item's inner
                                // properties.
                                if (propertyValueFrom[i].GetType() == propertyValueTo[i].GetType())
                                {
                                    list.AddRange(FindChangesImpl(propertyValueFrom[i], propertyValueTo[i]));
                                }
                                else
                                {
                                    list.Add(parentType.Name + "." + property.Name);
                                }
                            }
                            else
                            {
                                list.Add(parentType.Name + "." + property.Name);
                            }
                        }
                        for (int i = propertyValueTo.Count - 1; i >= propertyValueFrom.Count; --i)
                        {
                            list.Add(parentType.Name + "." + property.Name);
                        }
                    }
                    // Traverse single
                    else
                    {
                        // XOR is true only when exactly one side is null. When both are null, the
                        // recursive call returns an empty list at once.
                        if (property.GetValue(from) == null ^ property.GetValue(to) == null)
                        {
                            list.Add(parentType.Name + "." + property.Name);
                        }
                        else
                        {
                            list.AddRange(FindChangesImpl(property.GetValue(from), property.GetValue(to)));
                        }
                    }
                }
                // Check if value should be set
                else if (!property.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).Any())
                {
                    // Compare lists by comparing every element
                    bool listEqual = false;
                    // Unmarked lists are compared element by element with Equals, in order, and
                    // two null lists count as equal.
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var propertyValueFrom = property.GetValue(from) as IList;
                        var propertyValueTo = property.GetValue(to) as IList;
                        if (propertyValueFrom != null || propertyValueTo != null)
                        {
                            // Here == binds before ^, and ^ before ||. So exactly one null is
                            // reported without calling SequenceEqual, and otherwise both lists are
                            // non-null when SequenceEqual runs.
                            if (propertyValueFrom == null ^ propertyValueTo == null || !propertyValueFrom.Cast<object>().SequenceEqual(propertyValueTo.Cast<object>()))
                            {
                                list.Add(parentType.Name + "." + property.Name);
                            }
                        }                        
                    }
                    // Compare all others with Equals()
                    else
                    {
                        // && binds before ||, so this catches null changing to a value, or a
                        // non-null value that fails Equals. Equals compares boxed value types by
                        // value, so two boxed 3s count as equal.
                        if (property.GetValue(from) == null && property.GetValue(to) != null || property.GetValue(from) != null && !property.GetValue(from).Equals(property.GetValue(to)))
                        {
                            list.Add(parentType.Name + "." + property.Name);
                        }
                    }                    
                }
            }
            // Duplicates from repeated list entries are removed, and the names are sorted.
            return list.Distinct().OrderBy(x => x).ToList();
        }
    }
}
