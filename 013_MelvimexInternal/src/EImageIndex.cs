/*
 * Image indices in two groups, each counting from 0, so a Large member and a Small member can
 * share a number; LargePaperclip and SmallDelete are both 0.
 */
namespace Melvimex.Internal
{
    public enum EImageIndex
    {
        LargePaperclip=0,
        LargeClipboardChecks=1,
        LargeMailSealed=2,
        LargeMelvimexIcon=3,
        LargeMailSend=4,
        LargeIxnebexIconGrey=5,
        LargeMailSealedOK=6,
        LargeUpdate=7,
        LargeUpdateUpToDate = 8,
        LargeUpdateNewAvailable = 9,

        SmallDelete=0,
        SmallGearWhells=1,
        SmallLogin=2,
        SmallLogOut=3,
        SmallLock=4,
        SmallAdd=5,
        SmallIndex2=6,
    }
}
