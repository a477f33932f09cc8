/*
 * Records the outcome of one create, update, delete or disable operation on a target user or
 * group, with the source and resulting resources, the change, the HTTP response and a timestamp.
 * Filter lets a search term match any of these parts, and ToExtendedString renders them as an
 * indented multi-line report.
 */
using System;
using System.Net;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.Target
{
    public class UpdateResult<T> : IToStringEx, IFilter
        where T : Resource
    {
        public ResourceChange<T> Change { get; set; }
        public string MethodDescription { get; set; }
        /// <summary>
        /// Set to the local time at which the object is built, unless it is assigned later.
        /// </summary>
        public DateTimeOffset Date { get; set; } = DateTimeOffset.Now;
        public HttpStatusCode ResponseCode { get; set; }

        public string ResponseDetails { get; set; }

        public T Source { get; set; }

        public bool Success { get; set; }

        public T TargetResult { get; set; }

        public EUpdateType UpdateType { get; set; }

        public bool Filter(string filterValue)
        {
            // Matches if either resource's own filter accepts the term. It also matches if the
            // term appears, ignoring case, in the response details, in the status code name (for
            // example "NotFound") or in "True"/"False". A null resource or null details counts as
            // no match.
            return Source?.Filter(filterValue) == true ||
                TargetResult?.Filter(filterValue) == true ||
                ResponseDetails?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) == true ||
                ResponseCode.ToString()?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) == true ||
                Success.ToString()?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) == true;
        }

        public string ToExtendedString()
        {
            // Each nested report is split on newlines and rejoined with a deeper indent, so its
            // lines stay under their heading.
            return "Update Result:"
                + $"\n\tSuccess: {Success}"
                + $"\n\tResponseCode: {ResponseCode}"
                + $"\n\tResponseDetails: {ResponseDetails}"
                + $"\n\tDate: {Date}"
                + $"\n\n\tFrom Source:\n\t\t{Source?.ToExtendedString()?.Split(new string[] { "\n" }, StringSplitOptions.None)?.Stringify("\n\t\t")}"
                + $"\n\n\tTo Target:\n\t\t{TargetResult?.ToExtendedString()?.Split(new string[] { "\n" }, StringSplitOptions.None)?.Stringify("\n\t\t")}"
                + $"\n\n\t{Change?.ToExtendedString()?.Split(new string[] { "\n" }, StringSplitOptions.None)?.Stringify("\n\t\t")}";
        }

        public string ToShortString()
        {
            return "";
        }
    }
}
