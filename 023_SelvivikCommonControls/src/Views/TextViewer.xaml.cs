/*
 * Shows editable text in a Telerik RadWindow and, on OK, sends it with Id, Plan and two flags to
 * EventsHandler as a CommonEventArgs. The control is its own DataContext from Loaded on, and every
 * setter raises PropertyChanged so bindings update. Is_Email chooses between the send-email and
 * description-save events. Exceptions from that call are logged, and the window is closed
 * afterwards either way.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common.Events;


namespace Selvivik.CommonControls.Views
{
    public partial class TextViewer : UserControl, INotifyPropertyChanged
    {
        public TextViewer()
        {
            InitializeComponent();
            // DataContext is assigned on Loaded rather than here, and values set before loading
            // are picked up when it is.
            this.Loaded += new RoutedEventHandler(TextViewer_Loaded);
        }

        void TextViewer_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the string must match the
        /// property name exactly.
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
                // Null and empty both read back as empty, and the empty value is written into the
                // field.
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
                // The event depends only on Is_Email. For example, Is_Email true with
                // Is_Description true raises OnSendEmail and still reports Is_description true in
                // the args.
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
            // Without an enclosing RadWindow nothing is closed.
            if (modalWindow != null)
            {
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }

        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // No event is raised here, and DataText is left unsent.
            RadWindow modalWindow = ParentOfTypeExtensions.ParentOfType<RadWindow>(this);
            if (modalWindow != null)
            {
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }
        }
    }
}
