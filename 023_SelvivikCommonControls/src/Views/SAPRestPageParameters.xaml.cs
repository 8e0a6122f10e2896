/*
 * Edits page parameters in a Telerik data form. The OK and Refresh buttons and the label mapping
 * work as in the Crystal variant, except that the value-type field is not relabelled and is
 * therefore hidden. A checkbox click inside the form rebuilds the value of every parameter from
 * its list of prompt items. The keys of the checked items are joined with #_# and the result is
 * written to each item's Selection and to Parameter_Value. The save event then passes these values
 * on through ItemsSource.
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
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

#endregion

namespace Selvivik.CommonControls.Views
{
  /// <summary>
  /// Interaction logic for SAPRestPageParameters.xaml
  /// </summary>
    public partial class SAPRestPageParameters : System.Windows.Controls.UserControl
    {
        private int _id;
        private BIModelType _Model_Type = BIModelType.CrystalWebi;
        private TestPlan _plan;
        private bool _is_target;
        CognosPromptTypeItem _CognosParameter_Value;
        public SAPRestPageParameters()
        {
            InitializeComponent();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the setter of
        /// CognosParameter_Value is its only caller here.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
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
        public CognosPromptTypeItem CognosParameter_Value
        {
            get { return this._CognosParameter_Value; }
            set
            {
                this._CognosParameter_Value = value;
                OnPropertyChanged("CognosParameter_Value");
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadWindow win = this.ParentOfType<RadWindow>();
            try
            {
                // Tag holds the same ItemsSource that CheckBox_Click updates, so subscribers
                // receive the joined Parameter_Value strings.
                EventsHandler.RaiseOnPageParamtersSave(myRadDataForm, new CommonEventArgs() { Tag = myRadDataForm.ItemsSource, Id = Id, Plan = Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
            // The window closes even if raising the event threw. Without a RadWindow ancestor, the
            // click only raises the event.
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
            // Parameter_Value_Type has no case here, so unlike the Crystal form it falls to the
            // default case and is collapsed.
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

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Assumes ItemsSource is an ICollectionView over an ObservableCollection of
            // PageParameters; any other source throws InvalidCastException.
            ICollectionView view = (ICollectionView)myRadDataForm.ItemsSource;
            // SourceCollection is the underlying list, so every parameter is reached, not only
            // those that pass the view's filter.
            ObservableCollection<Selvivik.Entities.PageParameters> parameter_list = (ObservableCollection<Selvivik.Entities.PageParameters>)view.SourceCollection;
            string selection;
            // Every parameter is recomputed on each click, not only the one whose checkbox
            // changed.
            foreach (Selvivik.Entities.PageParameters parameter in parameter_list)
            {
                // Reset for each parameter so that keys from one parameter never leak into the
                // next.
                selection = string.Empty;
                foreach (CognosPromptTypeItem data in parameter.Prompt_Data_List)
                {
                    if (data.Value)
                    {
                        selection = selection + data.Key + "#_#";
                    }
                }
                // Removes the trailing separator. Checked keys A and B build "A#_#B#_#", which
                // becomes "A#_#B". With nothing checked, the string stays empty.
                if (selection.EndsWith("#_#"))
                {
                    selection = selection.Substring(0, selection.Length - 3);
                }
                // Every item of a parameter gets the same joined Selection, so any one of them
                // carries the whole choice.
                foreach (CognosPromptTypeItem data in parameter.Prompt_Data_List)
                {
                    data.Selection = selection;
                }
                // The first prompt item becomes the parameter's representative value, and its
                // Selection is then copied into Parameter_Value.
                parameter.Cognos_Parameter_Value = parameter.Prompt_Data_List.FirstOrDefault();
                parameter.Cognos_Parameter_Value.Selection = selection;
                parameter.Parameter_Value = parameter.Cognos_Parameter_Value.Selection;
            }
        }
    }
}
