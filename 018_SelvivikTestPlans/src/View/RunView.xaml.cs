/*
 * Hosts the subject area run screen, backed by a RunViewModel that InitializeViewSource creates
 * and stores as the DataContext. SetCurrentStep acts further only on a client, not the server, and
 * only for a step that has no NavigateToName or is named Subject Areas. For such a step, the view
 * model first loads its settings from the step's Settings parameter and then rebuilds its subject
 * area run collection. A header check box sets or clears Is_Selected on every row of the grid, and
 * the data form keeps only three relabelled fields.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Expression.Interactivity.Core;
using Telerik.Windows.Controls;

using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Events;
using Telerik.Windows.Data;


using System.Xml.Serialization;

using System.Data;
using Selvivik.Data;

using System.Windows;
using Telerik.Windows.Controls.Data.DataForm;


using Selvivik.Common.Data;

namespace Selvivik.TestPlans.View
{
    public partial class RunView : UserControl, IView
    {
        public RunView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is missing or is not an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Fields are matched on the raw property label. Notification_Type becomes Notification
            // Type, and any property not listed here is collapsed.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                    break;
                case "EmailAddress":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                    break;
                case "Notification_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                    break;
                 default:
                    e.DataField.Visibility = System.Windows.Visibility.Collapsed;
                    break;

            }
        }

        public void InitializeViewSource()
        {
            // A new view model replaces any previous one along with its state.
            Selvivik.TestPlans.ViewModel.RunViewModel newInstance = new Selvivik.TestPlans.ViewModel.RunViewModel();

            DataSource = newInstance;
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

            // A null DataContext casts to null, and the vm check below then skips all the work.
            Selvivik.TestPlans.ViewModel.RunViewModel vm = (Selvivik.TestPlans.ViewModel.RunViewModel)this.DataContext;
            // Cast is lazy, so the rows are enumerated only inside the loops, and every grid item
            // must be a SubjectAreaRunItem.
            var lst = grid_TPS.Items.Cast<Selvivik.CommonControls.Model.SubjectArea.SubjectAreaRunItem>();
            if(vm!=null)
            {
                // The check box state decides the value written to every row. For example,
                // checking it sets Is_Selected to true on each item currently in the grid's Items.
                bool bIsChecked = ((CheckBox)sender).IsChecked.Value;
                if (bIsChecked)
                {
                    foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaRunItem run in lst)
                    {
                        run.Is_Selected = true;
                    }
                }
                else
                {
                    foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaRunItem run in lst)
                    {
                        run.Is_Selected = false;
                    }
                }
            }
        }
        
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                Selvivik.TestPlans.ViewModel.RunViewModel vm = (Selvivik.TestPlans.ViewModel.RunViewModel)DataSource;
                vm.CurrentStep = currentStep;
                // On the server the step is only recorded, so settings loading and the rebuild of
                // run items happen on clients only.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    if (vm.CurrentStep != null)
                    {

                        // A missing name is treated as the Subject Areas step. The name is trimmed
                        // before comparison, so " Subject Areas " also matches.
                        if (vm.CurrentStep.NavigateToName == null || (vm.CurrentStep.NavigateToName != null && vm.CurrentStep.NavigateToName.Trim() == "Subject Areas"))
                        {
                            // Settings are loaded first and the run collection is rebuilt after,
                            // using the string found under the ConstantNames.Settings parameter of
                            // the step.
                            vm.Settings.LoadSettings(currentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                            vm.CreateSubjectAreaRunCollection();
                        }         
                    }
                }
            }
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }
    }
}
