/*
 * Shows one tutorial as a sequence of tab pages and, when an account is given, records through it
 * whether the tutorial was seen, postponed or turned off. The constructor picks the tutorial,
 * defaulting to FirstNormalUser, and the account. On first show SetTutorial removes the tabs of
 * every other tutorial, then HandleButtonDisplay sets the navigation buttons from where the
 * selected tab sits among the visible ones. Next_Click and Previous_Click skip tabs that are not
 * visible, and each selection change re-runs HandleButtonDisplay. The static OneWizardAlreadyOpen
 * flag is set on construction and cleared when the window closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;

namespace Melvimex.Internal.WPF.Dialogs
{
  public partial class TutorialWizard : MelvimexDialogBase
  {

    /// <summary>
    /// Static, so shared by all wizards: set in the constructor and cleared in
    /// TutorialWizard_Closed.
    /// </summary>
    public static bool OneWizardAlreadyOpen = false;

    /// <summary>
    /// Without an account nothing is stored; both flags are handed unchanged to the account's
    /// TutorialShown.
    /// </summary>
    protected void StoreInConfig(bool showLater, bool forAll = false)
    {
      if (_account != null)
        _account.TutorialShown(_tutorial, showLater, forAll);
    }

    public bool FirsTimeMode { get; }
    /// <summary>
    /// True only when an account was given, which is also the only case in which StoreInConfig
    /// stores anything.
    /// </summary>
    public bool ShowLater { get; }

    private readonly IMelvimexAccount _account;
    private readonly Tutorials _tutorial;
    /// <summary>
    /// account is typed object and cast with as, so a value that is not an IMelvimexAccount acts
    /// like null: ShowLater stays false and nothing is stored.
    /// </summary>
    public TutorialWizard(bool firsTimeMode = true, Tutorials? tutorial = null, object account = null)
    {
      try
      {
        OneWizardAlreadyOpen = true;
        MelvimexCore.Get<MelvimexMain>()?.GCCompactAndCollect();
        Closed += TutorialWizard_Closed;
        _account = account as IMelvimexAccount;
        ShowLater = _account != null;
        _tutorial = tutorial ?? Tutorials.FirstNormalUser;
        FirsTimeMode = firsTimeMode;
        InitializeComponent();
        // Both the tab control and the overlay start collapsed; OnFirstShown decides which one
        // becomes visible.
        Tabs.Visibility = System.Windows.Visibility.Collapsed;
        OuterOverlay.Visibility= System.Windows.Visibility.Collapsed;
      }
      catch (System.Exception Exp)
      {
        MelvimexCore.Get<ILogger>().LogException(Exp);
      }
    }
    protected override void Close_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      if (ShowLater)
        StoreInConfig(false); //Tutorial dialog is closed but, is not fully shown, store the tutorial as seen.
      Close();
    }
    protected override void OnFirstShown()
    {
      base.OnFirstShown();
      // First-time mode keeps Tabs collapsed and shows OuterOverlay; otherwise Tabs is shown and
      // the overlay hidden.
      if (!FirsTimeMode)
      {
        Tabs.Visibility = System.Windows.Visibility.Visible;
        OuterOverlay.Visibility = System.Windows.Visibility.Collapsed;
      }
      else
      {
        Tabs.Visibility = System.Windows.Visibility.Collapsed;
        OuterOverlay.Visibility = System.Windows.Visibility.Visible;
      }
      // Tabs are pruned before the buttons are set, because HandleButtonDisplay inspects only the
      // tab items that remain.
      SetTutorial(_tutorial);
      HandleButtonDisplay();
    }

    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      Close();
    }
    private void Final_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // In first-time mode the account management dialog is opened with this wizard passed to it
      // instead of a direct Close; in both cases the tutorial is then stored as seen.
      if (FirsTimeMode)
      {
        var accountManagement = new AccountManagementDialog(true, this);
        accountManagement.ShowDialogAndClose();
      }
      else
        Close();
      StoreInConfig(false);
    }

    private void HandleButtonDisplay()
    {
      // Finds the first visible tab, e.g. tabs [collapsed, visible, visible] leave i at 1, so
      // selecting tab 1 hides Previous. The scan also stops at any item that is not a UIElement.
      int i = 0;
      while (i < Tabs.Items.Count && Tabs.Items[i] is System.Windows.UIElement uiElement && uiElement.Visibility != System.Windows.Visibility.Visible)
        i++;
      if (Tabs.SelectedIndex == i)
      {
        PreviousButton.Visibility = System.Windows.Visibility.Hidden;
        if (ShowLater)
        {
          LaterButton.Visibility = System.Windows.Visibility.Visible;
          DoNotShowAgainButton.Visibility = System.Windows.Visibility.Visible;
        }
      }
      else
      {
        PreviousButton.Visibility = System.Windows.Visibility.Visible;
        LaterButton.Visibility = System.Windows.Visibility.Hidden;
        DoNotShowAgainButton.Visibility = System.Windows.Visibility.Hidden;
      }
      // Same scan from the end: the last visible tab swaps Next for Final, and with a single
      // visible tab Previous and Next are hidden and only Final shows.
      i = Tabs.Items.Count - 1;
      while (i >= 0 && Tabs.Items[i] is System.Windows.UIElement uiElement && uiElement.Visibility != System.Windows.Visibility.Visible)
        i--;
      if (Tabs.SelectedIndex == i)
      {
        NextButton.Visibility = System.Windows.Visibility.Hidden;
        FinalButton.Visibility = System.Windows.Visibility.Visible;
      }
      else
      {
        NextButton.Visibility = System.Windows.Visibility.Visible;
        FinalButton.Visibility = System.Windows.Visibility.Hidden;
      }
    }

    private void Later_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // IsChecked is a nullable bool, so an unset state counts as unchecked.
      if (DoNotShowAgainButton.IsChecked.GetValueOrDefault())
        StoreInConfig(false, true); //Not show this one, and the rest again.
      else
        StoreInConfig(true); // Show tutorial later again.
      Close();
    }
    private void Next_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Steps past hidden tabs, e.g. selected 0 with tab 1 collapsed and tab 2 visible gives Index
      // 2; if no visible tab follows, the selection stays put.
      int Index = Tabs.SelectedIndex + 1;
      while (Index < Tabs.Items.Count && Tabs.Items[Index] is System.Windows.UIElement Element && Element.Visibility != System.Windows.Visibility.Visible)
        Index++;
      // The loop can also end at the list end, so visibility is checked again before selecting.
      if (Index < Tabs.Items.Count && ((System.Windows.UIElement)Tabs.Items[Index]).Visibility == System.Windows.Visibility.Visible)
        Tabs.SelectedIndex = Index;
    }
    private void Previous_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Mirror of Next_Click, walking backwards and never going below index 0.
      int Index = Tabs.SelectedIndex - 1;
      while (Index >= 0 && Tabs.Items[Index] is System.Windows.UIElement Element && Element.Visibility != System.Windows.Visibility.Visible)
        Index--;
      if (Index >= 0 && ((System.Windows.UIElement)Tabs.Items[Index]).Visibility == System.Windows.Visibility.Visible)
        Tabs.SelectedIndex = Index;
    }

    private void SetTutorial(Tutorials tutorial)
    {
      // Each tutorial is mapped to its tab items, matched against Tabs by Name; a tutorial missing
      // from this map would make pages[tutorial] throw KeyNotFoundException.
      var pages = new Dictionary<Tutorials, List<TabItem>>
      {
          { Tutorials.BusinessRule, new List<TabItem>{ TabBR01, TabBR02, TabBR03, TabBR04 }},
          { Tutorials.FirstNormalUser, new List<TabItem>{ TabSecureMessage, TabDataLeak, TabAttachment, TabAdditionalFeatures }},
          { Tutorials.IncomingMessage, new List<TabItem>{ TabIncoming01, TabIncoming02, TabIncoming03, TabIncoming04, TabIncoming05 }},
          { Tutorials.Message, new List<TabItem>{ TabMessage01, TabMessage02, TabMessage03, TabMessage04 }},
          { Tutorials.SecondFactor, new List<TabItem>{ Tab2FA01, Tab2FA02, Tab2FA03, Tab2FA04, Tab2FA05 }}
      };
      // Tabs to drop are collected first and removed afterwards, since removing from Tabs.Items
      // inside the foreach would break the enumeration.
      var hide = new List<TabItem>();
      foreach (TabItem tab in Tabs.Items)
        if (!pages[tutorial].Any(r => r.Name == tab.Name))
          hide.Add(tab);
      hide.Map(Tabs.Items.Remove);
    }

    private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      HandleButtonDisplay();
    }

    private void TutorialWizard_Closed(object sender, System.EventArgs e)
    {
      OneWizardAlreadyOpen = false;    
    }
  }
}
