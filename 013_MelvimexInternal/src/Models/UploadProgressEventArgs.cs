/*
 * Event data that reports upload progress as a single double value.
 */
using System;

namespace Melvimex.Internal.Models
{
    public class UploadProgressEventArgs : EventArgs
    {
        public double Progress { get; set; }
    }
}
