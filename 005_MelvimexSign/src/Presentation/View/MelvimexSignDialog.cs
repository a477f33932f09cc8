using System;
using System.ComponentModel;
using System.Windows;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Sign.Presentation.Controller.Contracts;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Melvimex.Sign.Presentation.View
{
    /// <summary>
    /// Window showing a page of the Sign web app. The page's messages go to the controller, and every
    /// close, by the user or by the controller, is handed to the controller once.
    /// </summary>
    public class MelvimexSignDialog : Window
    {
        private readonly IDialogController _controller;
        private readonly Uri _uri;
        private readonly WebView2 _webView = new WebView2();
        private bool _closingHandled;

        public MelvimexSignDialog(IDialogController controller, Uri uri)
        {
            _controller = controller;
            _uri = uri;

            Width = 1000;
            Height = 750;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = _webView;

            Loaded += OnLoaded;
        }

        /// <summary>
        /// Sends a JSON message to the page.
        /// </summary>
        public void PostMessage(string messageAsJson)
        {
            _webView.CoreWebView2?.PostWebMessageAsJson(messageAsJson);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Sign pages keep their own cache folder, which the settings clear on a language change.
                var environment = await CoreWebView2Environment.CreateAsync(null, MelvimexCore.Get<IPathProvider>().SignWebViewCachePath);
                await _webView.EnsureCoreWebView2Async(environment);
                _webView.CoreWebView2.WebMessageReceived += OnWebMessageReceived;
                _webView.CoreWebView2.Navigate(_uri.AbsoluteUri);
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception);
            }
        }

        private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            _controller.HandleWebMessage(this, e.WebMessageAsJson);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_closingHandled)
            {
                // The controller decides what happens on close and closes the window itself, after
                // this close has been given up.
                _closingHandled = true;
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(() => _controller.HandleClosing(this)));
                return;
            }

            base.OnClosing(e);
        }
    }
}
