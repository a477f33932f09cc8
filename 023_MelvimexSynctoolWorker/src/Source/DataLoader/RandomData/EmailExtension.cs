/*
 * Strips a numeric suffix by keeping the alias up to its first dash: "ann.lee-2@d" becomes
 * "ann.lee@d", and "anne-marie@d" becomes "anne@d".
 */
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.RandomData
{
    internal static class EmailExtension
    {
        public static EmailAddress RemoveDashNumber(this EmailAddress source)
        {
            return new EmailAddress(new string(source.Alias.TakeWhile(c => c != '-').ToArray()) + "@" + source.Domain);
        }
    }
}
