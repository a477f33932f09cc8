/*
 * Holds a mail item's body in two forms, the body text and a separate text used for validation,
 * plus the content type derived from the body type. Setting either text raises the same BodyText
 * change notification. Validate passes one of the texts to a validation helper built from the
 * owning message, then asks it to validate if needed. ApplyPreferences restores only the original
 * recipients, while FillPreferences saves both the recipients and the subject.
 */
using System;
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

    /// <summary>
    /// True when either text is non-empty, so an empty BodyText with a non-empty validation text
    /// still counts as set.
    /// </summary>
    public bool BodyHasBeenSet => !String.IsNullOrEmpty(BodyText) || !String.IsNullOrEmpty(BodyTextForValidation);

    public string BodyText
    {
      get => _bodyText;
      set
      {
        if (_bodyText != value)
        {
          _bodyText = value;
          OnPropertyChanged(EPropertyChanged.BodyText);
        }
      }
    }

    public string BodyTextForValidation
    {
      get => _bodyTextForValidation;
      set
      {
        if (_bodyTextForValidation != value)
        {
          _bodyTextForValidation = value;
          // Both texts raise BodyText, so listeners cannot tell which of the two changed.
          OnPropertyChanged(EPropertyChanged.BodyText);
        }
      }
    }

    public BodyType BodyType { get; set; }
    public string ContentType => BodyTypeToFileType(BodyType);
    public bool ForwardCurrentOnly { get; set; }
    public bool ForwardLatestOnly { get; set; }
    public string OriginalSubject { get; set; }
    public string OriginalRecipients { get; set; }

    public MelvimexMessageBodies(IMelvimexMessageOutlookEmail message)
    {
      _message = message;
      _messageBodyValidation = new MelvimexMessageBodyValidation( _message );
    }

    public void Validate()
    {
      // The fallback applies only when BodyText is null: an empty BodyText is passed as it is, and
      // the validation text is not used.
      _messageBodyValidation.AddBody( BodyText ?? BodyTextForValidation );
      _messageBodyValidation.ValidateIfNeeded();
    }

    #region IMelvimexMessageBody
    void IMelvimexMessageBody.ApplyPreferences( MelvimexBodiesModulePreferences preferences )
    {
      OriginalRecipients = preferences.OriginalRecipients;
    }

    string BodyTypeToFileType( BodyType bodyType )
    {
      // Any body type other than Html maps to text/plain.
      if ( bodyType == BodyType.Html )
      {
        return "text/html";
      }
      return "text/plain";
    }

    void IMelvimexMessageBody.FillPreferences( MelvimexBodiesModulePreferences preferences )
    {
      preferences.OriginalRecipients = OriginalRecipients;
      preferences.OriginalSubject = OriginalSubject;
    }
    #endregion
  }
}
