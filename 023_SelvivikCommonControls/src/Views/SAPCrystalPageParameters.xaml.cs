/*
 * Edits report page parameters in a Telerik data form shown inside a RadWindow. Both buttons raise
 * an application-wide event that carries the form's ItemsSource together with Id, Plan, Model_Type
 * and Is_target, and subscribers do the actual save or refresh work. These four values are read
 * only when a button is clicked, so they must be set before then. OK closes the window afterwards,
 * while Refresh leaves it open. The field-generation handler relabels four parameter fields and
 * hides every other field.
 */
#region Using Directives

using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;

#endregion

namespace Selvivik.CommonControls.Views
{
  /// <summary>
  /// Interaction logic for SAPCrystalPageParameters.xaml
  /// </summary>
    public partial class SAPCrystalPageParameters : System.Windows.Controls.UserControl
    {
        private int _id;
        /// <summary>
        /// Stays CrystalWebi unless Model_Type is set.
        /// </summary>
        private BIModelType _Model_Type = BIModelType.CrystalWebi;
        private TestPlan _plan;
        private bool _is_target;        
        public SAPCrystalPageParameters()
        {
            InitializeComponent();
        }
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }
        public BIModelType Model_Type
        {
            get { return this._Model_Type; }
            set { this._Model_Type = value; }
        }
        public TestPlan Plan
        {
            get { return this._plan; }
            set { this._plan = value; }
        }
        public bool Is_target
        {
            get { return this._is_target; }
            set { this._is_target = value; }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadWindow win = this.ParentOfType<RadWindow>();
            try
            {
                // The sender is the data form itself, and Tag carries its items so that
                // subscribers can read the edited values.
                EventsHandler.RaiseOnPageParamtersSave(myRadDataForm, new CommonEventArgs() { Tag = myRadDataForm.ItemsSource, Id = Id, Plan = Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }            
            // The exception above is caught, so the window still closes when raising the save
            // event fails. Outside a RadWindow, the click only raises the event.
            if (win != null)
            {
                win.Owner = System.Windows.Application.Current.MainWindow;
                win.Close();
            }
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RadWindow win = this.ParentOfType<RadWindow>();            
            try
            {
                // Unlike OK, Refresh never closes the window, so the form stays open to show
                // reloaded values.
                EventsHandler.RaiseOnRefreshPageParamters(myRadDataForm, new CommonEventArgs() { Tag = myRadDataForm.ItemsSource, Id = Id, Plan = Plan, ModelType = Model_Type, Is_target = Is_target });   
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }            
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // Matching is on the exact property-name label. For example, Parameter_Value becomes
            // "Parameter Value", and any property not listed falls to the default case and is
            // collapsed.
            switch (e.DataField.Label.ToString())
            {
                case "Parameter_Name":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Parameter_Name", "Parameter Name");
                    break;
                case "Parameter_Value":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Parameter_Value", "Parameter Value");
                    break;
                case "Parameter_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Parameter_Type", "Parameter Type");
                    break;
                case "Parameter_Value_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Parameter_Value_Type", "Parameter Value Type");
                    break;
                default:
                    e.DataField.Visibility = Visibility.Collapsed;
                    break;
            }
        }
    }
}
