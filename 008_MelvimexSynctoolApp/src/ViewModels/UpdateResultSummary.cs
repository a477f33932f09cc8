/*
 * Data holder for one row of an update result summary: operation, subject, count, success flag and
 * the related details tab.
 */
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class UpdateResultSummary
    {
        public int Count { get; set; }
        public string DetailsTab { get; set; }
        public string Operation { get; set; }
        public string Subject { get; set; }
        public bool Success { get; set; }

    }
}
