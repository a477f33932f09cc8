/*
 * A group read from Exchange that keeps the mailbox record it was built from.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    public class ExchangeGroup : Group
    {
        public ExchangeMailBox OriginalMailBox { get; set; }

        public override string ToExtendedString()
        {
            // Replacing each newline with newline plus tab indents every mailbox field line under
            // the heading.
            return base.ToExtendedString() + (OriginalMailBox == null ? "" : "\nOriginalMailBox:\n\t" + OriginalMailBox.ToExtendedString().Replace("\n", "\n\t"));
        }
    }
}
