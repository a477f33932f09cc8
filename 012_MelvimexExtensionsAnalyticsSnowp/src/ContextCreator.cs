/*
 * Collects the Snowplow contexts held in an object's public fields into one list for attaching to
 * an event.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Snowplow.Tracker.Models.Contexts;

namespace Melvimex.Extensions.Analytics.Snowplow
{
    [ExcludeFromCodeCoverage]
    public class ContextCreator
    {
        /// <summary>
        /// Each element of a List field is added, and the value of any other non-null field is
        /// added. Anything that is not an IContext becomes null and is removed by OfType. For
        /// example, one List field holding two contexts plus one context field gives three entries.
        /// A null argument throws at GetType.
        /// </summary>
        public List<IContext> GetIContext<T>(T schemaContext) where T : class
        {
            var contexts = new List<IContext>();
            foreach (var field in schemaContext.GetType().GetFields())
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) && field.GetValue(schemaContext) != null)
                {
                    foreach (var item in (System.Collections.IEnumerable)field.GetValue(schemaContext))
                    {
                        contexts.Add(item as IContext);
                    }
                }
                else if (field.GetValue(schemaContext) != null)
                {
                    contexts.Add(field.GetValue(schemaContext) as IContext);
                }
            }

            return contexts.OfType<IContext>().ToList();
        }
    }
}
