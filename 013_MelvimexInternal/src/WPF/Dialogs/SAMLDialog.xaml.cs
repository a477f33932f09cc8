/*
 * Hosts a browser for SAML sign-in and captures the code that the identity provider passes back in
 * a redirect URL. The constructor uses a WebView2 control when the registry check reports Edge
 * support, and the legacy WebBrowser otherwise. Either way the control goes into row 1 of
 * BrowserGrid, a navigation handler is attached, and the start URL is loaded. When a navigation
 * targets the web app's "login/sso/" path, the rest of that URL becomes Token, the navigation is
 * cancelled and the dialog closes. A delayed ShowWhenNotDone then closes a silent dialog that got
 * no code, or repositions a visible one.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using Microsoft.Extensions.Options;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Manager;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Configuration;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using IDataObject = System.Windows.IDataObject;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Provides a dialog, which is showing a webbrowser control and can be used for SAML authentication.
    /// </summary>
    public partial class SAMLDialog : MelvimexDialogBase
    {
        private readonly double _oldHeight;
        private readonly bool _silent;
        private readonly string _url;
        private bool _done;
        private readonly string _email;
        private HwndHost _browser;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int lpdwBufferLength);

        public string Token { get; private set; }
        public string NotificationForEmail => string.Format(ResourceProvider.GetString("melvimexSAMLDialogDisplayEmailForLogin_Text"), _email);

        private static IOptionsMonitor<SystemConfiguration> SystemConfiguration => MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SAMLDialog"/> class.
        /// </summary>
        /// <param name="url">The URL, which needs to be shown in the dialog.</param>
        /// <param name="silent">Whether or not the dialog needs to be visible.</param>
        public SAMLDialog(string url, bool silent, string email)
        {
            try
            {
                _url = url;
                _silent = silent;
                _email = email;
                // The height read here, before InitializeComponent, is the value ShowWhenNotDone
                // restores when the dialog has to be shown.
                _oldHeight = Height;
                MinHeight = 0;

                InitializeComponent();
                BringToCenter();

                MelvimexCore.Get<ILogger>().LogMessage($"SAMLDialog initialized. Navigating to {url}", ELogLevel.Info);
        
                if (RegistryManager.IsEdgeEngineSupported())
                {
                    InitializeEdgeWebView();
                    // NavigateWithEdge is async and not awaited, so the constructor returns while
                    // the WebView2 environment is still being created. Failures inside it are
                    // logged there rather than reaching the catch below.
                    NavigateWithEdge(_url);
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogMessage("Using IEEngine as Edge does not seem to be supported", ELogLevel.Warning);
                    InitializeIEWebview();
                    NavigateWithIE(_url);
                }
            }
            catch (Exception exception)
            {
                // Any failure during setup is logged and swallowed, so the dialog still exists and
                // Token stays null.
                MelvimexCore.Get<ILogger>().LogException(exception);
            }
        }

        private void InitializeIEWebview()
        {
            _browser = new WebBrowser
            {
                Name = "browser"
            };

            // Row 1 of BrowserGrid is where the XAML layout expects the browser; both engines use
            // it.
            _browser.SetValue(Grid.RowProperty, 1);
            BrowserGrid.Children.Add(_browser);
        }

        private void NavigateWithIE(string url)
        {
            var webbrowser = ((WebBrowser) _browser);

            webbrowser.Navigating += Browser_Navigating;
            webbrowser.Navigate(url);

            MelvimexCore.Get<ILogger>().LogMessage($"Navigated to {url}. Bringing the window to front", ELogLevel.Info);
            BringToFront(false);

            // A silent dialog waits longer, six seconds instead of three, before giving up and
            // closing.
            var delay = _silent ? TimeSpan.FromSeconds(6) : TimeSpan.FromSeconds(3);

            MelvimexCore.Get<ILogger>().LogMessage($"Executing ShowWhenNotDone() after a delay of {delay.TotalSeconds} seconds.", ELogLevel.Info);
            TimerUtils.DelayedStartSyncContext(delay, ShowWhenNotDone);
        }

        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // The base path is rebuilt on every navigation from the current configuration value,
            // so a configuration change applies to the next redirect.
            var basePath = SystemConfiguration.CurrentValue.MelvimexWebApp + "login/sso/";

            // Check if URL is inside the accepted result
            if (e.Uri.ToString().Contains(basePath))
            {
                _done = true;
                // Everything after the first occurrence of the base path, including any query
                // string, becomes the token. Example: a base path B and a URL B + "abc?x=1" yield
                // "abc?x=1".
                var indexCodeStart = e.Uri.ToString().IndexOf(basePath) + basePath.Length;
                var code = e.Uri.ToString().Substring(indexCodeStart);

                // Cancelling stops the browser from loading the SSO page. Token is set before
                // Close so the caller can read it once the dialog returns.
                e.Cancel = true;
                Token = code;

                MelvimexCore.Get<ILogger>().LogMessage($"SAML key code successfully retrieved from '{basePath}'. ", ELogLevel.Info);
                Close();
            }
        }

        private void InitializeEdgeWebView()
        {
            _browser = new WebView2
            {
                Name = "browser"
            };
            _browser.SetValue(Grid.RowProperty, 1);
            BrowserGrid.Children.Add(_browser);
        }

        private async Task NavigateWithEdge(string url)
        {
            // If the URL cannot be parsed, the method returns without navigating and without
            // scheduling ShowWhenNotDone.
            var success = Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uri);

            if (!success)
            {
                return;
            }

            try
            {
                var webview = ((WebView2) _browser);
                var userDataFolder = MelvimexCore.Get<IPathProvider>().WebViewCachePath;
                // The cache folder from IPathProvider holds the WebView2 profile. The SSO option
                // lets WebView2 sign in with the operating system's primary account.
                var option =  new CoreWebView2EnvironmentOptions() {AllowSingleSignOnUsingOSPrimaryAccount = true };
                var webview2Environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, option);
                // CoreWebView2 is only available after this await. The handler is attached before
                // Navigate so that the very first navigation is also checked.
                await webview.EnsureCoreWebView2Async(webview2Environment);
                webview.NavigationStarting += Browser_NavigationStarting;
                webview.CoreWebView2.Navigate(uri.AbsoluteUri);
            }
            catch (Exception exception)
            {
                // When WebView2 setup fails, nothing further is scheduled, so the dialog is
                // neither shown by ShowWhenNotDone nor closed by it.
                MelvimexCore.Get<ILogger>().LogException(exception);
                return;
            }

            MelvimexCore.Get<ILogger>().LogMessage($"Navigated to {url}. Bringing the window to front", ELogLevel.Info);
            BringToFront(false);
            
            var delay = _silent ? TimeSpan.FromSeconds(6) : TimeSpan.FromSeconds(3);

            MelvimexCore.Get<ILogger>().LogMessage($"Executing ShowWhenNotDone() after a delay of {delay.TotalSeconds} seconds.", ELogLevel.Info);
            TimerUtils.DelayedStartSyncContext(delay, ShowWhenNotDone, null);
        }

        private void Browser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            var basePath = SystemConfiguration.CurrentValue.MelvimexWebApp + "login/sso/";

            // The same matching is used as in the IE handler, but on the plain URI string that
            // WebView2 supplies.
            if (e.Uri.Contains(basePath))
            {
                _done = true;
                var indexCodeStart = e.Uri.IndexOf(basePath) + basePath.Length;
                var code = e.Uri.Substring(indexCodeStart);

                e.Cancel = true;
                Token = code;

                Close();
            }
        }

        private void ShowWhenNotDone()
        {
            // A redirect already caught by either navigation handler makes this a no-op.
            if (_done)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Returning since navigation has completed.", ELogLevel.Info);
                return;
            }

            // A silent dialog is never shown. Without a code by now, it closes and Token stays
            // null.
            if (_silent)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Closing the silent window despite navigation not being completed.", ELogLevel.Info);
                Close();
                return;
            }


            Height = _oldHeight;
            var yScreen = 0;

            try
            {
                // Multiple screens could move the window
                yScreen = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;

                // The working-area top is taken from the leftmost screen whose right edge lies
                // past the window's Left, falling back to the primary screen's top. Example:
                // screens spanning x 0–1920 and 1920–3840 with Left = 2000 leave only the second
                // screen, so its top is used.
                yScreen = System.Windows.Forms.Screen.AllScreens
                    .Where(s => s.WorkingArea.Right > Left)
                    .OrderBy(s => s.WorkingArea.Left)
                    .Select(s => s.WorkingArea.Top)
                    .DefaultIfEmpty(yScreen).First();
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception);
            }

            if (Owner != null)
            {
                Left = Owner.Left + (Owner.Width / 2) - (Width / 2);
                // The window is centred on its owner but kept at least 100 pixels below the chosen
                // screen's working-area top.
                Top = Math.Max(yScreen + 100, Owner.Top + (Owner.Height / 2) - (Height / 2));
            }

            MelvimexCore.Get<ILogger>().LogMessage("Finished setting window properties.", ELogLevel.Info);
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Whichever browser control was created is disposed.
            _browser?.Dispose();
        }

        protected override void Close_Click(object sender, RoutedEventArgs e)
        {
            // When the user closes the dialog while the account is not logged in, the account is
            // recorded as explicitly logged out.
            var account = MelvimexCore.Get<IAccountManager>().GetAccount(new EmailAddress(_email));

            if (!account.IsLoggedIn)
            {
                MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(account, true);
            }
        }
    }
}
