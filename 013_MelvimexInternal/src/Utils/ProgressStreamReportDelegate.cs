/*
 * Delegate for progress reports, carrying the sender and ProgressStreamReportEventArgs.
 */
using Melvimex.Internal.Models;

namespace Melvimex.Internal.Utils;

public delegate void ProgressStreamReportDelegate(object sender, ProgressStreamReportEventArgs args);
