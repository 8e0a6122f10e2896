/*
 * Code-behind for a dialog that edits report prompt parameters held in a Telerik RadDataForm. The
 * form's ItemsSource is a collection view over PageParameters items, and each item carries a list
 * of checkable prompt items. A checkbox click, through either CheckBox_ClickCommand or the
 * CheckBox_Click handler, rebuilds the affected parameter's value as its checked keys joined by
 * "#_#". The Ok and Refresh buttons publish the form's items with Id, Plan, Model_Type and
 * Is_target through the shared EventsHandler, and Ok then closes the hosting RadWindow. The host
 * must set those context properties before a button is clicked, because the buttons read them only
 * at that moment.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Telerik.Windows.Data;

using Telerik.Windows.Controls.Docking;
using FontAwesome.WPF;

using Microsoft.Win32;
using System.Data.SQLite;
using System.Linq;



namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for CognosPageParameters.xaml
    /// </summary>
    public partial class CognosPageParameters : UserControl, INotifyPropertyChanged
    {
        private int _id;

        /// <summary>
        /// Raised only by the CognosParameter_Value setter; Id, Model_Type, Plan and Is_target
        /// change without any notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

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
        /// Defaults to PowerBI until the host assigns a type, and is forwarded unchanged as
        /// ModelType in both event payloads.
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

        private DelegateCommand _CheckBox_ClickCommand;

        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance;
        /// it runs CheckBox_ClickAction, which refreshes all parameters rather than only the
        /// clicked one.
        /// </summary>
        public DelegateCommand CheckBox_ClickCommand
        {
            get
            {
                if (_CheckBox_ClickCommand == null)
                    _CheckBox_ClickCommand = new DelegateCommand(CheckBox_ClickAction);
                return _CheckBox_ClickCommand;
            }
        }

        public CognosPageParameters()
        {
            InitializeComponent();
        }
        CognosPromptTypeItem _CognosParameter_Value;

        public CognosPromptTypeItem CognosParameter_Value
        {
            get
            {
                return _CognosParameter_Value;
            }
            set
            {
                _CognosParameter_Value = value;
                OnPropertyChanged("CognosParameter_Value");
            }
        }



        /// <summary>
        /// Publishes the save event with the form as sender and its live ItemsSource as Tag, then
        /// closes the hosting window; exceptions thrown by subscribers are logged and swallowed, so
        /// the window closes even when saving fails.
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
            // ParentOfType yields null when the control is not inside a RadWindow, and then
            // nothing is closed.
            if (w != null)
            {
                w.Owner = Application.Current.MainWindow;
                w.Close();
            }

        }
        /// <summary>
        /// Sends the same payload as btnOk_Click but raises the refresh event and leaves the window
        /// open; subscriber failures are only logged.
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
        /// The switch matches the raw label, so only the two named properties stay visible,
        /// relabelled with a space (for example "Parameter_Name" becomes "Parameter Name"); every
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
        /// <summary>
        /// Recomputes the selection for every parameter in the form; the casts require ItemsSource
        /// to be an ICollectionView whose SourceCollection is an ObservableCollection of
        /// PageParameters, and anything else throws InvalidCastException.
        /// </summary>
        void CheckBox_ClickAction(object obj)
        {
            string selection = string.Empty;
            var dataitems1 = (ICollectionView)myRadDataForm.ItemsSource;
            var it1 = (ObservableCollection<Selvivik.Entities.PageParameters>)dataitems1.SourceCollection;

            foreach (var pItem in it1)
            {
                selection = string.Empty;
                foreach (var item in pItem.Prompt_Data_List)
                {
                    // Each checked key is appended followed by "#_#": with keys A, B and C where
                    // only A and C are checked, this gives "A#_#C#_#", which is trimmed below to
                    // "A#_#C".
                    if (item.Value == true)
                    {
                        selection = selection + item.Key + "#_#";
                    }
                }
                // Strips the final three-character separator; when nothing is checked, the string
                // stays empty.
                if (selection.EndsWith("#_#"))
                {
                    selection = selection.Substring(0, selection.Length - 3);
                }
                // Every prompt item receives the same joined selection.
                foreach (var item in pItem.Prompt_Data_List)
                {
                    item.Selection = selection;
                }
                // Expects at least one prompt item, because FirstOrDefault returns null on an
                // empty list and the next line would then throw NullReferenceException.
                pItem.Cognos_Parameter_Value = pItem.Prompt_Data_List.FirstOrDefault();
                pItem.Cognos_Parameter_Value.Selection = selection;
                // Parameter_Value ends up holding the joined string, so the items the buttons send
                // as Tag carry the current choice.
                pItem.Parameter_Value = pItem.Cognos_Parameter_Value.Selection;
            }
        }




        /// <summary>
        /// Updates only the parameters whose Parameter_Name equals the clicked CheckBox's Tag,
        /// compared case-insensitively after trimming; the sender must be a CheckBox with a
        /// non-null Tag, and the selection is built the same way as in CheckBox_ClickAction.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var dataitems = (ICollectionView)myRadDataForm.ItemsSource;
            var it = (ObservableCollection<Selvivik.Entities.PageParameters>)dataitems.SourceCollection;
            foreach (var pItem in it)
            {
                if (((System.Windows.Controls.CheckBox)(sender)).Tag.ToString().ToUpper().Trim() == pItem.Parameter_Name.ToUpper().Trim())
                {
                    string selection = string.Empty;
                    foreach (var item in pItem.Prompt_Data_List)
                    {
                        if (item.Value == true)
                        {
                            selection = selection + item.Key + "#_#";
                        }
                    }
                    if (selection.EndsWith("#_#"))
                    {
                        selection = selection.Substring(0, selection.Length - 3);
                    }

                    foreach (var item in pItem.Prompt_Data_List)
                    {
                        item.Selection = selection;
                    }
                    pItem.Cognos_Parameter_Value = pItem.Prompt_Data_List.FirstOrDefault();
                    pItem.Cognos_Parameter_Value.Selection = selection;
                    pItem.Parameter_Value = pItem.Cognos_Parameter_Value.Selection;

                }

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
    }

}
