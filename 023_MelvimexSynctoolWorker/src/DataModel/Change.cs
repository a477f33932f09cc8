/*
 * Records one field-level change as a field name, an EChange kind, a display string and the typed
 * value it came from. Instances come only from the static factories. Each factory takes a
 * formatter that builds the display string, while the original value is kept privately so GetValue
 * can return it typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class Change : IToStringEx
    {
        public string ChangedFieldName { get; set; }

        public string Value { get; set; }

        private object RealValue { get; set; }

        public EChange ValueChange { get; set; }

        private Change()
        {
        }

        /// <summary>
        /// The string overload formats with an identity function, so Value and the stored value are
        /// the same string.
        /// </summary>
        public static Change Create(string fieldName, EChange change, string value) => Create(fieldName, change, value, (a => a));

        public static Change Create<T>(string fieldName, EChange change, T value, Func<T, string> toString) => new Change()
        {
            ChangedFieldName = fieldName,
            ValueChange = change,
            Value = toString(value),
            RealValue = value
        };

        /// <summary>
        /// The Select is lazy, so each enumeration runs toString again and yields new Change
        /// objects.
        /// </summary>
        public static IEnumerable<Change> CreateMany<T>(string fieldName, EChange change, IEnumerable<T> values, Func<T, string> toString) =>
            values.Select(value => new Change()
            {
                ChangedFieldName = fieldName,
                ValueChange = change,
                Value = toString(value),
                RealValue = value
            });

        /// <summary>
        /// Returns default, meaning null or zero, when the stored value is not of type S or was
        /// null.
        /// </summary>
        public S GetValue<S>() => RealValue is S value ? value : default;

        public string ToExtendedString() =>
            $"{ValueChange} {ChangedFieldName}: {(string.IsNullOrWhiteSpace(Value) ? "<Empty>" : Value)}";

        public string ToShortString() => "";
    }
}
