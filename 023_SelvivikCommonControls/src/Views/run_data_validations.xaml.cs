/*
 * Shows the results of data validations for one source table. The constructor stores the table
 * name and Compid first, because InitializeViewSource builds the Run_validation_ViewModel from
 * them. It then passes the progress step and starts loading through OnViewModelLoaded. A hyperlink
 * click shows the text in its Tag as a query in a dialog.
 */
using System;
using System.Windows.Controls;
using System.Security.Permissions;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Telerik.Windows.Controls.GridView;
using System.Windows.Documents;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for run_data_validations.xaml
    /// </summary>
    public partial class Run_Data_validations : UserControl, IView
    {
        
        public Run_Data_validations(ProgressBarItem step, string source_tab_Name,string Compid)
        {
            // These two values must be set before InitializeViewSource, or the view model is built
            // with nulls.
            tablename = source_tab_Name;
            this.Compid = Compid;
            this.InitializeComponent();
            this.InitializeViewSource();
            this.SetCurrentStep(step);
            Load_results();
           
        }
        void Load_results()
        {
            // Relies on InitializeViewSource having set the DataContext; otherwise the cast result
            // is null and the call throws.
            Run_validation_ViewModel vsVM = (Run_validation_ViewModel)DataSource;
            vsVM.OnViewModelLoaded();

        }

        private string _tablename;
        public string tablename
        {
            get { return _tablename; }
            set { _tablename = value; }
        }

        private string _Compid;
        public string Compid
        {
            get { return _Compid; }
            set { _Compid = value; }
        }
        public Selvivik.Entities.IViewModel DataSource
        {
            get
            {
                // Gives null when the DataContext is missing or is not an IViewModel.
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                else { return null; }

            }
            set
            {
                this.DataContext = value;
            }
        }
        public void InitializeViewSource()
        {
            Run_validation_ViewModel vsVM = new Run_validation_ViewModel(tablename,Compid);
            DataSource = vsVM;
        }
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // Passes the step only when a data source exists.
            if (this.DataSource != null && this.DataSource != null)
            {
                Run_validation_ViewModel vsVM = (Run_validation_ViewModel)DataSource;
                vsVM.CurrentStep_Mapping = currentStep;
            }
        }

       

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

       
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink h = sender as Hyperlink;
            
            // Convert.ToString turns a null Tag into an empty string, so a missing Tag takes the
            // "Query Not Generated" branch.
            string tagText= Convert.ToString(h.Tag);

            if (string.IsNullOrEmpty(tagText))
            {
                MessageBox.Show("Query Not Generated");
            }
            else
            {
                // A non-empty Tag is shown as wrapped text, at most 350 pixels wide, in a dialog
                // owned by the main window.
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Query",
                    Content = new TextBlock()
                    {
                        Text = tagText,
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap
                    },
                    Owner = Application.Current.MainWindow
                });
            }
               
            
        }
    }
}
