/*
 * Shows editable text inside a Telerik RadWindow and, on OK, passes that text with its Id, Plan
 * and flags to EventsHandler in a CommonEventArgs. The control binds to itself: on Loaded it
 * becomes its own DataContext, and each property setter raises PropertyChanged so bound elements
 * refresh. Is_Email decides which of two events is raised. A failure while raising is logged, and
 * both buttons then close the enclosing RadWindow if there is one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Views
{
    public partial class EmailViewer : UserControl, INotifyPropertyChanged
    {
        public EmailViewer()
        {
            InitializeComponent();
            // Self-binding waits for the Loaded event, so properties assigned before then keep
            // their values and are read once the DataContext is set.
            this.Loaded += new RoutedEventHandler(EmailViewer_Loaded);
        }

        void EmailViewer_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed must match the property exactly, as in "Is_Description", or bound
        /// elements will not see the change; nothing happens when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private TestPlan _plan;
        public TestPlan Plan
        {
            get { return _plan; }
            set
            {
                _plan = value;
                OnPropertyChanged("Plan");

            }
        }
        private string _data;
        public string DataText
        {
            get
            {
                // Null is stored back as empty, so btnOk_Click never forwards a null Tag. Setting
                // null still raises DataText changed.
                if (string.IsNullOrEmpty(_data))
                {
                    _data = string.Empty;
                }
                return _data;
            }
            set
            {
                _data = value;
                OnPropertyChanged("DataText");
            }
        }
        private bool _is_description;
        public bool Is_Description
        {
            get { return _is_description; }
            set
            {
                _is_description = value;
                OnPropertyChanged("Is_Description");
            }
        }
        private bool _is_Email;
        public bool Is_Email
        {
            get { return _is_Email; }
            set
            {
                _is_Email = value;
                OnPropertyChanged("Is_Email");
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadWindow modalWindow = ParentOfTypeExtensions.ParentOfType<RadWindow>(this);
            try
            {
                string data = string.Empty;
                data = DataText;
                // Only Is_Email picks the event, and Is_Description is just copied into the args.
                // For example, Is_Email false and Is_Description false still raise
                // OnDescriptionSave.
                if (Is_Email)
                {
                    EventsHandler.RaiseOnSendEmail(this, new CommonEventArgs { Tag = data, Id = Id, Plan = Plan, Is_description = Is_Description, IsEmail = Is_Email });
                }
                else
                {
                    EventsHandler.RaiseOnDescriptionSave(this, new CommonEventArgs { Tag = data, Id = Id, Plan = Plan, Is_description = Is_Description, IsEmail = Is_Email });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
            // ParentOfType gives null when the control is not inside a RadWindow; then the click
            // only raises the event.
            if (modalWindow != null)
            {
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel raises no event, so the edited text is dropped.
            RadWindow modalWindow = ParentOfTypeExtensions.ParentOfType<RadWindow>(this);
            if (modalWindow != null)
            {
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }
        }
    }
}
