/*
 * Keeps an outgoing message's body in two forms, the text to send and a separate text for
 * validation, and raises a property-changed notification when either one changes. Validate hands
 * one of them to a validation helper built for the same message in the constructor, then asks it
 * to run if needed. The two interface methods move the original recipients and subject between
 * this model and the bodies module preferences.
 */
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Preferences;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageBodies : MelvimexBase, IMelvimexMessageBody
    {
        private readonly IMelvimexMessageOutlookEmail _message;
        private readonly MelvimexMessageBodyValidation _messageBodyValidation;
        private string _bodyText;
        private string _bodyTextForValidation;
        public bool BodyHasBeenSet
        {
            get
            {
                // Either text counts, and any non-empty string, even whitespace only, makes this
                // true.
                return !string.IsNullOrEmpty(BodyText)
                    || !string.IsNullOrEmpty(BodyTextForValidation);
            }
        }
        public string BodyText
        {
            get
            {
                return _bodyText;
            }
            set
            {
                if (_bodyText != value)
                {
                    _bodyText = value;
                    OnPropertyChanged(EPropertyChanged.MelvimexMessageBodies_BodyText);
                }
            }
        }
        public string BodyTextForValidation
        {
            get
            {
                return _bodyTextForValidation;
            }
            set
            {
                if (_bodyTextForValidation != value)
                {
                    _bodyTextForValidation = value;
                    // Both setters raise the same BodyText notification, so a listener cannot tell
                    // which of the two texts changed.
                    OnPropertyChanged(EPropertyChanged.MelvimexMessageBodies_BodyText);
                }
            }
        }
        public BodyType BodyType { get; set; }
        /// <summary>
        /// HTML maps to "text/html"; every other body type falls back to "text/plain".
        /// </summary>
        public string ContentType => BodyTypeToFileType(BodyType);
        public bool ForwardCurrentOnly { get; set; }
        public bool ForwardLatestOnly { get; set; }
        public string OriginalSubject { get; set; }
        public string OriginalRecipients { get; set; }

        public MelvimexMessageBodies(IMelvimexMessageOutlookEmail message)
        {
            _message = message;

            _messageBodyValidation = new MelvimexMessageBodyValidation(_message);
        }
        public void Validate()
        {
            // The ?? checks only for null, so an empty BodyText is still chosen over the
            // validation text.
            _messageBodyValidation.AddBody(BodyText ?? BodyTextForValidation);

            _messageBodyValidation.ValidateIfNeeded();
        }

        /// <summary>
        /// Only OriginalRecipients is restored here, although FillPreferences also writes
        /// OriginalSubject.
        /// </summary>
        void IMelvimexMessageBody.ApplyPreferences(MelvimexBodiesModulePreferences preferences)
        { 
            OriginalRecipients = preferences.OriginalRecipients;
        }

        private string BodyTypeToFileType(BodyType bodyType) =>
           bodyType switch
           {
               BodyType.HTML => "text/html",
               _ => "text/plain",
           };

        void IMelvimexMessageBody.FillPreferences(MelvimexBodiesModulePreferences preferences)
        {
            preferences.OriginalRecipients = OriginalRecipients;
            preferences.OriginalSubject = OriginalSubject;
        }
    }
}
