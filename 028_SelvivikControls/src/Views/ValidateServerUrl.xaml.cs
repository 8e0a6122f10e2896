using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Admin page "Manage Server": the URL of the program's server (LoginCredentials.Server_Url), checked
    /// by a request to it and stored in the repository, inserted the first time and updated afterwards.
    /// </summary>
    public partial class ValidateServerUrl : UserControl, IView
    {
        public ValidateServerUrl()
        {
            InitializeComponent();
            DataContext = TreeModelData.Instance.LoginCredentials;
        }

        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        /// <summary>
        /// The server answers when the request gets any HTTP response; no response (or a URL that is
        /// not absolute) means it cannot be reached.
        /// </summary>
        private void Validate_Click(object sender, RoutedEventArgs e)
        {
            Uri uri;
            if (!Uri.TryCreate(serverUrl.Text.Trim(), UriKind.Absolute, out uri))
            {
                ShowMessage("Enter a full URL, for example http://host:port/path.", Brushes.Red);
                return;
            }
            try
            {
                var request = WebRequest.Create(uri);
                request.Timeout = 10000;
                using (request.GetResponse()) { }
                ShowMessage("The server answers.", Brushes.Blue);
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Dispose();
                ShowMessage("The server answers.", Brushes.Blue);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ShowMessage("The server cannot be reached: " + ex.Message, Brushes.Red);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoginUserModel model = (LoginUserModel)DataContext;
                if (model.Server_Id == 0)
                    DBManager.SaveServerUrl(TreeModelData.Instance.SelectedRepository, model);
                else
                    DBManager.UpdateServerUrl(TreeModelData.Instance.SelectedRepository, model);
                ShowMessage("Server URL saved.", Brushes.Blue);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ShowMessage(ex.Message, Brushes.Red);
            }
        }

        private void ShowMessage(string text, Brush brush)
        {
            message.Foreground = brush;
            message.Text = text;
        }
    }
}
