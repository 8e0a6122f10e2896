/*
 * Lists the BI software types that the selected repository supports and returns the one the user
 * picks to the hosting window as the dialog result. The constructor makes the control its own data
 * context and builds the list at once from a comma-separated string on the shared tree model's
 * selected repository. Each recognized name becomes one BISoftwareType entry. Running
 * BITypeSelectionCommand with an entry stores it, puts it in the parent window's Tag and sets
 * DialogResult to true.
 */
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for BIConnectionOptionsControl.xaml
    /// </summary>
    public partial class BIConnectionOptionsControl : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<BISoftwareType> _supportedBiTools;
        private DelegateCommand _biTypeSelectionCommand;
        private BISoftwareType _selectedBIType = null;
        public BIConnectionOptionsControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve SupportedBiTools and BITypeSelectionCommand against the
            // control itself.
            this.DataContext = this;
            this.Loaded += BIConnectionOptionsControl_Loaded;
            // The list is built once, so it reflects whichever repository
            // TreeModelData.Instance.SelectedRepository holds when the control is constructed, and
            // that repository must not be null here.
            FillSupportedBiTools();
        }

        void BIConnectionOptionsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns the Window that hosts this control, and its Closing event
            // is hooked to a handler that does nothing.
            Window parentWindow = Window.GetWindow(this);
            parentWindow.Closing += new CancelEventHandler(window_Closing);
        }

        void window_Closing(object sender, CancelEventArgs e)
        {
        }

        public ObservableCollection<BISoftwareType> SupportedBiTools
        {
            get
            {
                return _supportedBiTools;
            }
            set
            {
                _supportedBiTools = value;
                OnPropertyChanged("SupportedBiTools");
            }
        }

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand BITypeSelectionCommand
        {
            get
            {
                if (_biTypeSelectionCommand == null)
                {
                    _biTypeSelectionCommand = new DelegateCommand(BITypeSelectedAction);
                }
                return _biTypeSelectionCommand;
            }
        }

        /// <summary>
        /// The setter is private and the selection path writes the field directly, so no
        /// PropertyChanged is raised for this property.
        /// </summary>
        public BISoftwareType SelectedBIType
        {
            get { return _selectedBIType; }
            private set { _selectedBIType = value; }
        }

        private void BITypeSelectedAction(object obj)
        {
            // A parameter that is null or not a BISoftwareType is ignored, and the window stays
            // open.
            if (obj != null && obj is BISoftwareType)
            {
                _selectedBIType = (BISoftwareType)obj;
                Window parentWindow = Window.GetWindow(this);
                // Tag carries the chosen type back to the code that opened the window. In WPF,
                // setting DialogResult on a window opened with ShowDialog closes it.
                parentWindow.Tag = _selectedBIType;
                parentWindow.DialogResult = true;
                parentWindow.Closing += new CancelEventHandler(window_Closing);
            }
        }

        private void FillSupportedBiTools()
        {
            ObservableCollection<BISoftwareType> siftwatreTypes = new ObservableCollection<BISoftwareType>();
            // RemoveEmptyEntries drops blanks, so "OBIEE,,Tableau" yields two names. An empty
            // string yields a zero-length array, which leads to the fallback branch.
            string[] supportedSft = TreeModelData.Instance.SelectedRepository.SoftwareTypes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (supportedSft != null && supportedSft.Length > 0)
            {
                foreach (string st in supportedSft)
                {
                    // Each name is upper-cased and trimmed before comparison, so " power bi "
                    // becomes "POWER BI" and matches the Power BI case. Names matching no case are
                    // skipped, and a name repeated in the string adds a duplicate entry.
                    if (st.ToString().ToUpper().Trim() == "OBIEE")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.OBIEE, BISoftware.OBIEE, "OBIEE", true));
                    }
                    if (st.ToString().ToUpper().Trim() == "BUSINESS_OBJECTS" || st.ToString().ToUpper().Trim() == "BUSINESSOBJECTS")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.BUSINESS_OBJECTS, BISoftware.BUSINESS_OBJECTS, "BusinessObjects", true));
                    }
                    if (st.ToString().ToUpper().Trim() == "COGNOS")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.COGNOS, BISoftware.COGNOS, "Cognos", true));
                    }
                    if (st.ToString().ToUpper().Trim() == "TABLEAU")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.TABLEAU, BISoftware.TABLEAU, "Tableau", true));
                    }
                    if (st.ToString().ToUpper().Trim() == "BI_PUBLISHER" || st.ToString().ToUpper().Trim() == "BI PUBLISHER")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.BI_PUBLISHER, BISoftware.BI_PUBLISHER, "BI Publisher", true));
                    }
                    if (st.ToString().ToUpper().Trim() == "MICROSTRATEGY")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.MICROSTRATEGY, BISoftware.MICROSTRATEGY, "MicroStrategy", true));
                    }
                    if (st.ToString().ToUpper().Trim() == "POWER_BI" || st.ToString().ToUpper().Trim() == "POWER BI")
                    {
                        siftwatreTypes.Add(new BISoftwareType((int)BISoftware.POWER_BI, BISoftware.POWER_BI, "Power BI", true));
                    }
                }
            }
            else
            {
                // The fallback entry uses 0 as its id instead of the enum's integer value.
                siftwatreTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
            }

            // The assignment goes through the property so that bound views receive
            // PropertyChanged.
            SupportedBiTools = siftwatreTypes;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
