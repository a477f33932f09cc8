/*
 * A member user from Exchange that keeps its source mailbox record.
 */
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    public class ExchangeMemberUser : MemberUser
    {
        public ExchangeMailBox OriginalMailBox { get; set; }
    }
}
