/*
 * Code-behind for a parameter dialog whose Telerik RadDataForm shows only each parameter's name
 * and value. The Ok button publishes the form's ItemsSource, together with Id, Plan and
 * Model_Type, through EventsHandler's save event and then closes the hosting RadWindow. Unlike the
 * other parameter dialogs, it has no Is_target property, leaves that field unset in the event
 * payload, and offers no refresh action.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;

using Telerik.Windows.Controls.Docking;
using FontAwesome.WPF;

using Microsoft.Win32;
using System.Data.SQLite;



namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for StressPageParameters.xaml
    /// </summary>
    public partial class StressPageParameters : UserControl
    {
        private int _id;

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// Defaults to PowerBI until the host assigns a type; it is read only when Ok is clicked.
        /// </summary>
        BIModelType _Model_Type = BIModelType.PowerBI;
        public BIModelType Model_Type
        {
            get
            {
                return _Model_Type;
            }
            set
            {
                _Model_Type = value;

            }
        }

        private TestPlan _plan;

        public TestPlan Plan
        {
            get
            {
                return _plan;
            }
            set
            {
                _plan = value;
            }
        }

        public StressPageParameters()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Exceptions from save subscribers are logged and swallowed, so the window closes even
        /// when saving fails; outside a RadWindow, ParentOfType yields null and nothing is closed.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadWindow w = this.ParentOfType<RadWindow>();
            try
            {
                EventsHandler.RaiseOnPageParamtersSave(myRadDataForm, new CommonEventArgs
                {
                    Tag = myRadDataForm.ItemsSource,
                    Id = Id,
                    Plan = Plan,
                    ModelType = Model_Type
                });

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());

            }
            if (w != null)
            {
                w.Owner = Application.Current.MainWindow;
                w.Close();
            }

        }

        /// <summary>
        /// Only Parameter_Name and Parameter_Value remain visible, relabelled with a space; every
        /// other generated field is collapsed.
        /// </summary>
        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            switch (e.DataField.Label.ToString())
            {
                case "Parameter_Name":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Parameter_Name", "Parameter Name");
                    break;
                case "Parameter_Value":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Parameter_Value", "Parameter Value");
                    break;
                default:
                    ((Control)e.DataField).Visibility = Visibility.Collapsed;
                    break;
            }
        }

    }

}
