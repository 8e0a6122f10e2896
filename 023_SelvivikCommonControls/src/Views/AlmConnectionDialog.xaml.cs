/*
 * A draggable dialog that lets the user pick a test instance from a folder tree supplied by
 * ALmRestConnectivity. The constructor taking a connection fetches the test-set folders before the
 * window is built and binds the window to itself; double-clicking a node asks the connectivity
 * object to load that node's items. Selecting a node enables OK only for test-instance nodes, and
 * OK builds a run entity as XML, records the node name and its slash-separated path, and closes
 * with DialogResult true so the caller can read SelectedTestcaseRun, SelectedTestcasePath and
 * Full_TestCase_Path.
 */
using System;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Common.Controls;
using Selvivik.Data;

namespace Selvivik.CommonControls.Views
{
    public partial class AlmConnectionDialog : Window, INotifyPropertyChanged
    {
        public string FVrootdirectoryfull = "";

        /// <summary>
        /// Holds the path GetFolderName has built so far; each recursive step prefixes onto it
        /// rather than starting over, and it keeps its value after the call returns.
        /// </summary>
        private string TestPath = "";
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private string _FVrootdirectory;
        public string FVrootdirectory
        {
            // Null is replaced by an empty string on read; the other string properties below use
            // the same read-time normalisation, so callers get an empty string rather than null.
            get { 
                    if (string.IsNullOrEmpty(_FVrootdirectory)) { _FVrootdirectory =string.Empty; }
                    return _FVrootdirectory ;
                }
            set 
            {
                this._FVrootdirectory = value; 
                OnPropertyChanged("FVrootdirectory");
            }
        }

        private string _FVrootdirectorylable;
        public string FVrootdirectorylable
        {
            get
            {
                if (string.IsNullOrEmpty(_FVrootdirectorylable)) { _FVrootdirectorylable = string.Empty; }
                return _FVrootdirectorylable;
            }
            set
            {
                this._FVrootdirectorylable = value;
                OnPropertyChanged("FVrootdirectorylable");
            }
        }

        /// <summary>
        /// Starts as an empty collection so bindings have a list before the connection constructor
        /// replaces it with the fetched folders.
        /// </summary>
        ObservableCollection<FoldersTreeView> _foldersTreeSource = new ObservableCollection<FoldersTreeView>();
        public ObservableCollection<FoldersTreeView> FoldersTreeSource
        {
            get { return this._foldersTreeSource; }
            set
            {
                this._foldersTreeSource = value;
                OnPropertyChanged("FoldersTreeSource");
            }
        }

        private string _SelectedFolderText;
        public string SelectedFolderText
        {
            get {
                if (string.IsNullOrEmpty(_SelectedFolderText)) { _SelectedFolderText = string.Empty; }
                return _SelectedFolderText; }
            set
            {
                this._SelectedFolderText = value;
                OnPropertyChanged("SelectedFolderText");
            }
        }
        private bool _btnOKEnable;
        public bool btnOKEnable
        {
            get { return this._btnOKEnable; }
            set
            {
                this._btnOKEnable = value;
                OnPropertyChanged("btnOKEnable");
            }
        }

        private FoldersTreeView _selectedTreeSource;
        public FoldersTreeView SelectedTreeSource
        {
            get { return this._selectedTreeSource; }
            set
            {
                this._selectedTreeSource = value;
                OnPropertyChanged("SelectedTreeSource");
                // Selection drives the OK button: only a node whose TestlabType is exactly
                // "test-instance" enables it, and any other node type disables it again.
                if(SelectedTreeSource.TestlabType == "test-instance")
                {
                    btnOKEnable = true;
                }
                else
                {
                    btnOKEnable = false;
                }
               
            }
        }


        private StringBuilder _Selectedtestcaserun;
        public StringBuilder SelectedTestcaseRun
        {
            get { return this._Selectedtestcaserun; }
            set
            {
                this._Selectedtestcaserun = value;
                OnPropertyChanged("SelectedTestcaseRun");
            }
        }

        private string _Selectedtestcasepath;
        public string SelectedTestcasePath
        {
            get {
                if (string.IsNullOrEmpty(_Selectedtestcasepath)) { _Selectedtestcasepath = string.Empty; }
                return _Selectedtestcasepath; }
            set
            {
                this._Selectedtestcasepath = value;
                OnPropertyChanged("SelectedTestcasePath");
            }
        }


        private string _Full_TestCase_Path;
        public string Full_TestCase_Path
        {
            get { 
                if (string.IsNullOrEmpty(_Full_TestCase_Path)) { _Full_TestCase_Path = string.Empty; }
                return _Full_TestCase_Path; }
            set
            {
                this._Full_TestCase_Path = value;
                OnPropertyChanged("Full_TestCase_Path");
            }
        }


        /// <summary>
        /// Builds the window without a connection, folder list or DataContext; only the connection
        /// constructor below loads data.
        /// </summary>
        public AlmConnectionDialog()
        {
            InitializeComponent();
            
        }
        private ALMConnectionModel _almConnection;
        public ALMConnectionModel AlmConnection
        {
            get { return this._almConnection; }
            set
            {
                this._almConnection = value;
                OnPropertyChanged("AlmConnection");
            }
        }
        private ALmRestConnectivity _almClass;
        public ALmRestConnectivity AlmClass
        {
            get { return this._almClass; }
            set
            {
                this._almClass = value;
                OnPropertyChanged("AlmClass");
            }
        }
        /// <summary>
        /// The folders are fetched and DataContext is set before InitializeComponent, so the XAML
        /// bindings resolve against a populated FoldersTreeSource; a failure in the fetch is
        /// rethrown and no dialog is returned.
        /// </summary>
        public AlmConnectionDialog(ALMConnectionModel con)
        {
            try
            {               
                this.AlmConnection = con;
                this.AlmClass = new ALmRestConnectivity(con);
                this.FoldersTreeSource = this.AlmClass.Get_Test_Set_Folders();
                this.DataContext = this;
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                    throw ex;
            }
        }
        private void LoadFolders(string list, FoldersTreeView node)
        {           
            try
            {
                string[] splitdir = null;
                // "MyComputer" expands to every comma-separated entry of FVrootdirectory; any
                // other value is treated as a single path.
                if (list == "MyComputer")
                    splitdir = FVrootdirectory.ToString().Split(',');
                else
                {
                    splitdir = new string[1];
                    splitdir[0] = list;
                }
                string name = string.Empty;
                if (splitdir.Length > 0)
                {
                    foreach (string d in splitdir)
                    {
                        // Entries containing :\ keep their full text as the name; others keep only
                        // the part after the last backslash, e.g. Projects\Alpha becomes Alpha,
                        // and a string with no backslash stays whole because LastIndexOf returns
                        // -1.
                        if (d.Contains(":\\"))
                            name = d;
                        else
                           name = d.Substring(d.LastIndexOf('\\') + 1, d.Length - d.LastIndexOf('\\') - 1);

                        // Empty names and names starting with ~ or $ are skipped.
                        if (!string.IsNullOrEmpty(name) && !name.StartsWith("~") && !name.StartsWith("$"))
                        {
                            FoldersTreeView newNode = new FoldersTreeView
                            {
                                Name = name,
                            };
                            try
                            {
                                // A parent with no FullPath puts the new node at the top, so its
                                // path is just its name; otherwise paths join with a backslash.
                                if(string.IsNullOrEmpty(node.FullPath))
                                    newNode.FullPath = newNode.Name;
                                else
                                    newNode.FullPath =node.FullPath + "\\" + newNode.Name;
                                newNode.Parent = node;
                                node.Children.Add(newNode);
                                // An empty placeholder child goes under each new node, so it
                                // already has a child entry before its real contents are loaded.
                                newNode.Children.Add(new FoldersTreeView());
                            }
                            catch (System.UnauthorizedAccessException) { }                          
                        }
                    }
                }
            }
            catch (Exception)
            {
                    throw;
            }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // A left-button press anywhere on the window starts a drag-move of the whole
                // window.
                this.DragMove();
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string temp = string.Empty;
                if (SelectedTreeSource.Name != null)
                {
                    StringBuilder sbtestcaserun = new StringBuilder("");
                    // The run entity is assembled as text; status and name are left as the literal
                    // markers replacestatusstring and NameParam, and the field values are inserted
                    // exactly as the selected node holds them.
                    sbtestcaserun.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?> <Entity Type=\"run\"><Fields>");
                    sbtestcaserun.Append("<Field Name=\"test-instance\"><Value>" +SelectedTreeSource.Test_Instance+ "</Value></Field>");
                    sbtestcaserun.Append("<Field Name=\"status\"><Value>replacestatusstring</Value></Field>");
                    sbtestcaserun.Append("<Field Name=\"test-config-id\"><Value>" + SelectedTreeSource.Test_config_id + "</Value></Field>"); 
                    sbtestcaserun.Append("<Field Name=\"name\"><Value>NameParam</Value></Field>");
                    sbtestcaserun.Append("<Field Name=\"owner\"><Value>" + SelectedTreeSource.Owner + "</Value></Field>"); 
                    sbtestcaserun.Append("<Field Name=\"testcycl-id\"><Value>" + SelectedTreeSource.Testcycl_id + "</Value></Field>");
                    sbtestcaserun.Append("<Field Name=\"test-id\"><Value>" + SelectedTreeSource.Test_Id + "</Value></Field>"); 
                    sbtestcaserun.Append("<Field Name=\"subtype-id\"><Value>" + SelectedTreeSource.Subtype_id + "</Value></Field>"); 
                    sbtestcaserun.Append("<Field Name=\"cycle-id\"><Value>" + SelectedTreeSource.Parent_Id + "</Value></Field>");
                    sbtestcaserun.Append("</Fields></Entity>");
                    
                    // Results are stored before DialogResult is set, because setting it closes the
                    // dialog and the caller reads these properties afterwards.
                    SelectedTestcaseRun = sbtestcaserun;
                    SelectedTestcasePath = SelectedTreeSource.Name;
                    this.Full_TestCase_Path = GetFolderName(SelectedTreeSource);
                    this.DialogResult = true;
                }
            }
            catch(Exception ex)
            {
                // A failure is logged and the dialog stays open, since DialogResult is not set.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Walks from the node up through Parent, prefixing each name with a slash, and stops at
        /// the first node whose Name is empty; for a node Run1 under SetA under Root, whose parent
        /// has no name, an empty TestPath becomes Run1, then SetA/Run1, then Root/SetA/Run1. The
        /// result lives in TestPath, so the recursive call's return value is not needed.
        /// </summary>
        public string GetFolderName(FoldersTreeView ftv)
        {           
            if (!string.IsNullOrEmpty(ftv.Name))
            {
                if (string.IsNullOrEmpty(TestPath))
                    TestPath = ftv.Name;
                else
                    TestPath = ftv.Name +@"/"+ TestPath;

               GetFolderName(ftv.Parent);
               
            }
            return TestPath;
        }

       

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes the dialog and makes ShowDialog return false.
            this.DialogResult = false;
        }

        private void FoldersList_ItemDoubleClick(object sender, RadRoutedEventArgs e)
        {
            // The double-clicked node is read from FoldersList.SelectedItem and passed to the
            // connectivity object, which loads its items on demand.
            AlmClass.Get_AllItemsOnDemand(FoldersList.SelectedItem as FoldersTreeView);
        }
        
       
    }
   
}
