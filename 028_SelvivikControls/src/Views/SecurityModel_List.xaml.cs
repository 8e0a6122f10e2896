/*
 * Code-behind for a grid listing Power BI security models from a SecurityModel_ViewModel. Menu
 * clicks pass the clicked item's CommandParameter, as text, to AddNewBISecurityModelCommand. The
 * search box replaces the view model's SecurityPowerbiCollection with a filtered copy of the
 * shared TreeModelData collection. Grouping by the software-type column is refused with an alert.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Selvivik.Entities;
using Selvivik.Controls.ViewModel;
using Selvivik.Data;
using Selvivik.Common.Logging;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common;
using Telerik.Windows;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.Controls.Views
{
    public partial class SecurityModel_List : UserControl, IView
    {
        public SecurityModel_List()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exceptions from the casts or the command are logged and not rethrown.
        /// </summary>
        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                ((SecurityModel_ViewModel)DataContext).AddNewBISecurityModelCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception ep)
            {
                Logger4Net.WriteException(ep);
            }
        }

        /// <summary>
        /// Runs the same command as BIItem_Click but without the try/catch, so any exception here
        /// propagates.
        /// </summary>
        private void AddNewBIConnectionCommandClick(object sender, RadRoutedEventArgs e)
        {
            ((SecurityModel_ViewModel)DataContext).AddNewBISecurityModelCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
        }

        /// <summary>
        /// Filtering always starts from TreeModelData.Instance.SecurityPowerbiCollection, not from
        /// the view model's current list, so each keystroke sees the full set. Matching is on
        /// ModelName only, with both sides lowercased.
        /// </summary>
        private void searchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            SecurityModel_ViewModel vm = (SecurityModel_ViewModel)DataContext;
            if(vm != null)
            {
                RadWatermarkTextBox rwt = ((RadWatermarkTextBox)sender);
                if (!string.IsNullOrEmpty(rwt.CurrentText))
                {
                    vm.SecurityPowerbiCollection = new RLS_PowerBI_ModelCollection(TreeModelData.Instance.SecurityPowerbiCollection.Where(a =>  a.ModelName.ToLower().Contains(rwt.CurrentText.ToLower())));
                }
                else
                {
                    // Empty text assigns the shared collection instance itself rather than a copy.
                    vm.SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
                }
            }
        }
        /// <summary>
        /// Only adding a group on the column bound to BI_Type.softwareType is blocked; other
        /// columns group normally.
        /// </summary>
        private void grid_TPS_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            if (e.Action == GroupingEventAction.Place)
            {
                string path = ((e.GroupDescriptor as ColumnGroupDescriptor).Column as GridViewDataColumn).DataMemberBinding.Path.Path.ToString();
                if (path == "[BI_Type.softwareType]")
                {
                    // Cancel stops the grouping. The alert is dispatched with the main window as
                    // owner and a message looked up by code.
                    e.Cancel = true;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(
                    new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    });
                }
            }
        }

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                return (IViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Replaces any existing DataContext with a new view model.
        /// </summary>
        public void InitializeViewSource()
        {
            this.DataContext = new SecurityModel_ViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        #endregion

    }
}
