/*
 * Raw upload body for replacing a document: a data stream and optional byte length.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById
{
    using System = global::System;

    public class PutRequestParameter
    {
        public System.IO.Stream DataStream { get; set; }

        public System.Nullable<long> ContentLength { get; set; }
    }
}
