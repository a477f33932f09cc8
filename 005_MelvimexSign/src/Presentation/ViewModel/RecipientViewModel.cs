/*
 * Holds one recipient's address, role, signing order and signing state for binding. Each setter
 * raises PropertyChanged only when the value really changes. Clone copies every value into a new
 * instance whose PropertyChanged event starts with no handlers.
 */
using Melvimex.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.ViewModel
{
    /// <summary>
    /// One signer or reviewer of a document, with the place in the signing order and the state of
    /// the signing.
    /// </summary>
    public class RecipientViewModel : NotifyingModel
    {
        private string _email;
        private RecipientType _type;
        /// <summary>
        /// Nullable, so a recipient can have no place in the signing order. Null is distinct from
        /// any number, including 0.
        /// </summary>
        private int? _signingOrder;
        /// <summary>
        /// Only matters for reviewers. RecipientTypeConverter maps a reviewer with true to BCC and
        /// one with false to CC, while a signer maps to To whatever this holds.
        /// </summary>
        private bool _canSign;
        private bool _isCurrentUser;
        /// <summary>
        /// Starts as Waiting, so a new recipient shows Waiting until a status is set.
        /// </summary>
        private RecipientSigningStatus _signingStatus = RecipientSigningStatus.Waiting;
        private bool _hasDeclined;

        public string Email
        {
            get => _email;
            set => SetField(ref _email, value);
        }

        public RecipientType Type
        {
            get => _type;
            set => SetField(ref _type, value);
        }

        public int? SigningOrder
        {
            get => _signingOrder;
            set => SetField(ref _signingOrder, value);
        }

        public bool CanSign
        {
            get => _canSign;
            set => SetField(ref _canSign, value);
        }

        public bool IsCurrentUser
        {
            get => _isCurrentUser;
            set => SetField(ref _isCurrentUser, value);
        }

        public RecipientSigningStatus SigningStatus
        {
            get => _signingStatus;
            set => SetField(ref _signingStatus, value);
        }

        public bool HasDeclined
        {
            get => _hasDeclined;
            set => SetField(ref _hasDeclined, value);
        }

        /// <summary>
        /// A detached copy with the same values, for comparing before and after a change.
        /// </summary>
        public RecipientViewModel Clone()
        {
            // The values go through the setters of a fresh object that has no listeners yet, so
            // subscribers of this instance hear nothing. A later change to either object leaves
            // the other unchanged.
            return new RecipientViewModel
            {
                Email = Email,
                Type = Type,
                SigningOrder = SigningOrder,
                CanSign = CanSign,
                IsCurrentUser = IsCurrentUser,
                SigningStatus = SigningStatus,
                HasDeclined = HasDeclined
            };
        }
    }
}
