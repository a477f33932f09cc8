/*
 * Pairs a source and a target version of one resource with the list of field changes between them.
 * It renders the pair for logs and resolves which side supplies each field's value after the
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class ResourceChange<T> : IToStringEx where T : Resource
    {
        #region Properties

        public List<Change> Changes { get; set; }

        public T Source { get; set; }

        public T Target { get; set; }

        #endregion

        #region Methods

        public string ToExtendedString()
        {
            // Target is printed as "From" and Source as "To". Each rendered line is split and
            // rejoined with a tab, so it indents under its heading.
            return "Changes:\n\t" + Changes.Select(c => c.ToExtendedString()).Stringify("\n\t") +
                   "\n\nFrom Target:\n\t" + Target.ToExtendedString().Split(new[] { "\n" }, StringSplitOptions.None).Stringify("\n\t") + 
                   "\n\nTo Source:\n\t" + Source.ToExtendedString().Split(new[] { "\n" }, StringSplitOptions.None).Stringify("\n\t");
        }

        public string ToShortString()
        {
            // Uses the source's primary address, falling back to the target's when the source or
            // its address is null.
            return $"{((Resource)Source)?.PrimaryEmailAddress ?? Target.PrimaryEmailAddress}";
        }

        /// <summary>
        /// The selector must be a plain property access such as r =&gt; r.Name. If any Change
        /// carries that property's name, the Source value wins; otherwise the Target value is kept.
        /// Any other expression shape throws ArgumentException.
        /// </summary>
        public TField UpdatedFieldValue<TField>(System.Linq.Expressions.Expression<Func<T, TField>> selector)
        {
            if (selector.Body is System.Linq.Expressions.MemberExpression exp &&
                exp.Member is PropertyInfo prp)
            {
                return Changes.Any(c => c.ChangedFieldName == prp.Name) ? (TField)prp.GetValue(Source) : (TField)prp.GetValue(Target);
            }

            throw new ArgumentException("Invalid arguments");
        }

        #endregion
    }
}
