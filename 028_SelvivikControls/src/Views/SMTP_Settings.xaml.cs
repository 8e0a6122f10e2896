/*
 * Binds to the shared TreeModelData.Instance.SMTPSettings model, so edits go straight into that
 * object. Save_Click checks the fields, then stores them through DBManager for the selected
 * repository. The model's Id decides between insert and update. Every outcome, including the
 * validation failures and database errors, is reported through the model's Message and
 * MessageBrush rather than in a dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Admin page "SMTP Settings": edits the repository's mail server settings (TreeModelData.SMTPSettings)
    /// and stores them, inserting the first time and updating afterwards.
    /// </summary>
    public partial class SMTP_Settings : UserControl, IView
    {
        public SMTP_Settings()
        {
            InitializeComponent();
            DataContext = TreeModelData.Instance.SMTPSettings;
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

        private SMTPSettingsModel Model
        {
            // This assumes DataContext is still the SMTPSettingsModel set in the constructor. If
            // DataSource has assigned any other object, the cast throws InvalidCastException.
            get { return (SMTPSettingsModel)DataContext; }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // One handler serves both password boxes, and the sender decides which field receives
            // the text.
            if (sender == password)
                Model.Password = password.Password;
            else
                Model.ConfirmPassword = confirmPassword.Password;
        }

        /// <summary>
        /// The port and timeout must be numbers and both passwords must match; otherwise nothing is stored.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SMTPSettingsModel model = Model;
            int number;
            // The parsed value in number is thrown away, because only parseability is tested. A
            // port of "25" passes, while "25a" or an empty timeout stops the save.
            if (string.IsNullOrWhiteSpace(model.SMTPServer) || !int.TryParse(model.Port, out number) || !int.TryParse(model.Timeout, out number))
            {
                ShowMessage("Enter the SMTP server, and numbers for the port and timeout.", Brushes.Red);
                return;
            }
            if (!model.comparePasswords())
            {
                ShowMessage("The passwords do not match.", Brushes.Red);
                return;
            }
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                model.UpdatedBy = GlobalSharedData.Instance.LoginUserName;
                // An Id of 0 means the settings were never stored. The insert returns the new id,
                // which is written back to the model so the next Save takes the update branch.
                if (model.Id == 0)
                {
                    // CreatedBy is set only on insert, while UpdatedBy is refreshed on both paths.
                    model.CreatedBy = GlobalSharedData.Instance.LoginUserName;
                    model.Id = DBManager.InsertSmtpSettings(repository, model);
                }
                else
                {
                    DBManager.UpdateSmtpSettings(repository, model);
                }
                ShowMessage("SMTP settings saved.", Brushes.Blue);
            }
            catch (Exception ex)
            {
                // Nothing is rolled back, and the model keeps the values the user typed so they
                // can try again.
                Logger4Net.WriteException(ex);
                ShowMessage(ex.Message, Brushes.Red);
            }
        }

        private void ShowMessage(string message, Brush brush)
        {
            Model.MessageBrush = brush;
            Model.Message = message;
        }
    }
}
