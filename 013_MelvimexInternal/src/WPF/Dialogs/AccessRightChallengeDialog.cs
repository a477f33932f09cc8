/*
 * Walks the user through the first uncompleted challenge of an incoming access. On first show it
 * fills the bound right type, description and subject, then asks the access to start that
 * challenge. The Enter button sends the typed answer under the same challenge id, so it depends on
 * OnFirstShown having run first. A failed start closes the dialog, while a wrong answer keeps it
 * open, clears the inputs and raises WrongResponse.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Dialogs
{
  public partial class AccessRightChallengeDialog : MelvimexDialogBase
  {
    /// <summary>
    /// Wraps the incoming access with the dialog's Dispatcher; every challenge, the conversation
    /// subject and the account are read through its Item.
    /// </summary>
    private readonly WrapperBase<MelvimexIncomingAccess> _access;
    private readonly NotifyWrapper<string> _description;
    private readonly NotifyWrapper<bool> _missingMelvimex;
    private readonly NotifyWrapper<EAccessRightType> _rightType;
    /// <summary>
    /// Set in OnFirstShown from the chosen challenge and reused unchanged by Enter_Button_Click, so
    /// start and answer refer to the same challenge.
    /// </summary>
    private string _challengeId;
    private readonly NotifyWrapper<string> _subject;
    private readonly NotifyWrapper<bool> _wrongResponse;

    public NotifyWrapper<string> Description => _description;
    public NotifyWrapper<bool> MissingMelvimex => _missingMelvimex;
    public NotifyWrapper<EAccessRightType> RightType => _rightType;
    public NotifyWrapper<string> Subject => _subject;
    public NotifyWrapper<bool> WrongResponse => _wrongResponse;
    public AccessRightChallengeDialog(MelvimexIncomingAccess access)
    {
      try
      {
        InitializeComponent();
        _access = new WrapperBase<MelvimexIncomingAccess>(Dispatcher) { Item = access };
        _description = new NotifyWrapper<string>(Dispatcher);
        _rightType = new NotifyWrapper<EAccessRightType>(Dispatcher);
        _wrongResponse = new NotifyWrapper<bool>(Dispatcher);
        _missingMelvimex = new NotifyWrapper<bool>(Dispatcher);
        _subject = new NotifyWrapper<string>(Dispatcher);
        // True when any challenge still open has the Melvimex right type, e.g. {Password
        // completed, Melvimex open} gives true and {Melvimex completed} gives false.
        _missingMelvimex.Value = _access.Item.Challenges.Any(c => !c.Completed && c.RightType == EAccessRightType.Melvimex);

        InitializeComponent();
        InitBase();
      }
      catch (Exception Exp)
      {
        MelvimexCore.Get<ILogger>().LogException(Exp);
      }
    }

    protected override async void OnFirstShown()
    {
      base.OnFirstShown();
      try
      {
        // The dialog is disabled and the wait cursor shown while the challenge starts; the finally
        // block restores both on every path, including the early Close returns.
        IsEnabled = false;
        Mouse.OverrideCursor = Cursors.Wait;
        // Only the first uncompleted challenge is handled per showing; with none left there is
        // nothing to answer, so the dialog closes.
        var challenge = _access.Item.Challenges.FirstOrDefault(c => !c.Completed);
        if (challenge == null)
        {
          Close();
          return;
        }
        _challengeId = challenge.Id;
        RightType.Value = challenge.RightType;
        Description.Value = challenge.ChallengeInformation;
        Subject.Value = _access.Item.Conversation.Subject;
        var startResult = await _access.Item.StartChallenge(_challengeId);
        if (!startResult)
        {
          Close();
          return;
        }
      }
      finally
      {
        IsEnabled = true;
        Mouse.OverrideCursor = null;
      }
    }
    private void Cancel_Button_Click(object sender, EventArgs e)
    {
      Close();
    }
    private async void Enter_Button_Click(object sender, EventArgs e)
    {

      try
      {
        WrongResponse.Value = false;
        IsEnabled = false;
        Mouse.OverrideCursor = Cursors.Wait;
        // Password challenges read the masked PasswordBox, and every other right type reads the
        // plain text box.
        var resp = RightType.Value == EAccessRightType.Password ? AccessCodeInput.Password : ResponseText.Text;
        bool result = await _access.Item.SendChallenge(_challengeId, resp);
        if (!result)
        {
          WrongResponse.Value = true;
          // Both inputs are cleared, whichever one was used, so the next attempt starts empty.
          ResponseText.Text = "";
          AccessCodeInput.Password = "";
          return;
        }
        WrongResponse.Value = false;
        Close();
      }
      finally 
      {
        IsEnabled = true;
        Mouse.OverrideCursor = null;
        // Focus is moved only after a wrong answer and only once IsEnabled is true again.
        if (WrongResponse.Value)
          ResponseText.Focus();
      }
    }

    private void TwoStep_Hyperlink_Click(object sender, RoutedEventArgs e)
    {
      // Item, Conversation and Account are all checked, so the link does nothing when any of them
      // is missing.
      if (_access.Item?.Conversation?.Account != null)
        MelvimexCore.Get<Webapp.WebappLauncher>().OpenSecuritySettings(_access.Item.Conversation.Account);
    }
  }
}
