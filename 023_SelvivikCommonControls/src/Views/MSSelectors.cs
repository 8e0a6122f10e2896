/*
 * Edits page selectors in a data form whose entries carry multi-select prompt lists. Checkbox
 * clicks turn the selected prompts of each parameter into a comma-joined value. OK raises the
 * selectors save event with the form's items plus Id, Plan, Model_Type and Is_target, then closes
 * the hosting RadWindow. The caller sets those four properties beforehand because they are copied
 * at click time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Views
{
    public partial class MSSelectors : UserControl, INotifyPropertyChanged
    {
        public MSSelectors()
        {
            this.InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked only by the MSParameter_Value setter. Id, Plan, Model_Type and Is_target change
        /// without notification.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private BIModelType _Model_Type = BIModelType.Fixed;
        public BIModelType Model_Type
        {
            get { return _Model_Type; }
            set { _Model_Type = value; }
        }

        private TestPlan _plan;
        public TestPlan Plan
        {
            get { return _plan; }
            set { _plan = value; }
        }
        private MSPromptTypeItem _MSParameter_Value;
        public MSPromptTypeItem MSParameter_Value
        {
            get { return _MSParameter_Value; }
            set { _MSParameter_Value = value; OnPropertyChanged("MSParameter_Value"); }
        }

        private bool _is_target;

        public bool Is_target
        {
            get { return _is_target; }
            set { _is_target = value; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            // Null when the control is not hosted in a RadWindow; the close step is then skipped.
            RadWindow w = this.ParentOfType<RadWindow>();
            try
            {

                // The form's ItemsSource is sent as Tag, carrying the values CheckBox_Click wrote
                // into each parameter.
                EventsHandler.RaiseOnPageSelectorsSave(myRadDataForm, new CommonEventArgs { Tag = myRadDataForm.ItemsSource, Id = this.Id, Plan = this.Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                // Handler exceptions are logged and swallowed, so the window closes even when
                // saving throws.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
            }

            if (w != null)
            {
                w.Owner = (ContentControl)System.Windows.Application.Current.MainWindow;
                w.Close();
            }
        }
        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {

            switch (e.DataField.Label.ToString())
            {
                case "Parameter_Name":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Parameter_Name", "Parameter Name");
                    break;
                case "Parameter_Value":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Parameter_Value", "Parameter Value");
                    break;


                default:
                    e.DataField.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Expects a collection view whose source is an ObservableCollection of PageParameters.
            // Otherwise a null reaches the loop and it throws.
            var CollectionView = myRadDataForm.ItemsSource as System.ComponentModel.ICollectionView;
            var parameterList = CollectionView.SourceCollection as System.Collections.ObjectModel.ObservableCollection<Selvivik.Entities.PageParameters>;
            string value;

            foreach (Selvivik.Entities.PageParameters parameter in parameterList)
            {
                // Reset per parameter so selections never carry over between parameters.
                value = string.Empty;
                foreach (MSPromptTypeItem objMSPrompt in parameter.Prompt_Data_List_MS)
                {
                    if (objMSPrompt.Selected == true)
                    {
                        // Selected values "X" and "Y" give "X,Y,"; the trailing comma is removed
                        // just below.
                        value = value + objMSPrompt.Value + ",";
                    }
                }
                if (value.EndsWith(",") == true)
                {
                    value = value.Substring(0, value.Length - 1);
                }
                foreach (MSPromptTypeItem objMSPrompt in parameter.Prompt_Data_List_MS)
                {
                    // Every prompt item shares the joined selection string, not just the selected
                    // ones.
                    objMSPrompt.Selection = value;
                }
                // An empty prompt list makes this null, and the getter then gives an empty item.
                parameter.MS_Parameter_Value = parameter.Prompt_Data_List_MS.FirstOrDefault();
                parameter.MS_Parameter_Value.Selection = value;
                // Copies the first item's resulting Value into the parameter's plain-text value.
                parameter.Parameter_Value = parameter.MS_Parameter_Value.Value;
            }

        }



    }
}
