/*
 * Shows a collection of TableauParameter items in a dialog owned by the main window, bound to a
 * ParametersControlViewModel that also holds the BI connection and report URL. IsReadOnly switches
 * the dialog to viewer mode, where both buttons close it at once without confirmation. In edit
 * mode, a confirmed save sets DialogResult to true, and a confirmed cancel closes it without
 * setting DialogResult. RadComboBox_Loaded preselects each combo's item whose formatted value
 * matches the DataValue in its Tag. GetParametersCollection returns the view model's collection to
 * the caller.
 */
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Controls;
using Selvivik.Common.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for TableauParametersWindow.xaml
    /// </summary>
    public partial class TableauParametersWindow : RadWindow
    {
        /// <summary>
        /// cotnruct the window with the parameters collection
        /// </summary>
        /// <param name="parameters"></param>
        public TableauParametersWindow(Collection<TableauParameter> parameters, BIModel biConnection, string reportUrl)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            ParametersControlViewModel paramsModel = new ParametersControlViewModel( parameters);
            // The BI connection and report URL are stored on the view model so its bindings and
            // logic can reach them.
            paramsModel.BIConnection = biConnection;
            paramsModel.ReportUrl = reportUrl;
            this.DataContext = paramsModel;
        }

        /// <summary>
        /// returns whether the window is readonly or not
        /// </summary>
        public bool IsReadOnly
        {
            // Both accessors assume DataContext is still the ParametersControlViewModel set in the
            // constructor; any other value makes them throw.
            get
            {
                var paramsModel = this.DataContext as ParametersControlViewModel;
                return paramsModel.ReadOnly;
            }
            set
            {
                var paramsModel = this.DataContext as ParametersControlViewModel;
                // The header changes only when the value is true; setting it back to false keeps
                // the viewer header.
                if (value)
                {
                    this.Header = "Tableau Parameters Viewer";
                }
                paramsModel.ReadOnly = value;

            }
        }

        /// <summary>
        /// on save of the window
        /// </summary>

        private void btnSaveParametersChanges_Click(object sender, RoutedEventArgs e)
        {
            // close in the readonly mode
            if (IsReadOnly)
            {
                this.Close();
                return;
            }
            
            bool confirmedToSave = RadWindowConfirmation.Confirm(string.Format("Do you want to save all the changes to the Parameters(s) ?", Environment.NewLine));
            if (confirmedToSave)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// on cancel of the window
        /// </summary>

        private void btnCancelFilterChanges_Click(object sender, RoutedEventArgs e)
        {
            // close in the readonly mode
            if (IsReadOnly)
            {
                this.Close();
                return;
            }


            var confirmToCancel = RadWindowConfirmation.Confirm(string.Format("Do you want to discard all the Parameters(s) changes ?", Environment.NewLine));
            if (confirmToCancel)
            {
                this.Close();
            }
        }

        /// <summary>
        /// returns the parameters collection from the window
        /// </summary>

        public ObservableCollection<TableauParameter> GetParametersCollection()
        {
            // Returns null when the data context is not a ParametersControlViewModel.
            var vmodel = this.DataContext as ParametersControlViewModel;
            if (vmodel == null)
                return null;

            return vmodel.ParametersCollection;
        }

        /// <summary>
        /// on combo box loaded
        /// </summary>

        private void RadComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                RadComboBox combo = sender as RadComboBox;
                var selectedItem = combo.SelectedItem;
                var dv = combo.Tag as DataValue;
                // The loop does not stop at the first match, so the last matching item wins: with
                // items "A" and "a" and a Tag of "a", index 1 is selected. If nothing matches, the
                // selection stays as it was. Two null formatted values count as a match.
                if (dv != null)
                {
                    for (int i = 0; i < combo.Items.Count; i++)
                    {
                        var dv2 = combo.Items[i] as DataValue;
                        if (string.Equals(dv.formattedValue?.ToString(), dv2.formattedValue?.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            combo.SelectedIndex = i;
                        }
                    }
                }
                else
                {
                    // A combo with no DataValue in its Tag selects its first item.
                    combo.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
           
        }
    }
}
