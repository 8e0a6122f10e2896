/*
 * Keeps the state behind a WPF browser control: the committed address the browser shows, the text
 * being edited in the address box, the page title and the browser instance. GoCommand commits the
 * edited text by copying it into BrowserAddress. The view model also listens to its own
 * PropertyChanged, so every change of BrowserAddress is copied back into EditableAddress. After
 * each navigation the two addresses are equal, while only EditableAddress changes as the user
 * types.
 */
using CefSharp;
using CefSharp.Wpf;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.Browser.ViewModels
{
    public class CefBrowserControlViewModel : ViewModelBase
    {
        private string _browserAddress;
        private string _editableAddress;
        private string outputMessage;
        private string statusMessage;
        private string title;
        private IWpfWebBrowser webBrowser;
        private object evaluateJavaScriptResult;

        public string BrowserAddress
        {
            get { return _browserAddress; }
            set
            {
                _browserAddress = value;
                OnPropertyChanged(() => BrowserAddress);
            }
        }

        public string EditableAddress
        {
            get { return _editableAddress; }
            set
            {
                _editableAddress = value;
                OnPropertyChanged(() => EditableAddress);
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter and the StatusMessage setter only store the
        /// value and raise no change notification.
        /// </summary>
        public string OutputMessage
        {
            get { return outputMessage; }
            set
            {
                outputMessage = value;
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(() => Title);
            }
        }

        public IWpfWebBrowser WebBrowser
        {
            get { return webBrowser; }
            set
            {
                webBrowser = value;
                OnPropertyChanged(() => WebBrowser);
            }
        }

        public object EvaluateJavaScriptResult
        {
            get { return evaluateJavaScriptResult; }
            set
            {
                evaluateJavaScriptResult = value;
                OnPropertyChanged(() => EvaluateJavaScriptResult);
            }
        }

        public ICommand GoCommand { get; private set; }
        public ICommand CaptureCommand { get; private set; }

        public CefBrowserControlViewModel()
        {
            // The can-execute check reads BrowserAddress, the committed address, rather than the
            // text being edited.
            GoCommand = new DelegateCommand(Go, () => !string.IsNullOrWhiteSpace(BrowserAddress));
            CaptureCommand = new DelegateCommand(CapturePrompts);
            // This subscription drives the address sync done in
            // ReportBrowserViewModel_PropertyChanged.
            PropertyChanged += ReportBrowserViewModel_PropertyChanged;
        }

        private void CapturePrompts()
        {
        }

        private void Go()
        {
            // Setting BrowserAddress raises PropertyChanged, and the handler writes it back into
            // EditableAddress, so typing a.com and running Go leaves both properties at a.com.
            BrowserAddress = EditableAddress;
            Keyboard.ClearFocus();
        }

        private void ReportBrowserViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The case labels must match the names the OnPropertyChanged lambdas produce, so
            // renaming a property means updating its string here.
            switch (e.PropertyName)
            {
                case "BrowserAddress":
                    EditableAddress = BrowserAddress;
                    break;
                case "WebBrowser":
                    break;
                default:
                    break;
            }
        }
    }
}
