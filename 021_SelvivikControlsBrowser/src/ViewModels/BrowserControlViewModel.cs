/*
 * Holds the state and commands behind an embedded Chromium browser view: the committed address, an
 * editable copy of it, the latest console and status messages, and the result of evaluated script.
 * The constructor subscribes to its own PropertyChanged. Committing WebAddress refreshes the
 * editable copy, and assigning a non-null WebBrowser attaches console, status, load-error and
 * frame-load handlers. Those handlers feed the message properties, replace failed main-frame loads
 * with an error page and move focus into the browser. Commands are built on first access and route
 * either to address actions or to script actions on the assigned WebBrowser; if a script action
 * throws, for example while no browser is set, the exception text lands in
 * EvaluateJavaScriptResult.
 */
using CefSharp;
using CefSharp.Wpf;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Entities;
using System;
using System.Diagnostics;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.Browser.ViewModels
{
    public class BrowserControlViewModel : ViewModelBase, IViewModel
    {
        public BrowserControlViewModel(string address)
        {
            this.WebAddress = address;
            // The WebAddress setter above raises its notification before the handler below is
            // attached, so the editable copy has to be set explicitly here.
            this.EditableWebAddress = this.WebAddress;

            // Dispatches on property-name strings, so renaming WebAddress or WebBrowser without
            // updating these literals silently stops the syncing and handler attachment.
            this.PropertyChanged += async (sender, e) =>
            {
                if (e.PropertyName == "WebAddress")
                {
                    this.EditableWebAddress = this.WebAddress;
                }

                if (e.PropertyName == "WebBrowser")
                {
                    if (this.WebBrowser != null)
                    {
                        // Attach handlers here
                        this.WebBrowser.ConsoleMessage += new System.EventHandler<ConsoleMessageEventArgs>(OnWebBrowserConsoleMessage);
                        this.WebBrowser.StatusMessage += new System.EventHandler<StatusMessageEventArgs>(OnWebBrowserStatusMessage);
                        this.WebBrowser.LoadError += new System.EventHandler<LoadErrorEventArgs>(OnWebBrowserLoadError);

                        // FrameLoadEnd fires once per frame, subframes included, and not on the
                        // WPF UI thread, so focus is queued onto the browser's Dispatcher instead
                        // of being set directly.
                        this.WebBrowser.FrameLoadEnd += (s, args) =>
                        {
                            if (s is ChromiumWebBrowser browser)
                            {
                                // Don't access properties off of ChromiumWebBrowser unless you verify that it has not already been disposed in the CefSharp.Wpf.HwndHost._Dispose() event.
                                if (!browser.IsDisposed)
                                {
                                    var uiFocusAction = new Action(() => browser.Focus());

                                    browser.Dispatcher.BeginInvoke(uiFocusAction);
                                }
                            }
                        };

                        this.WebBrowser.LoadingStateChanged += (s, args) =>
                        {
                        };
                    }
                }
            };
        }

        private IWebBrowser _webBrowser;
        public IWebBrowser WebBrowser
        {
            get
            {
                return this._webBrowser;
            }
            set
            {
                this._webBrowser = value;

                if (this._webBrowser != null)
                {
                    this.WebBrowser.LoadingStateChanged += (object e, LoadingStateChangedEventArgs args) =>
                    {
                    };
                }

                // Raising this notification is what makes the constructor's handler attach the
                // browser events; a null assignment also raises it but attaches nothing.
                this.OnPropertyChanged(() => this.WebBrowser);
            }
        }

        private string _webAddress;
        public string WebAddress
        {
            get
            {
                return this._webAddress;
            }
            set
            {
                this._webAddress = value;
                // Every assignment notifies, even with an unchanged value, and the constructor's
                // handler then resets EditableWebAddress to it, discarding any uncommitted edit.
                this.OnPropertyChanged(()=>this.WebAddress);
            }
        }

        private string _editableWebAddress;
        public string EditableWebAddress
        {
            get
            {
                return this._editableWebAddress;
            }
            set
            {
                this._editableWebAddress = value;
                this.OnPropertyChanged(()=>this.EditableWebAddress);
            }
        }

        private string _consoleMessage;
        public string ConsoleMessage
        {
            get
            {
                return this._consoleMessage;
            }
            set
            {
                this._consoleMessage = value;
                // Debug.WriteLine is compiled only into DEBUG builds, so release builds just store
                // the message and notify.
                Debug.WriteLine("_consoleMessage:::" + _consoleMessage);
                this.OnPropertyChanged(()=>this.ConsoleMessage);
            }
        }

        private string _statusMessage;
        public string StatusMessage
        {
            get
            {
                return this._statusMessage;
            }
            set
            {
                this._statusMessage = value;
                this.OnPropertyChanged(()=>this.StatusMessage);
            }
        }

        private object _evaluateJavaScriptResult;
        public object EvaluateJavaScriptResult
        {
            get
            {
                return this._evaluateJavaScriptResult;
            }
            set
            {
                this._evaluateJavaScriptResult = value;
                this.OnPropertyChanged(()=>this.EvaluateJavaScriptResult);
            }
        }

        private void OnWebBrowserLoadError(object sender, LoadErrorEventArgs args)
        {
            // The error page goes to the browser held in the field, not to the sender of the
            // event.
            var browser = this._webBrowser;
            if (args.ErrorCode == CefErrorCode.Aborted)
            {
                return;
                //Don't display an error for downloaded files where the user aborted the download.
            }

            // A failed subframe leaves the main page as it is.
            if (args.Frame != null && !args.Frame.IsMain)
            {
                return;
            }

            // The failed URL and error text are HTML-encoded so characters like < or & show as
            // text, while the error code prints by its enum name, e.g. "(NameNotResolved)".
            var errorHtml = "<html><body><h2>" +
                            "Failed to load URL " + System.Net.WebUtility.HtmlEncode(args.FailedUrl) +
                            " with error " + System.Net.WebUtility.HtmlEncode(args.ErrorText) +
                            " (" + args.ErrorCode +
                            ").</h2></body></html>";

            // Passing FailedUrl as the page address keeps the failed address as the browser's
            // current address while the error page is shown.
            browser.LoadHtml(errorHtml, args.FailedUrl);
        }

        /// <summary>
        /// Only the latest console message is kept: each new one overwrites the previous one and
        /// raises a change notification.
        /// </summary>
        private void OnWebBrowserConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            this.ConsoleMessage = e.Message;
        }

        private void OnWebBrowserStatusMessage(object sender, StatusMessageEventArgs e)
        {
            this.StatusMessage = e.Value;
        }

        #region DelegateCommand

        private DelegateCommand _goCommand;
        /// <summary>
        /// Each command is created on the first get and cached, so bindings and callers always
        /// receive the same instance.
        /// </summary>
        public DelegateCommand GoCommand
        {
            get
            {
                if(this._goCommand == null)
                {
                    this._goCommand = new DelegateCommand(this.GoAction);
                }

                return this._goCommand;
            }
        }

        private DelegateCommand _homeCommand;
        public DelegateCommand HomeCommand
        {
            get
            {
                if (this._homeCommand == null)
                {
                    this._homeCommand = new DelegateCommand(this.HomeAction);
                }

                return this._homeCommand;
            }
        }

        private DelegateCommand<string> _executeJavaScriptCommand;
        public DelegateCommand<string> ExecuteJavaScriptCommand
        {
            get
            {
                if (this._executeJavaScriptCommand == null)
                {
                    this._executeJavaScriptCommand = new DelegateCommand<string>(this.ExecuteJavaScriptAction);
                }

                return this._executeJavaScriptCommand;
            }
        }

        private DelegateCommand<string> _evaluateJavaScriptCommand;
        public DelegateCommand<string> EvaluateJavaScriptCommand
        {
            get
            {
                if (this._evaluateJavaScriptCommand == null)
                {
                    this._evaluateJavaScriptCommand = new DelegateCommand<string>(this.EvaluateJavaScriptAction);
                }

                return this._evaluateJavaScriptCommand;
            }
        }

        private DelegateCommand<string> _executeScriptCommand;
        public DelegateCommand<string> ExecuteScriptCommand
        {
            get
            {
                if (this._executeScriptCommand == null)
                {
                    this._executeScriptCommand = new DelegateCommand<string>(this.ExecuteScriptAction);
                }

                return this._executeScriptCommand;
            }
        }

        private void GoAction()
        {
            // Committing raises WebAddress's notification, which copies the same value back into
            // EditableWebAddress; keyboard focus is then cleared from whichever element holds it.
            this.WebAddress = this.EditableWebAddress;
            System.Windows.Input.Keyboard.ClearFocus();
        }

        private void HomeAction()
        {
            // Assignment runs right to left: WebAddress is set first and its notification already
            // syncs EditableWebAddress, so the outer assignment writes the same value a second
            // time.
            this.EditableWebAddress = this.WebAddress = "www.google.com";
        }

        public async void EvaluateJavaScriptAction(string script)
        {
            try
            {
                // Awaits the script's value; when the script evaluates to a function, the result
                // arrives as an IJavascriptCallback.
                JavascriptResponse response = await this.WebBrowser.EvaluateScriptAsync(script);

                if (response.Success && response.Result is IJavascriptCallback)
                {
                    // The callback is invoked with the script string itself as its single
                    // argument, and its response replaces the first one.
                    var ajaxResponse = await ((IJavascriptCallback)response.Result).ExecuteAsync(script);
                    response = ajaxResponse;
                }

                // On failure the error message is shown; on success the result is shown, or the
                // string "null" when there is none, e.g. evaluating "1+1" yields 2.
                this.EvaluateJavaScriptResult = (!response.Success ? response.Message : (response.Result ?? "null"));
            }
            catch (Exception e)
            {
                this.EvaluateJavaScriptResult = e.Message;
            }
        }

        private async void ExecuteScriptAction(string script)
        {
            try
            {
                var browser = this.WebBrowser.GetBrowserHost();
                browser.SendKeyEvent(new KeyEvent
                {
                    FocusOnEditableField = true,
                    WindowsKeyCode = 32,
                    Type = KeyEventType.KeyDown
                });
                // Blocks the calling thread for 100 ms between the two key events.
                System.Threading.Thread.Sleep(100);
                browser.SendKeyEvent(new KeyEvent
                {
                    FocusOnEditableField = true,
                    WindowsKeyCode = 8,
                    Type = KeyEventType.KeyDown
                });
            }
            catch (Exception e)
            {
                this.EvaluateJavaScriptResult = e.Message;
            }
        }

        public void ExecuteJavaScriptAction(string script)
        {
            try
            {
                // Starts the script without waiting for it or reading a result, so only exceptions
                // thrown while starting it reach the catch below.
                this.WebBrowser.ExecuteScriptAsync(script);
            }
            catch (Exception e)
            {
                this.EvaluateJavaScriptResult = e.Message;
            }
        }

        #endregion

        #region IViewModel

        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }
        #endregion


    }
}
