/*
 * Edits a list of page parameters in a data form whose entries carry multi-select prompt lists.
 * Each checkbox click rebuilds every parameter's value from its selected prompts. OK raises a save
 * event and then closes the hosting RadWindow. Refresh raises a refresh event and leaves the
 * window open. Both events carry the form's items together with Id, Plan, Model_Type and
 * Is_target, so the caller must set those properties before either button is pressed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;


namespace Selvivik.CommonControls.Views
{
    public partial class MSPageParameters : UserControl, INotifyPropertyChanged
    {
        public MSPageParameters()
        {
            this.InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. Only the MSParameter_Value
        /// setter calls it, so bindings to the other properties never see later changes.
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

        /// <summary>
        /// Model_Type stays Fixed unless the caller assigns another value.
        /// </summary>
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

            // The window is found before the event is raised. It is null when the control is not
            // inside a RadWindow, and then nothing is closed.
            RadWindow w = this.ParentOfType<RadWindow>();
            try
            {
                
                // Tag passes the form's ItemsSource itself, so handlers receive the same objects
                // that CheckBox_Click edited.
                EventsHandler.RaiseOnPageParamtersSave(myRadDataForm, new CommonEventArgs { Tag = myRadDataForm.ItemsSource, Id = this.Id, Plan = this.Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                // A failing save handler is logged and not rethrown, so the window below still
                // closes.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
            }

            if (w != null)
            {
                w.Owner = (ContentControl)System.Windows.Application.Current.MainWindow;
                w.Close();
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {

            RadWindow w = this.ParentOfType<RadWindow>();
            try
            {

                // Same payload as the save event, but this handler never closes the window.
                EventsHandler.RaiseOnRefreshPageParamters(myRadDataForm, new CommonEventArgs { Tag = myRadDataForm.ItemsSource, Id = this.Id, Plan = this.Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
            }

           
        }

        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {

            // The match is exact and case-sensitive. "Parameter_Name" becomes "Parameter Name" and
            // "Parameter_Value" becomes "Parameter Value". Every other generated field is
            // collapsed.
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
            // Requires ItemsSource to be a collection view over an ObservableCollection of
            // PageParameters. With any other source the as-casts yield null and the loop below
            // throws.
            var CollectionView = myRadDataForm.ItemsSource as System.ComponentModel.ICollectionView;
            var parameterList = CollectionView.SourceCollection as System.Collections.ObjectModel.ObservableCollection<Selvivik.Entities.PageParameters>;
            string value;

            // Every parameter is recomputed on each click, not only the one owning the clicked
            // box.
            foreach (Selvivik.Entities.PageParameters parameter in parameterList)
            {
                 value = string.Empty;
                foreach (MSPromptTypeItem objMSPrompt in parameter.Prompt_Data_List_MS)
                {
                    if (objMSPrompt.Selected == true)
                    {
                        // If values "A" and "C" are selected, value grows to "A,C,". With nothing
                        // selected it stays empty.
                        value = value + objMSPrompt.Value + ",";
                    }
                }
                // Drops the single trailing comma, so "A,C," becomes "A,C".
                if (value.EndsWith(",") == true)
                {
                    value = value.Substring(0, value.Length - 1);
                }
                // Every prompt item of the parameter gets the same joined string.
                foreach (MSPromptTypeItem objMSPrompt in parameter.Prompt_Data_List_MS)
                {
                    objMSPrompt.Selection = value;
                }
                // FirstOrDefault yields null for an empty prompt list; the getter then gives an
                // empty item, which takes the selection and gives an empty value.
                parameter.MS_Parameter_Value = parameter.Prompt_Data_List_MS.FirstOrDefault();
                parameter.MS_Parameter_Value.Selection = value;
                // Parameter_Value is read back from the first item after its Selection is
                // assigned, so it follows whatever Value returns for that selection.
                parameter.Parameter_Value = parameter.MS_Parameter_Value.Value;
            }
            
        }


    }
}
