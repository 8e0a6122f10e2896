/*
 * Code-behind for a parameter dialog that shows each parameter's name, value and type fields in a
 * Telerik RadDataForm. Ok publishes a save event and closes the hosting RadWindow, while Refresh
 * publishes a refresh event and leaves the window open. Both events carry the form's ItemsSource
 * as Tag, plus Id, Plan, Model_Type and Is_target. The host must set these beforehand, since none
 * of them raises change notification.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for SAPPageParameters.xaml
    /// </summary>
    public partial class SAPPageParameters : UserControl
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
        /// Defaults to PowerBI until the host assigns a type.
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
        /// <summary>
        /// Forwarded as Is_target in both the save and refresh payloads.
        /// </summary>
        bool _is_target;
        public bool Is_target
        {
            get { return _is_target; }
            set
            {
                _is_target = value;
            }
        }
        public SAPPageParameters()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Exceptions from save subscribers are logged and swallowed, so the window closes
        /// regardless; when there is no RadWindow ancestor, nothing is closed.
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
                    ModelType = Model_Type,
                    Is_target = Is_target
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
        /// Sends the same payload as btnOk_Click through the refresh event but leaves the window
        /// open; subscriber errors are only logged.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RadWindow w = this.ParentOfType<RadWindow>();
            try
            {
                EventsHandler.RaiseOnRefreshPageParamters(myRadDataForm, new CommonEventArgs
                {
                    Tag = myRadDataForm.ItemsSource,
                    Id = Id,
                    Plan = Plan,
                    ModelType = Model_Type,
                    Is_target = Is_target
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
        }

        /// <summary>
        /// Unlike the other parameter dialogs, this one also keeps Parameter_Type visible; the
        /// switch relabels the three known fields (for example "Parameter_Type" becomes "Parameter
        /// Type") and collapses every other generated field.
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
                case "Parameter_Type":
                    e.DataField.Label = e.DataField.Label.ToString().Replace("Parameter_Type", "Parameter Type");
                    break;
                default:
                    ((Control)e.DataField).Visibility = Visibility.Collapsed;
                    break;
            }
        }

    }
}
