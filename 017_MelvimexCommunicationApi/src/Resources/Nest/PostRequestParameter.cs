/*
 * Raw upload body for creating a document: a data stream and optional byte length.
 */
namespace Melvimex.Communication.Api.Resources.Nest
{
    using System = global::System;

    public class PostRequestParameter
    {
        public System.IO.Stream DataStream { get; set; }

        public System.Nullable<long> ContentLength { get; set; }
    }
}
