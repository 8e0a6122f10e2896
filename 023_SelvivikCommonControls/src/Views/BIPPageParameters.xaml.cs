using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;

namespace Selvivik.CommonControls.Views
{
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.Entities;
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for BIPPageParameters.xaml
    /// </summary>
    public partial class BIPPageParameters
    {
        private int _id;
        private TestPlan _plan;
        /// <summary>
        /// BI_PUBLISHER is the model type sent with the save event unless the property is set to
        /// something else.
        /// </summary>
        private BIModelType _Model_Type = BIModelType.BI_PUBLISHER;
        private bool _is_target;

        public BIPPageParameters()
        {
            this.InitializeComponent();
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public BIModelType Model_Type
        {
            get { return _Model_Type; }
            set { _Model_Type = value; }
        }

        public TestPlan Plan
        {
            get { return _plan; }
            set { _plan = value; }
        }

        public bool Is_target
        {
            get { return _is_target; }
            set { _is_target = value; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // When the form is not inside a RadWindow, win is null and the closing step below is
            // skipped.
            RadWindow win = this.ParentOfType<RadWindow>();
            
            try
            {               
                // An exception from raising the event is logged twice, once as the full exception
                // and once as its message. The window is still closed afterwards.
                EventsHandler.RaiseOnPageParamtersSave(myRadDataForm, new CommonEventArgs() { Tag = myRadDataForm.ItemsSource, Id = this.Id, Plan = this.Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.Message.ToString());
            }
            if (win != null)
            {
                // The owner is set to the application's main window just before the window is
                // closed.
                win.Owner = Application.Current.MainWindow;
                win.Close();
            }
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            // The label arrives as the generated property name. For example, "Parameter_Name"
            // becomes "Parameter Name", and any property not listed here is collapsed.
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
                default:
                    e.DataField.Visibility = Visibility.Collapsed;
                    break;
            }
        }
    }
}
