/*
 * Credentials form bound to a BIConnectionViewModel_New. On Loaded it calls the view model's
 * BIConnectionView_Loaded. When the watermark text box gains focus, it runs API version detection
 * if no REST API version is known. Password edits are copied by hand into BIConnection.Password.
 * The DataContextChanged handler only checks the DataContext type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for TableauCredentials.xaml
    /// </summary>
    public partial class TableauCredentials : UserControl
    {
        public TableauCredentials()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(Event_DataContextChanged);
        }

        /// <summary>
        /// Runs on every Loaded event, so the view model hook fires again each time the control is
        /// reattached; other DataContext types are skipped.
        /// </summary>
        private void TableauCredentials_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New ViewModel = (BIConnectionViewModel_New)this.DataContext;
                ViewModel.BIConnectionView_Loaded();
            }
        }

        void Event_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New ViewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }

        private void RadWatermarkTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.DataContext != null && this.DataContext is BIConnectionViewModel_New)
                {
                    BIConnectionViewModel_New ViewModel = (BIConnectionViewModel_New)this.DataContext;
                    // Detection runs when no version is selected or the selected one has an empty
                    // RestApi; until one is filled, each focus runs it again.
                    if (ViewModel.SelectedApiVersion == null || (ViewModel.SelectedApiVersion != null && string.IsNullOrEmpty(ViewModel.SelectedApiVersion.RestApi)))
                    {
                        // The command receives null as its parameter.
                        ViewModel.DetectApiVersionCommand.Execute(null);
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors from detection go straight to the user as a message box with the
                // exception text.
                MessageBox.Show(ex.Message);
            }
            
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).BIConnection.Password = ((PasswordBox)sender).Password;
        }
    }
}
