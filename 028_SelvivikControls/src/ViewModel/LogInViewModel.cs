/*
 * Runs the login screen. It keeps the saved repositories and the chosen one, checks trial and
 * licence state, lets the user pick licensed BI tools, and signs in. LogInAction on the UI thread
 * checks inputs, repository version, trial, licence and tool selection in turn. LogInActionCodeNew
 * then validates credentials on a background thread and sends UI work back through
 * ApplicationDispatcher. State is shared through the TreeModelData, TrialValidator and
 * LicenseModelData singletons. Repository changes are written to Repository.xml from a cloned list
 * with passwords run through Crypt again, and the modal licence and tool dialogs bind to this view
 * model and are closed through _ExpiredWindow.
 */
using Selvivik.CommonControls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Controls.DBUpgrade;
using Selvivik.Controls.Registration;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using Telerik.Windows.Controls;
using System.Linq;
using System.Text;

using Selvivik.Common;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using System.Threading;
using System.Windows.Media;
using Selvivik.Lib;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Every settable property below calls the base class's OnPropertyChanged with a property
    /// expression, so bound views refresh after each assignment made through the property rather
    /// than its backing field.
    /// </summary>
    public class LogInViewModel : SelvivikViewModelBase
    {
        #region Variables

        /// <summary>
        /// Holds the last text built by ValidateInputs. LogInActionCode reads this field on its
        /// worker thread right after calling ValidateInputs, so the two share it instead of passing
        /// the returned ValidationMessage along.
        /// </summary>
        private string _message = string.Empty;
        /// <summary>
        /// Visibility is kept as plain strings ("Visible", "Collapsed", "Hidden"). The main page
        /// starts shown and the account page starts collapsed.
        /// </summary>
        private string _MainPageViewVisibity = "Visible";
        private string _AccountPageVisibity = "Collapsed";
        private BISoftwareTypeCollection _BISoftwareTypes;
        /// <summary>
        /// Lists all seven tool names in the upper-case form the BISoftwareTypes getter matches.
        /// LicenseInformation copies this string into LicenseModelData after registration data is
        /// stored, so that path grants every tool.
        /// </summary>
        private string soft_types = "OBIEE,BUSINESS_OBJECTS,COGNOS,TABLEAU,BI_PUBLISHER,MICROSTRATEGY,POWER_BI";
        /// <summary>
        /// Holds whichever modal dialog was opened last: the licence box from LicenseTrialExpired
        /// or the tool picker from SoftwareSelectionWindow. SaveLicenceAction and
        /// SaveSoftwareSelectionAction close the dialog through this field, so opening one dialog
        /// replaces the reference to the other.
        /// </summary>
        private RadWindow _ExpiredWindow;
        /// <summary>
        /// SaveLicenceAction puts the bytes of the chosen .lic file into URDATA on this object
        /// before handing it to RegManager.
        /// </summary>
        private URegData _UDATA = new URegData();
        private string _licKeyFile;
        private string _TabCmdPath = string.Empty;

        #endregion Variables

        #region COLLECTION PROPERTIES

        /// <summary>
        /// The collection is built lazily from LicenseModelData's Soft_type on first read and then
        /// cached. Later changes to that Soft_type do not rebuild it; only the setter replaces it.
        /// </summary>
        public BISoftwareTypeCollection BISoftwareTypes
        {
            get
            {
                if (_BISoftwareTypes == null)
                {
                    _BISoftwareTypes = new BISoftwareTypeCollection();
                    _BISoftwareTypes.Clear();
                    // Entries are split on commas with empty ones dropped, then trimmed and
                    // upper-cased before comparison. For example, " cognos,TABLEAU,,XYZ" yields
                    // COGNOS and TABLEAU in that order. XYZ matches no case and is skipped, and a
                    // name listed twice is added twice.
                    string softTypes = LicenseModelData.Instance.LICENSEDATA.Soft_type;
                    string[] types = softTypes.Split(new string[] { "," },StringSplitOptions.RemoveEmptyEntries);
                    if(types!=null && types.Length>0)
                    {
                        foreach(string type in types)
                        {
                            // The seven tests are independent and at most one can match a given
                            // entry. The display text uses a space where the enum name has an
                            // underscore, for example BUSINESS_OBJECTS shows as "BUSINESS
                            // OBJECTS".
                            if(type.ToString().ToUpper().Trim()=="OBIEE")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.OBIEE, BISoftware.OBIEE, "OBIEE", true));
                            }
                            if (type.ToString().ToUpper().Trim()=="BUSINESS_OBJECTS")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.BUSINESS_OBJECTS, BISoftware.BUSINESS_OBJECTS, "BUSINESS OBJECTS", true));
                            }
                            if (type.ToString().ToUpper().Trim() == "COGNOS")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.COGNOS, BISoftware.COGNOS, "COGNOS", true));
                            }
                            if (type.ToString().ToUpper().Trim() == "TABLEAU")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.TABLEAU, BISoftware.TABLEAU, "TABLEAU", true));
                            }
                            if (type.ToString().ToUpper().Trim() == "BI_PUBLISHER")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.BI_PUBLISHER, BISoftware.BI_PUBLISHER, "BI PUBLISHER", true));
                            }
                            if (type.ToString().ToUpper().Trim() == "MICROSTRATEGY")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.MICROSTRATEGY, BISoftware.MICROSTRATEGY, "MICROSTRATEGY", true));
                            }
                            if (type.ToString().ToUpper().Trim() == "POWER_BI")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.POWER_BI, BISoftware.POWER_BI, "POWER BI", true));
                            }
                        }
                    }
                    else
                    {
                        // When Soft_type holds only commas or nothing, the split returns no
                        // entries and OBIEE alone is offered.
                        _BISoftwareTypes.Add(new BISoftwareType((int)BISoftware.OBIEE, BISoftware.OBIEE, "OBIEE", true));
                    }
                  
                }
                return _BISoftwareTypes;
            }
            set
            {
                _BISoftwareTypes = value;
                OnPropertyChanged(() => BISoftwareTypes);
            }
        }

        public string MainPageViewVisibity
        {
            get { return _MainPageViewVisibity; }
            set { _MainPageViewVisibity = value; OnPropertyChanged(() => MainPageViewVisibity); }
        }

        public string AccountPageVisibity
        {
            get { return _AccountPageVisibity; }
            set { _AccountPageVisibity = value; OnPropertyChanged(() => AccountPageVisibity); }
        }

        private RepositoryCollection _repositories;
        public RepositoryCollection Repositories
        {
            get { if (_repositories == null) { _repositories = new RepositoryCollection(); } return _repositories; }
            set { _repositories = value; OnPropertyChanged(() => Repositories); }
        }

        /// <summary>
        /// Returns the TreeModelData singleton, so every TreeData read or write in this class
        /// touches state shared with the rest of the application.
        /// </summary>
        public TreeModelData TreeData
        {
            get
            {
                return TreeModelData.Instance;
            }
        }

        private Repository _selectedRepository;
        public Repository SelectedRepository
        {
            get { return _selectedRepository; }
            set
            {
                // The singleton is updated first, so TrialValidator and other readers of
                // TreeModelData see the new repository. The reference compare skips reassigning
                // the same object.
                if (TreeModelData.Instance.SelectedRepository != value)
                {
                    TreeModelData.Instance.SelectedRepository = value;
                }
                _selectedRepository = value;
                if (_selectedRepository != null)
                {
                    // Start and end times are cleared before LoadLicenceDetails so values from the
                    // previously selected repository cannot carry over. If the reloaded details
                    // report a licence key, the trial display text is blanked so nothing
                    // trial-related is shown.
                    TrialValidator.Instance.StartTime = null;
                    TrialValidator.Instance.EndTime = null;
                    TrialValidator.Instance.LoadLicenceDetails(_selectedRepository);
                    if (TrialValidator.Instance.HasLicKey)
                    {
                        TrialValidator.Instance.DisplayText = "";
                    }
                    TreeModelData.Instance.VersionInfo = TrialValidator.Instance.DisplayText;
                    // The version text is published through EventsHandler's OnInitalize. The
                    // constructor subscribes EventsHandler_OnInitalize to that same event, which
                    // is how this view model re-notifies its own bindings.
                    EventsHandler.RaiseOnInitalize(this, new CommonEventArgs { IsInitialize = true, Data = TreeModelData.Instance.VersionInfo });
                    // The repository's saved login fields are copied into LoginUser. Remember_me
                    // goes through its setter, so LoginUser.Remember_me changes too. A null
                    // repository skips this block and only updates the stored reference and
                    // TreeModelData.
                    LoginUser.LoginUserName = _selectedRepository.Login_UserName;
                    LoginUser.LoginPassword = _selectedRepository.Login_Password;
                    Remember_me = _selectedRepository.Remember_me;
                }

                OnPropertyChanged(() => SelectedRepository);
            }
        }

        /// <summary>
        /// Defaults to true. The setter copies each value into LoginUser, so both flags agree as
        /// long as changes go through this property and LoginUser is not replaced afterwards.
        /// </summary>
        private bool _Remember_me = true;
        public bool Remember_me
        {
            get { return _Remember_me; }
            set { _Remember_me = value; LoginUser.Remember_me = value; OnPropertyChanged(() => Remember_me); }
        }

        private LoginUserModel _loginUser;
        public LoginUserModel LoginUser
        {
            get { if (_loginUser == null) { _loginUser = new LoginUserModel(); } return _loginUser; }
            set { _loginUser = value; OnPropertyChanged(() => LoginUser); }
        }

        /// <summary>
        /// Each command is created once on first read and reused, bound to one of the private
        /// action methods further down.
        /// </summary>
        private DelegateCommand _loginCommand;
        public DelegateCommand LogInCommand
        {
            get
            {
                if (_loginCommand == null)
                {
                    _loginCommand = new DelegateCommand(LogInAction);
                }
                return _loginCommand;
            }
        }

        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get { if (_Is_busyModel == null) { _Is_busyModel = new IsBusyModel(); } return _Is_busyModel; }
            set { _Is_busyModel = value; OnPropertyChanged(() => Is_BusyModel); }
        }

        private DelegateCommand _addRepositoryCommand;
        public DelegateCommand AddRepositoryCommand
        {
            get
            {
                if (_addRepositoryCommand == null)
                {
                    _addRepositoryCommand = new DelegateCommand(AddRepositoryAction);
                }
                return _addRepositoryCommand;
            }
        }

        private DelegateCommand _removeRepositoryCommand;
        public DelegateCommand RemoveRepositoryCommand
        {
            get
            {
                if (_removeRepositoryCommand == null)
                {
                    _removeRepositoryCommand = new DelegateCommand(RemoveRepositoryAction);
                }
                return _removeRepositoryCommand;
            }
        }

        private DelegateCommand _editRepositoryCommand;
        public DelegateCommand EditRepositoryCommand
        {
            get
            {
                if (_editRepositoryCommand == null)
                {
                    _editRepositoryCommand = new DelegateCommand(EditRepositoryAction);
                }
                return _editRepositoryCommand;
            }
        }
        /// <summary>
        /// Both this getter and TrialDataVisibity's recompute both backing fields from
        /// TrialValidator.HasLicKey on every read, so exactly one of them reads "Visible". A value
        /// passed to either setter lasts only until the next read; its lasting effect is the change
        /// notice.
        /// </summary>
        private string _LicenceDataVisibity = "Hidden";
        public string LicenceDataVisibility
        {
            get
            {
                if (TrialValidator.Instance.HasLicKey)
                {
                    _LicenceDataVisibity = "Visible";
                    _TrialDataVisibity = "Hidden";
                }
                else
                {
                    _LicenceDataVisibity = "Hidden";
                    _TrialDataVisibity = "Visible";
                }
                return _LicenceDataVisibity;
            }
            set
            { _LicenceDataVisibity = value; OnPropertyChanged(() => LicenceDataVisibility); }
        }
        private string _TrialDataVisibity = "Visible";
        /// <summary>
        /// Mirrors LicenceDataVisibility: "Visible" only while TrialValidator reports no licence
        /// key, otherwise "Hidden".
        /// </summary>
        public string TrialDataVisibity
        {
            get
            {
                if (TrialValidator.Instance.HasLicKey)
                {
                    _LicenceDataVisibity = "Visible";
                    _TrialDataVisibity = "Hidden";
                }
                else
                {
                    _LicenceDataVisibity = "Hidden";
                    _TrialDataVisibity = "Visible";
                }
                return _TrialDataVisibity;
            }
            set
            { _TrialDataVisibity = value; OnPropertyChanged(() => TrialDataVisibity); }
        }

        private LicenceDetails _LICENSEDATA = null;
        /// <summary>
        /// The first read builds details for TreeData's selected repository through
        /// FillLicenseDetails. The result is cached until the setter assigns a new object.
        /// </summary>
        public LicenceDetails LICENSEDATA
        {
            get
            {
                if ((_LICENSEDATA == null))
                    _LICENSEDATA = FillLicenseDetails();
                return _LICENSEDATA;
            }
            set
            {
                try
                {
                    // The incoming object is filled in place by ParseLicenseDetails from its own
                    // FileData. Both visibility properties are then re-notified because HasLicKey
                    // may have changed. An exception before the assignment leaves the stored value
                    // as it was and is only logged.
                    Logger4Net.Write(LogLevel.Info, "set_LicenseData : " + value);
                    LicenceDetails clone = value;
                    ParseLicenseDetails(ref clone);
                    _LICENSEDATA = clone;
                    OnPropertyChanged(() => LICENSEDATA);
                    OnPropertyChanged(() => TrialDataVisibity);
                    OnPropertyChanged(() => LicenceDataVisibility);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        private LicenceDetails FillLicenseDetails()
        {
            // Starts from an empty LicenceDetails and fills it for the selected repository. First
            // come the registration record (or a new URegData when RegManager returns null) with
            // the current trial count, then the raw key file bytes. Any exception, for example a
            // file yielding fewer than six fields so that lstData[5] throws, discards everything
            // and returns a fresh empty LicenceDetails.
            LicenceDetails licenceDetails = new LicenceDetails();
            try
            {
                URegData inputData = new URegData();
                inputData = RegManager.GetRegistrationData(TreeData.SelectedRepository);
                if (inputData == null)
                {
                    inputData = new URegData();
                }
                inputData.TrialRemaining = TrialValidator.Instance.TrialRemaining;
                licenceDetails.RegisteredData = inputData;
                licenceDetails.FileData = RegManager.GetRegFileData(TreeData.SelectedRepository);
                byte[] fileData = licenceDetails.FileData;
                if (fileData != null)
                {
                    LicenseFileParser parser = new LicenseFileParser(fileData);
                    // Every parse in this class sets PositionOffSet to 100 and passes each
                    // returned field through Crypt with the configured SecurityKey and the false
                    // flag. That is the same flag UpdateRepositories uses on passwords read from
                    // Repository.xml, the reverse of the true pass before writing.
                    parser.PositionOffSet = 100;
                    List<string> allFields = parser.Process();
                    parser.Dispose();
                    List<string> lstData = new List<string>();
                    foreach (string item in allFields)
                    {
                        lstData.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                    }
                    // Fields are positional: 0 company, 1 contact email, 2 licence type, 3 start
                    // date, 4 end date, 5 user count, and an optional 6 holding the comma list of
                    // tools. Dates are run through ParseRequestDate and stored as that value's
                    // ToString output.
                    licenceDetails.CompanyName = Convert.ToString(lstData[0]);
                    licenceDetails.ContactEmail = Convert.ToString(lstData[1]);
                    licenceDetails.LicenseType = Convert.ToString(lstData[2]);
                    licenceDetails.LicenseStartDate = TreeData.ParseRequestDate(Convert.ToString(lstData[3])).ToString();
                    licenceDetails.LicenseEndDate = TreeData.ParseRequestDate(Convert.ToString(lstData[4])).ToString();
                    licenceDetails.NoOfUsers = Convert.ToString(lstData[5]);

                    // With a tool list, every flag is cleared first and then only the listed names
                    // are ticked, matched on trimmed upper-case text; a list of only commas ticks
                    // OBIEE. Without field 6 the licence counts as OBIEE only, so a six-field file
                    // yields Soft_type "OBIEE" with that entry alone selected.
                    if (lstData.Count > 6)
                    {
                        licenceDetails.Soft_type = Convert.ToString(lstData[6]);
                        string types = licenceDetails.Soft_type;
                        string[] type = types.Split(new string[] { "," },StringSplitOptions.RemoveEmptyEntries);
                        foreach(var obj in licenceDetails.BISoftwareTypes)
                        {
                            obj.IsSelected = false;
                        }
                        if(type!=null && type.Length>0)
                        {
                            foreach(var software in type)
                            {
                                BISoftwareType obj = licenceDetails.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == software.ToUpper().Trim()).FirstOrDefault();
                                if (obj != null)
                                {
                                    obj.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            BISoftwareType obj = licenceDetails.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == BISoftware.OBIEE.ToString().ToUpper().Trim()).FirstOrDefault();
                            if (obj != null)
                            {
                                obj.IsSelected = true;
                            }
                        }
                       
                    }
                    else
                    {
                        licenceDetails.Soft_type = BISoftware.OBIEE.ToString();
                        BISoftwareType obj = licenceDetails.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == BISoftware.OBIEE.ToString().ToUpper().Trim()).FirstOrDefault();
                        if (obj != null)
                        {
                            obj.IsSelected = true;
                        }
                    }
                }
            }
            catch
            {
                licenceDetails = new LicenceDetails();
            }
            return licenceDetails;
        }
        /// <summary>
        /// Uses the same parsing as FillLicenseDetails but writes into the object passed in, driven
        /// by that object's own FileData; a null FileData changes nothing. Fields assigned before
        /// an exception stay assigned, because the catch only logs.
        /// </summary>
        private void ParseLicenseDetails(ref LicenceDetails inputData)
        {
            byte[] fileData = inputData.FileData;
            try
            {
                if (fileData != null)
                {
                    LicenseFileParser parser = new LicenseFileParser(fileData);
                    parser.PositionOffSet = 100;
                    List<string> allFields = parser.Process();
                    parser.Dispose();
                    List<string> lstData = new List<string>();
                    foreach (string item in allFields)
                    {
                        lstData.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                    }
                    inputData.CompanyName = Convert.ToString(lstData[0]);
                    inputData.ContactEmail = Convert.ToString(lstData[1]);
                    inputData.LicenseType = Convert.ToString(lstData[2]);
                    inputData.LicenseStartDate = TreeData.ParseRequestDate(Convert.ToString(lstData[3])).ToString();
                    inputData.LicenseEndDate = TreeData.ParseRequestDate(Convert.ToString(lstData[4])).ToString();
                    inputData.NoOfUsers = Convert.ToString(lstData[5]);

                    if (lstData.Count > 6)
                    {
                        inputData.Soft_type = Convert.ToString(lstData[6]);
                        string types = inputData.Soft_type;
                        string[] type = types.Split(new string[] { "," },StringSplitOptions.RemoveEmptyEntries);
                        foreach (var obj in inputData.BISoftwareTypes)
                        {
                            obj.IsSelected = false;
                        }
                        if (type != null && type.Length > 0)
                        {
                            foreach (var software in type)
                            {
                                BISoftwareType obj = inputData.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == software.ToUpper().Trim()).FirstOrDefault();
                                if (obj != null)
                                {
                                    obj.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            BISoftwareType obj = inputData.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == BISoftware.OBIEE.ToString().ToUpper().Trim()).FirstOrDefault();
                            if (obj != null)
                            {
                                obj.IsSelected = true;
                            }
                        }

                    }
                    else
                    {
                        inputData.Soft_type = BISoftware.OBIEE.ToString();
                        BISoftwareType obj = inputData.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == BISoftware.OBIEE.ToString().ToUpper().Trim()).FirstOrDefault();
                        if (obj != null)
                        {
                            obj.IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion COLLECTION PROPERTIES

        #region INITIATILIZE

        /// <summary>
        /// Takes the shared repository list from TreeModelData. Only when the list has entries is
        /// TreeData's selected repository routed through the SelectedRepository setter, so licence
        /// details and saved credentials load as the view model is created.
        /// </summary>
        public LogInViewModel()
        {
            Repositories = TreeData.Repositories;
            if (Repositories != null && Repositories.Count > 0)
            {
                SelectedRepository = TreeData.SelectedRepository;
            }
            // The handler is attached once here. Each later OnInitalize raised through
            // EventsHandler makes this instance re-announce its repository list, selection and
            // user.
            EventsHandler.OnInitalize += new EventHandler<CommonEventArgs>(EventsHandler_OnInitalize);
        }

        /// <summary>
        /// Only raises change notices; nothing from the event arguments is read.
        /// </summary>
        private void EventsHandler_OnInitalize(object sender, CommonEventArgs e)
        {
            OnPropertyChanged(() => Repositories);
            OnPropertyChanged(() => SelectedRepository);
            OnPropertyChanged(() => LoginUser);
        }
        #endregion INITIALIZE


        /// <summary>
        /// Login path driven by the stored key file. An end date not yet reached goes on to
        /// LogInActionCode, while a key file that is absent or fails to parse falls back to the
        /// registration record or, failing that, the registration dialog.
        /// </summary>
        public void LogInAction_Old(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            byte[] fileData = null;
            try
            {
                fileData = RegManager.GetRegFileData(SelectedRepository);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                fileData = null;
            }
            if (fileData != null)
            {
                try
                {
                    LicenseFileParser parser = new LicenseFileParser(fileData);
                    parser.PositionOffSet = 100;
                    List<string> allFields = parser.Process();
                    parser.Dispose();
                    List<string> lstData = new List<string>();
                    foreach (string item1 in allFields)
                    {
                        lstData.Add(SecurityCryptography.Crypt(item1, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                    }

                    // An end date at or after the current moment continues to LogInActionCode.
                    // Otherwise an alert is shown and logged, and the method ends without opening
                    // any dialog.
                    DateTime requestEndDate = TreeData.ParseRequestDate(Convert.ToString(lstData[4]));
                    if (requestEndDate >= DateTime.Now )
                    {
                        LogInActionCode(item);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005").ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    // Setting fileData to null after a parse failure sends a damaged file down the
                    // same path as having no file at all.
                    fileData = null;
                }
            }
            if (fileData == null)
            {
                bool hasRecord = RegManager.CheckRegData(SelectedRepository);

                if (hasRecord)
                {
                    LogInActionCode(item);
                }
                else
                {
                    // Without a registration record the registration dialog opens. The window
                    // passed in as item is closed with DialogResult true only if LoginUser reports
                    // a completed login afterwards.
                    LicenseInformation();
                    RadWindow _myWindow = (RadWindow)item;
                    if (LoginUser != null && LoginUser.IsLoggedin)
                    {
                        _myWindow.Owner = Application.Current.MainWindow;
                        _myWindow.DialogResult = true;
                        _myWindow.Close();
                    }
                }
            }
        }

        public URegData UDATA
        {
            get { return _UDATA; }
            set { _UDATA = value; OnPropertyChanged(() => UDATA); }
        }

        /// <summary>
        /// Never returns null: an unset path reads back as an empty string, which SaveLicenceAction
        /// treats as no file chosen.
        /// </summary>
        public string LicKeyFile
        {
            get
            {
                if (string.IsNullOrEmpty(_licKeyFile))
                {
                    _licKeyFile = string.Empty;
                }
                return _licKeyFile;
            }
            set { _licKeyFile = value; OnPropertyChanged(() => LicKeyFile); }
        }

        private DelegateCommand _browseCommand;
        public DelegateCommand BrowseCommand
        {
            get
            {
                if (_browseCommand == null)
                {
                    _browseCommand = new DelegateCommand(BrowseAction);
                }
                return _browseCommand;
            }
        }

        private DelegateCommand _SaveLicenceCommand;
        public DelegateCommand SaveLicenceCommand
        {
            get
            {
                if (_SaveLicenceCommand == null)
                {
                    _SaveLicenceCommand = new DelegateCommand(SaveLicenceAction);
                }
                return _SaveLicenceCommand;
            }
        }

        private DelegateCommand _SaveSoftwareSelectionCommand;
        public DelegateCommand SaveSoftwareSelectionCommand
        {
            get
            {
                if (_SaveSoftwareSelectionCommand == null)
                {
                    _SaveSoftwareSelectionCommand = new DelegateCommand(SaveSoftwareSelectionAction);
                }
                return _SaveSoftwareSelectionCommand;
            }
        }

        public string TabCmdPath
        {
            get { return _TabCmdPath; }
            set { _TabCmdPath = value; OnPropertyChanged(() => TabCmdPath); }
        }

        /// <summary>
        /// Offers .lic files under a default file name. The chosen path is only stored in
        /// LicKeyFile, and a cancelled dialog (ShowDialog returning false) leaves it unchanged. The
        /// path is checked later by SaveLicenceAction.
        /// </summary>
        private void BrowseAction(object item)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = "BIValidatorLicense";
            dialog.DefaultExt = ".lic";
            dialog.Filter = String.Format("Documents ({0})|*{0}", ".lic");
            if (dialog.ShowDialog().Value)
            {
                string filename = dialog.FileName;
                LicKeyFile = filename;
            }
        }

        private DelegateCommand _SelectTabCmdCommand;
        public DelegateCommand SelectTabCmdCommand
        {
            get
            {
                if (_SelectTabCmdCommand == null)
                {
                    _SelectTabCmdCommand = new DelegateCommand(SelectTabCmdAction);
                }
                return _SelectTabCmdCommand;
            }
        }

        private DelegateCommand _SelectSoftCommand;
        public DelegateCommand SelectSoftCommand
        {
            get
            {
                if (_SelectSoftCommand == null)
                {
                    _SelectSoftCommand = new DelegateCommand(SelectSoftAction);
                }
                return _SelectSoftCommand;
            }
        }

        /// <summary>
        /// Ticks the collection entry whose softwareType equals that of the passed item; it never
        /// clears a tick. A parameter that is not a BISoftwareType makes the cast throw, and the
        /// catch logs it.
        /// </summary>
        private void SelectSoftAction(object obj)
        {
            try
            {
                BISoftwareType softtype = (BISoftwareType)obj;
                BISoftwareType soft = BISoftwareTypes.Where(r => r.softwareType == softtype.softwareType).FirstOrDefault();
                if (soft != null)
                {
                    soft.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Uses the Windows Forms folder picker with its new-folder button hidden. Only OK updates
        /// TabCmdPath, which SaveSoftwareSelectionAction and UpdateRepositories later write into
        /// the saved repository data.
        /// </summary>
        private void SelectTabCmdAction(object item)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string path = dialog.SelectedPath;
                TabCmdPath = path;
            }
        }

        /// <summary>
        /// Stores a chosen key file for TreeData's selected repository. The steps run in this
        /// order: check the path, read the bytes, update or insert the key record, refresh trial
        /// status in both places, reload licence details, then report. An empty path alerts at the
        /// end. A path that does not exist or lacks the .lic extension alerts and returns without
        /// clearing LicKeyFile.
        /// </summary>
        private void SaveLicenceAction(object item)
        {
            if (!string.IsNullOrEmpty(LicKeyFile))
            {
                // Path.GetExtension keeps the dot and the comparison is case-sensitive, so
                // "key.lic" passes while "KEY.LIC" and "key.txt" are rejected.
                if (!File.Exists(LicKeyFile) || Path.GetExtension(LicKeyFile) != ".lic")
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV020"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV020").ToString());
                    return;
                }
                Repository repository = TreeData.SelectedRepository;
                UDATA.URDATA = File.ReadAllBytes(LicKeyFile);
                // CheckRegFileData decides between update and insert, so a repository with a key
                // record gets it overwritten rather than duplicated. Both calls return the success
                // flag that picks the final alert.
                bool response = RegManager.CheckRegFileData(repository);
                if (response)
                {
                    response = RegManager.UpdateKeyFileData(repository, UDATA);
                }
                else
                {
                    response = RegManager.InsertKeyFileData(repository, UDATA);
                }
                // Trial status is refreshed even when storing failed. The version text is
                // republished only when the reloaded details report a licence key.
                TrialValidator.Instance.UpdateTrialStatus();
                TrialValidator.Instance.UpdateTrialStatusExecutableDirectory();
                TrialValidator.Instance.LoadLicenceDetails(repository);
                if (TrialValidator.Instance.HasLicKey)
                {
                    TrialValidator.Instance.DisplayText = "";
                    TreeData.VersionInfo = TrialValidator.Instance.DisplayText;
                    EventsHandler.RaiseOnInitalize(this, new CommonEventArgs { IsInitialize = true, Data = TreeData.VersionInfo });
                }
                if (response)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV021"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV021").ToString());
                    Is_BusyModel.SetBusyIndicator(false);
                    // Closes the licence dialog opened by LicenseTrialExpired; the admin options page has none.
                    _ExpiredWindow?.Close();
                }
                else
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV022"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV022").ToString());
                    Is_BusyModel.SetBusyIndicator(false);
                }
                // The path is cleared after either outcome, so another save needs a new browse.
                LicKeyFile = "";
                return;
            }
            RadWindow.Alert(new DialogParameters()
            {
                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV019"),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV019").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Reconciles two copies of the key file, one from the executable directory and one stored
        /// for the repository, by their end dates in field 4. The copy with the later end date is
        /// written over the other, and a tie counts in favour of the executable-directory copy. The
        /// repository copy is then re-read from RegManager and returned, including after a logged
        /// parse failure.
        /// </summary>
        private byte[] CompareExecDirectoryAndRepositoryLicense(byte[] fileDataExecDirectory, byte[] fileData)
        {
            try
            {
                URegData updatedDataExecDirectory = new URegData();
                updatedDataExecDirectory.URDATA = fileDataExecDirectory;
                URegData updatedData = new URegData();
                updatedData.URDATA = fileData;

                LicenseFileParser parser = new LicenseFileParser(fileDataExecDirectory);
                parser.PositionOffSet = 100;
                List<string> allFields = parser.Process();
                parser.Dispose();
                List<string> lstData = new List<string>();
                foreach (string item1 in allFields)
                {
                    lstData.Add(SecurityCryptography.Crypt(item1, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                }

                LicenseFileParser repositoryParser = new LicenseFileParser(fileData);
                repositoryParser.PositionOffSet = 100;
                List<string> repositoryFields = repositoryParser.Process();
                repositoryParser.Dispose();
                List<string> lstRepositoryData = new List<string>();
                foreach (string item2 in repositoryFields)
                {
                    lstRepositoryData.Add(SecurityCryptography.Crypt(item2, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                }

                // Adding 23:59:59 to both sides leaves the comparison unchanged. The second test
                // holds whenever the first fails, so once both files parse exactly one of the two
                // writes runs.
                TimeSpan endtime = new TimeSpan(23, 59, 59);
                if (TreeData.ParseRequestDate(Convert.ToString(lstData[4])).Add(endtime) >= TreeData.ParseRequestDate(Convert.ToString(lstRepositoryData[4])).Add(endtime))
                {
                    //Exec directory file is  bigger than repository
                    RegManager.UpdateKeyFileData(SelectedRepository, updatedDataExecDirectory);
                }
                else if (TreeData.ParseRequestDate(Convert.ToString(lstRepositoryData[4])).Add(endtime) >= TreeData.ParseRequestDate(Convert.ToString(lstData[4])).Add(endtime))
                {
                    //replace with new license file 
                    RegManager.UpdateKeyFileDataExecutableDirectory(SelectedRepository, updatedData);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            fileData = RegManager.GetRegFileData(SelectedRepository);
            return fileData;
        }

        /// <summary>
        /// Asynchronouse version of LogInAction
        /// </summary>
        /// <param name="item"></param>
        public async void LogInAction(object item)
        {
            // The message is reset to blue before any check so an earlier error does not linger.
            // The checks run in a fixed order: inputs, repository version, trial, licence, tool
            // selection, then credentials in LogInActionCodeNew. Each failure clears the busy
            // indicator and returns.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            LoginUser.Message = string.Empty;
            LoginUser.MessageBrush = Brushes.Blue;
            if (SelectedRepository != null)
            {
                // ValidateInputs needs a non-null SelectedRepository, which this branch
                // guarantees. Its combined text becomes the red login message.
                ValidationMessage validationInfo = ValidateInputs();

                if (!validationInfo.IsValid)
                {
                    LoginUser.Message = validationInfo.Message;
                    LoginUser.MessageBrush = Brushes.Red;
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Executing Scripts ...");
                // The version check is awaited with a fresh logwindow, and a false result stops
                // the login with an alert.
                bool upgrade = await RepositoryUpgrade.CheckRepositoryVersion(SelectedRepository, new logwindow());
                if (!upgrade)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002").ToString());
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }
                else
                {
                    // When TrialValidator is invalid, the returned text picks the alert. Empty
                    // text gives the generic message plus the licence dialog. Any other text,
                    // including an exception string from the check itself, is shown as it is,
                    // without the dialog.
                    string text = CheckTrialDataAndLicenseAvalability();
                    if (!TrialValidator.Instance.IsValid)
                    {
                        if (string.IsNullOrEmpty(text.Trim()))
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV001"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV001").ToString());
                            LicenseTrialExpired();
                        }
                        else
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = text,
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, text.ToString());
                        }
                        Is_BusyModel.SetBusyIndicator(false);
                        return;
                    }
                    else
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Checking License ...");
                        // Soft_type is primed with the repository's tools, but
                        // CheckLicenseDataAndValidate may replace LICENSEDATA with values parsed
                        // from the key file. BISoftwareTypes caches whichever Soft_type is current
                        // when it is first read.
                        LicenseModelData.Instance.LICENSEDATA.Soft_type = SelectedRepository.SoftwareTypes;
                        bool isLicense = CheckLicenseDataAndValidate();
                        if (!isLicense)
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005").ToString());
                            LicenseTrialExpired();
                            Is_BusyModel.SetBusyIndicator(false);
                            return;
                        }
                        // Loading TabCmdPath from the repository first means a tool-selection save
                        // below writes the same path back rather than an empty one.
                        TabCmdPath = SelectedRepository.TabCmdPath;
                        // When the repository has no tools saved,
                        // CheckSoftwareSelectionAvalability ticks them all and returns false. The
                        // modal selection window then opens pre-ticked, and after it closes
                        // Soft_type is re-read from the repository's SoftwareTypes.
                        bool val = CheckSoftwareSelectionAvalability();
                        if (!val)
                        {
                            SoftwareSelectionWindow();
                            LicenseModelData.Instance.LICENSEDATA.Soft_type = SelectedRepository.SoftwareTypes;
                            
                        }
                        if(!string.IsNullOrEmpty(LicenseModelData.Instance.LICENSEDATA.Soft_type))
                        {
                            string softwaretypes = string.Empty;
                            // Repository tools are narrowed to those the licence names, using a
                            // case-insensitive substring test. For example, repository
                            // "TABLEAU,COGNOS" with licence "OBIEE,TABLEAU" builds "TABLEAU," and
                            // stores "TABLEAU". If nothing matches, the built string is empty,
                            // SoftwareTypes keeps its old value, and UpdateRepositories still
                            // saves.
                            string[] userSoftwaretype = SelectedRepository.SoftwareTypes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            foreach(string user in userSoftwaretype)
                            {
                                if(LicenseModelData.Instance.LICENSEDATA.Soft_type.ToUpper().Contains(user.ToUpper()))
                                {
                                    softwaretypes = softwaretypes + user + ",";
                                }
                            }
                            if (softwaretypes.EndsWith(","))
                            {
                                SelectedRepository.SoftwareTypes = softwaretypes.Substring(0, softwaretypes.Length - 1);
                            }
                            UpdateRepositories();
                        }
                        

                        Is_BusyModel.SetBusyIndicator(true, "Loading Data ...");
                        // The cached tool list is handed to LicenseModelData before the credential
                        // step. LogInActionCodeNew runs the repository version check a second time
                        // before it continues.
                        LicenseModelData.Instance.BISoftwareTypes = BISoftwareTypes;
                        LogInActionCodeNew(item);
                    }
                }
            }
            else
            {
                // With no repository selected, the alert and the busy reset are sent through
                // ApplicationDispatcher instead of running inline as the other alerts here do.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV060"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV060").ToString());

                    Is_BusyModel.SetBusyIndicator(false);

                });

            }
        }

        /// <summary>
        /// Does the credential check and data load after licensing has passed. After a repeated
        /// version check it clears TreeData and runs the database work on a background thread.
        /// ReVerifyLicenseData and closing the login window are sent back through
        /// ApplicationDispatcher.
        /// </summary>
        public async void LogInActionCodeNew(object item)
        {
            bool upgrade = await RepositoryUpgrade.CheckRepositoryVersion(SelectedRepository, new logwindow());
            if (!upgrade)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002").ToString());
                Is_BusyModel.SetBusyIndicator(false);
                return;
            }
            // TreeData is cleared before the worker starts, so the tree is empty while credentials
            // are checked and stays empty if they fail, since fillRepositoryCollections is only
            // reached on success.
            TreeData.Clear();
            logwindow log = new logwindow();
            Thread uploadThread = new Thread(new ThreadStart(delegate
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                bool result = false;
                try
                {
                    ConfigurationHelper.SetCultureSettings();

                    if (SelectedRepository != null)
                    {
                        string message = "";
                        // ValidateLoginCredentials returns success plus an out message. On failure
                        // an empty message is replaced by a generic one from the message
                        // collection.
                        result = DBManager.ValidateLoginCredentials(SelectedRepository, LoginUser, out message);

                        if (!result)
                        {
                            if (!string.IsNullOrEmpty(message))
                                LoginUser.Message = message;
                            else
                                LoginUser.Message = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV159").ToString();
                            LoginUser.MessageBrush = Brushes.Red;
                            LoginUser.IsLoggedin = false;
                            Is_BusyModel.SetBusyIndicator(false);
                            // This return still runs the finally block, so UpdateRepositories is
                            // dispatched even after a failed login.
                            return;
                        }
                        LoginUser.IsLoggedin = true;
                        LoginUser.Message = string.Empty;
                        LoginUser.MessageBrush = Brushes.Black;
                        TreeData.LoginCredentials = LoginUser;
                        // LastLogin is what RemoveRepositoryAction sorts on when it picks the next
                        // repository. With Remember_me off, the stored user name and password are
                        // blanked, so the next save writes them empty.
                        SelectedRepository.LastLogin = DateTime.Now;
                        if (Remember_me)
                        {
                            SelectedRepository.Login_UserName = LoginUser.LoginUserName;
                            SelectedRepository.Login_Password = LoginUser.LoginPassword;
                            SelectedRepository.Remember_me = true;
                        }
                        else
                        {
                            SelectedRepository.Login_UserName = string.Empty;
                            SelectedRepository.Login_Password = string.Empty;
                            SelectedRepository.Remember_me = false;
                        }
                        
                        TreeData.SelectedRepository = SelectedRepository;
                        // Groups are fetched only when LoginUser has none yet, so a LoginUser
                        // already carrying groups keeps them.
                        if (LoginUser.AccessGroups == null)
                        {
                            DBManager.GetUserGroups(SelectedRepository, LoginUser);
                        }
                        TreeData.fillRepositoryCollections(SelectedRepository);
                        TreeData.NotifyCollectionChange(eModel.BIValidator);

                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            ReVerifyLicenseData();
                            Is_BusyModel.SetBusyIndicator(false);
                            if (item != null)
                            {
                                // Only the simple type name is compared, so a subclass of
                                // RadWindow passed as item stays open. A match is closed with
                                // DialogResult true and the main window as owner.
                                if (item.GetType().Name == typeof(RadWindow).Name)
                                {
                                    RadWindow myWindow = (RadWindow)item;
                                    myWindow.Owner = Application.Current.MainWindow;
                                    myWindow.DialogResult = true;
                                    myWindow.Close();
                                }
                            }
                        });
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV060"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV060").ToString());

                            Is_BusyModel.SetBusyIndicator(false);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the worker shows and logs a generic alert; the exception
                    // object itself is not logged here.
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV059"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV059").ToString());
                        Is_BusyModel.SetBusyIndicator(false);
                    });

                }
                finally
                {
                    // The finally runs after success, failure and exceptions alike. The save goes
                    // to a second background thread whose only job is to dispatch
                    // UpdateRepositories to the UI dispatcher, and the busy indicator is turned
                    // off without waiting for it.
                    Thread saveThread = new Thread(new ThreadStart(delegate
                    {
                        ApplicationDispatcher.Instance.Dispatch(delegate {
                            UpdateRepositories();
                        });
                    }));
                    saveThread.IsBackground = true;
                    saveThread.Start();
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }));
            // As a background thread, the worker does not keep the process alive if the
            // application shuts down while it runs.
            uploadThread.IsBackground = true;
            uploadThread.Start();
        }

        /// <summary>
        /// Login path used by LogInAction_Old. It runs a version check, a fixed pause, a trial
        /// check, and then validates credentials on a background thread, passing true as the extra
        /// argument to ValidateLoginCredentials.
        /// </summary>
        public async void LogInActionCode(object item)
        {
            bool upgrade = await RepositoryUpgrade.CheckRepositoryVersion(SelectedRepository, new logwindow());
            if (!upgrade)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002").ToString());
                Is_BusyModel.SetBusyIndicator(false);
                return;
            }
            // Blocks whichever thread resumes after the await for 30 seconds before licence
            // details are loaded.
            Thread.Sleep(30000);
            string text = TrialValidator.Instance.LoadLicenceDetails(SelectedRepository);
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            if (!TrialValidator.Instance.IsValid)
            {
                if (string.IsNullOrEmpty(text.Trim()))
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV001"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV001").ToString());
                    LicenseTrialExpired();
                }
                else
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = text,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, text.ToString());
                }
                Is_BusyModel.SetBusyIndicator(false);
                return;
            }
            TreeData.Clear();
            logwindow log = new logwindow();
            Thread loginThread = new Thread(new ThreadStart(delegate
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                try
                {
                    ConfigurationHelper.SetCultureSettings();

                    if (SelectedRepository != null)
                    {
                        // Validation runs on the worker thread. On failure the message comes from
                        // _message, which ValidateInputs has just written.
                        bool isValid = ValidateInputs().IsValid;
                        if (!isValid)
                        {
                            LoginUser.Message = _message;
                            LoginUser.MessageBrush = Brushes.Red;
                            LoginUser.IsLoggedin = false;
                            Is_BusyModel.SetBusyIndicator(false);
                            return;
                        }
                        string message = "";
                        bool result = DBManager.ValidateLoginCredentials(SelectedRepository, LoginUser, out message, true);
                        if (!result)
                        {
                            // Unlike LogInActionCodeNew, a failed check here always shows the
                            // generic message; the out message is not used.
                            LoginUser.Message = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV159").ToString();
                            LoginUser.MessageBrush = Brushes.Red;
                            LoginUser.IsLoggedin = false;
                            Is_BusyModel.SetBusyIndicator(false);
                            return;
                        }
                        LoginUser.IsLoggedin = true;
                        LoginUser.Message = string.Empty;
                        LoginUser.MessageBrush = Brushes.Black;
                        TreeData.LoginCredentials = LoginUser;
                        TreeData.fillRepositoryCollections(SelectedRepository);

                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            ReVerifyLicenseData();
                            Is_BusyModel.SetBusyIndicator(false);
                            if (item != null)
                            {
                                if (item.GetType().Name == typeof(RadWindow).Name)
                                {
                                    RadWindow myWindow = (RadWindow)item;
                                    myWindow.Owner = Application.Current.MainWindow;
                                    myWindow.DialogResult = true;
                                    myWindow.Close();
                                }
                            }
                        });
                        // SMTP settings are loaded on the worker thread after the closing work has
                        // been handed to the dispatcher.
                        TreeData.FillSMTPSettings(SelectedRepository);
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV060"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV060").ToString());

                            Is_BusyModel.SetBusyIndicator(false);
                        });
                    }
                }
                catch (Exception)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV059"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV059").ToString());
                        Is_BusyModel.SetBusyIndicator(false);
                    });
                }
            }));
            loginThread.IsBackground = true;
            loginThread.Start();
            // The busy indicator is turned off right after the thread starts, without waiting for
            // it. The worker turns it back on as its first step.
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Saves the selected repository into Repository.xml under the application directory. It
        /// reads the current file and runs both passwords through Crypt with false, the reverse of
        /// the true pass used before writing. It then replaces the matching entry with
        /// SelectedRepository and writes a cloned list whose passwords go through Crypt with true.
        /// Exceptions anywhere are only logged.
        /// </summary>
        public void UpdateRepositories()
        {
            try
            {
                RepositoryCollection rc = null;
                string strSrcDirPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Repository");
                if (!Directory.Exists(strSrcDirPath))
                {
                    Directory.CreateDirectory(strSrcDirPath);
                }
                string filePath = System.IO.Path.Combine(strSrcDirPath, "Repository.xml");
                // A file that does not exist leaves rc null, which becomes an empty collection, so
                // the first save starts a new list.
                if (Directory.Exists(strSrcDirPath) && File.Exists(filePath))
                {
                    string xml = File.ReadAllText(filePath);
                    rc = XmlHelper.Deserialize<RepositoryCollection>(xml);
                    foreach (Repository repo in rc)
                    {
                        repo.Password = SecurityCryptography.Crypt(repo.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        repo.Login_Password = SecurityCryptography.Crypt(repo.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);

                    }
                }

                if (rc == null)
                {
                    rc = new RepositoryCollection();
                }

                // The position is found by Id, but the entry is removed by Name and
                // SelectedRepository is inserted at the found position. Example: file [A, B, C]
                // with B selected gives index 1, the old B is removed, and the current B goes back
                // in at 1, keeping the order.
                int repositoryIndex = rc.IndexOf(rc.Where(r => r.Id == SelectedRepository.Id).FirstOrDefault());
                rc.Remove(rc.Where(r => r.Name == SelectedRepository.Name).FirstOrDefault());
                rc.Insert(repositoryIndex, SelectedRepository);
                // Append is false, so the writer replaces the file's whole content.
                using (StreamWriter file = new StreamWriter(filePath, false))
                {

                    // Clone is an XML round trip, so running Crypt on the clone's passwords leaves
                    // SelectedRepository and the in-memory list unchanged.
                    RepositoryCollection cloneRc = Clone(rc);
                    // A non-blank TabCmdPath is written into every repository in the saved file,
                    // not only the selected one. A blank one keeps each repository's own value.
                    if (!string.IsNullOrWhiteSpace(TabCmdPath))
                    {
                        foreach (var cloneRepo in cloneRc)
                        {
                            cloneRepo.TabCmdPath = TabCmdPath;
                        }
                    }
                    foreach (Repository repo in cloneRc)
                    {
                        repo.Password = SecurityCryptography.Crypt(repo.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                        repo.Login_Password = SecurityCryptography.Crypt(repo.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                    }
                    file.Write(XmlHelper.Serialize(cloneRc));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Final licence gate, called from dispatched code in both login paths; it decides whether
        /// to navigate to the main window. A key file that parses with an end date not yet past
        /// navigates, and no key file but a registration record also navigates. No file and no
        /// record opens the registration dialog without navigating, and a parse failure shows the
        /// expiry alert and the licence dialog.
        /// </summary>
        public void ReVerifyLicenseData()
        {
            ConfigurationHelper.SetCultureSettings();

            byte[] fileData = null;
            try
            {
                fileData = RegManager.GetRegFileData(SelectedRepository);
                if (fileData != null)
                {
                    TrialValidator.Instance.UpdateTrialStatus();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                fileData = null;
            }
            if (fileData == null)
            {
                bool hasRecord = RegManager.CheckRegData(SelectedRepository);
                if (hasRecord)
                {
                    NavigateToMainWindow();
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }
                else
                {
                    LicenseInformation();
                }
            }
            if (fileData != null)
            {
                try
                {
                    LicenseFileParser parser = new LicenseFileParser(fileData);
                    parser.PositionOffSet = 100;
                    List<string> allFields = parser.Process();
                    parser.Dispose();
                    List<string> lstData = new List<string>();
                    foreach (string item in allFields)
                    {
                        lstData.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                    }
                    TimeSpan endtime = new TimeSpan(23, 59, 59);

                    // This branch needs the current time to be both before the start date and
                    // after the end of the end date. A file that is only past its end date matches
                    // neither this test nor the next, and the method returns with no alert and no
                    // navigation.
                    if (DateTime.Now < TreeData.ParseRequestDate(Convert.ToString(lstData[3])) &&
                        TreeData.ParseRequestDate(Convert.ToString(lstData[4])).Add(endtime) < DateTime.Now)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005").ToString());
                        LicenseTrialExpired();
                        Is_BusyModel.SetBusyIndicator(false);
                        return;
                    }
                    // Adding 23:59:59 to the parsed end date keeps a date-only end value valid
                    // until the last second of that day.
                    if (TreeData.ParseRequestDate(Convert.ToString(lstData[4])).Add(endtime) >= DateTime.Now)
                    {
                        NavigateToMainWindow();
                        Is_BusyModel.SetBusyIndicator(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);

                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV005").ToString());
                    LicenseTrialExpired();
                    Is_BusyModel.SetBusyIndicator(false);
                }

            }
        }

        /// <summary>
        /// Returns the text from LoadLicenceDetails, or the full exception string if loading
        /// throws. When a licence key is present, the trial display text is cleared and republished
        /// first.
        /// </summary>
        public string CheckTrialDataAndLicenseAvalability()
        {
            string retvalue = string.Empty;
            try
            {
                retvalue = TrialValidator.Instance.LoadLicenceDetails(SelectedRepository);
                if (TrialValidator.Instance.HasLicKey)
                {
                    TrialValidator.Instance.DisplayText = "";
                    TreeData.VersionInfo = TrialValidator.Instance.DisplayText;
                    EventsHandler.RaiseOnInitalize(this, new CommonEventArgs { IsInitialize = true, Data = TreeData.VersionInfo });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                retvalue = ex.ToString();
            }

            return retvalue;
        }

        /// <summary>
        /// Decides whether the selected repository may log in. When a key file exists, it also
        /// replaces LicenseModelData.LICENSEDATA with that file's parsed fields. A key file whose
        /// end date is not past gives true, and no file but a registration record gives true. With
        /// neither, the registration dialog's result is used, and the key file is re-read if a key
        /// was just added.
        /// </summary>
        public bool CheckLicenseDataAndValidate()
        {
            bool retValue = false;
            try
            {

                ConfigurationHelper.SetCultureSettings();

                byte[] fileData = null;
                try
                {
                    fileData = RegManager.GetRegFileData(SelectedRepository);
                    if (fileData != null)
                    {
                        TrialValidator.Instance.UpdateTrialStatus();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    fileData = null;
                }
                if (fileData == null)
                {
                    bool hasRecord = RegManager.CheckRegData(SelectedRepository);
                    if (hasRecord)
                    {
                        retValue = true;
                    }
                    else
                    {
                        retValue = LicenseInformation();
                        if (TrialValidator.Instance.HasLicKey)
                        {
                            try
                            {
                                fileData = RegManager.GetRegFileData(SelectedRepository);
                                if (fileData != null)
                                {
                                    TrialValidator.Instance.UpdateTrialStatus();
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                fileData = null;
                            }
                        }
                    }
                }
                if (fileData != null)
                {
                    try
                    {
                        LicenseFileParser parser = new LicenseFileParser(fileData);
                        parser.PositionOffSet = 100;
                        List<string> allFields = parser.Process();
                        parser.Dispose();
                        List<string> lstData = new List<string>();
                        foreach (string item in allFields)
                        {
                            lstData.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                        }

                        TimeSpan endtime = new TimeSpan(23, 59, 59);

                        if (DateTime.Now < TreeData.ParseRequestDate(Convert.ToString(lstData[3])) &&
                            TreeData.ParseRequestDate(Convert.ToString(lstData[4])).Add(endtime) < DateTime.Now)
                        {
                            retValue = false;
                        }
                        // retValue only changes when one of these tests fires. When neither does,
                        // it keeps its earlier value: false for a file that was already stored, or
                        // LicenseInformation's result when the file was just added.
                        if (TreeData.ParseRequestDate(Convert.ToString(lstData[4])).Add(endtime) >= DateTime.Now)
                        {
                            retValue = true;
                        }
                        // Dates are stored here as the raw field strings, while FillLicenseDetails
                        // stores ParseRequestDate's formatted output. The object built here
                        // replaces LICENSEDATA, including the Soft_type LogInAction set just
                        // before this call.
                        LicenceDetails licenceDetails = new LicenceDetails();
                        licenceDetails.CompanyName = Convert.ToString(lstData[0]);
                        licenceDetails.ContactEmail = Convert.ToString(lstData[1]);
                        licenceDetails.LicenseType = Convert.ToString(lstData[2]);
                        licenceDetails.LicenseStartDate = Convert.ToString(lstData[3]);
                        licenceDetails.LicenseEndDate = Convert.ToString(lstData[4]);
                        licenceDetails.NoOfUsers = Convert.ToString(lstData[5]);
                        if (lstData.Count > 6)
                        {
                            licenceDetails.Soft_type = Convert.ToString(lstData[6]);
                            string types = licenceDetails.Soft_type;
                            string[] type = types.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var obj in licenceDetails.BISoftwareTypes)
                            {
                                obj.IsSelected = false;
                            }
                            if (type != null && type.Length > 0)
                            {
                                foreach (var software in type)
                                {
                                    BISoftwareType obj = licenceDetails.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == software.ToUpper().Trim()).FirstOrDefault();
                                    if (obj != null)
                                    {
                                        obj.IsSelected = true;
                                    }
                                }
                            }
                            else
                            {
                                BISoftwareType obj = licenceDetails.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == BISoftware.OBIEE.ToString().ToUpper().Trim()).FirstOrDefault();
                                if (obj != null)
                                {
                                    obj.IsSelected = true;
                                }
                            }

                        }
                        else
                        {
                            licenceDetails.Soft_type = BISoftware.OBIEE.ToString();
                            BISoftwareType obj = licenceDetails.BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == BISoftware.OBIEE.ToString().ToUpper().Trim()).FirstOrDefault();
                            if (obj != null)
                            {
                                obj.IsSelected = true;
                            }
                        }
                        LicenseModelData.Instance.LICENSEDATA = licenceDetails;
                    }
                    catch (Exception)
                    {
                        // A parse failure returns false without logging, which LogInAction turns
                        // into the expiry alert and the licence dialog.
                        retValue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Shows the registration dialog modally and acts on the user's choice. It returns true
        /// only when a key file was stored and TrialValidator then reports a key, or when
        /// registration data was stored. A closed or cancelled dialog turns the busy indicator off
        /// and returns false.
        /// </summary>
        private bool LicenseInformation()
        {
            bool ret = false;
            try
            {
                RadWindow myWindow = new RadWindow() { Height = 350, Width = 400, Header = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV160").ToString(), Owner = Application.Current.MainWindow, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner };
                RegistrationBox registrationBox = new RegistrationBox();
                myWindow.Content = registrationBox;
                myWindow.ShowDialog();
                if (myWindow.DialogResult.HasValue)
                {
                    if (myWindow.DialogResult.Value)
                    {
                        if (registrationBox.ViewModel.LicKeyIsChecked)
                        {
                            // The key file path comes from the dialog's view model and the file is
                            // read in full. A read failure throws to the outer catch, which logs
                            // it and returns false.
                            registrationBox.ViewModel.UDATA.URDATA = File.ReadAllBytes(registrationBox.ViewModel.LicKeyFile);
                            bool response = RegManager.InsertKeyFileData(SelectedRepository, registrationBox.ViewModel.UDATA);
                            if (response)
                            {
                                // With && the executable-directory update runs only if the first
                                // update returned true. When both succeed the method returns at
                                // once, skipping the registration branch below even if it was also
                                // checked. If either returns false, control falls through to that
                                // branch.
                                if (TrialValidator.Instance.UpdateTrialStatus() && TrialValidator.Instance.UpdateTrialStatusExecutableDirectory())
                                {
                                    TrialValidator.Instance.LoadLicenceDetails(SelectedRepository);
                                    if (TrialValidator.Instance.HasLicKey)
                                    {
                                        ret = true;
                                        TrialValidator.Instance.DisplayText = "";
                                        TreeData.VersionInfo = TrialValidator.Instance.DisplayText;
                                        EventsHandler.RaiseOnInitalize(this, new CommonEventArgs { IsInitialize = true, Data = TreeData.VersionInfo });
                                    }
                                    return ret;
                                }
                            }
                            else
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007").ToString());
                                Is_BusyModel.SetBusyIndicator(false);
                            }

                        }
                        if (registrationBox.ViewModel.RegIsChecked)
                        {
                            // Only the InsertRegData result sets ret. On success every tool in
                            // soft_types is granted through LicenseModelData.
                            bool response = RegManager.InsertRegData(SelectedRepository, registrationBox.ViewModel.UDATA);
                            InsertToZoho.APIMethod("Leads", "insertRecords", "<ZOHO_AUTH_TOKEN>", registrationBox.ViewModel.UDATA.ZOHODATA);
                            if (response)
                            {
                                ret = true;
                                LicenseModelData.Instance.LICENSEDATA.Soft_type = soft_types;
                                Is_BusyModel.SetBusyIndicator(false);
                            }
                            else
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV008"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV008").ToString());

                                Is_BusyModel.SetBusyIndicator(false);
                            }

                        }
                        return ret;
                    }
                }
                Is_BusyModel.SetBusyIndicator(false);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Opens the licence dialog modally with this view model as its data context and keeps it
        /// in _ExpiredWindow. Control returns to the caller only after the dialog closes.
        /// </summary>
        private void LicenseTrialExpired()
        {
            try
            {
                _ExpiredWindow = new RadWindow();
                _ExpiredWindow.Owner = Application.Current.MainWindow;
                _ExpiredWindow.Height = 550;
                _ExpiredWindow.Width = 650;
                _ExpiredWindow.Header = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV160").ToString();
                _ExpiredWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                LicenceBox licenceBox = new LicenceBox() { DataContext = this };
                _ExpiredWindow.Content = licenceBox;
                _ExpiredWindow.ShowDialog();

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Syncs the ticks in BISoftwareTypes with the repository's saved tools and reports whether
        /// any were saved. Example: "TABLEAU, power_bi" ticks TABLEAU and POWER_BI and returns
        /// true, which it also does when a name matches nothing. An empty list ticks everything and
        /// returns false. A null SoftwareTypes throws before any flag changes, is logged, and
        /// returns false.
        /// </summary>
        public bool CheckSoftwareSelectionAvalability()
        {
            bool flag = false;
            try
            {
                string[] softwareTypes = SelectedRepository.SoftwareTypes.Split(new string[] {","},StringSplitOptions.RemoveEmptyEntries);
                foreach(var soft_type in BISoftwareTypes)
                {
                    soft_type.IsSelected = false;
                }
                if (softwareTypes != null && softwareTypes.Length > 0)
                {
                    flag = true;
                    foreach (var softwaretype in softwareTypes)
                    {
                        BISoftwareType soft = BISoftwareTypes.Where(r => r.softwareType.ToString().ToUpper().Trim() == softwaretype.ToUpper().Trim()).FirstOrDefault();
                        if (soft != null)
                        {
                            soft.IsSelected = true;
                        }
                    }
                }
                else
                {
                    foreach(var soft_type in BISoftwareTypes)
                    {
                        soft_type.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Opens the tool picker modally, bound to this view model, in _ExpiredWindow so
        /// SaveSoftwareSelectionAction can close it; LogInAction resumes only after it closes.
        /// </summary>
        void SoftwareSelectionWindow()
        {
            try
            {
                _ExpiredWindow = new RadWindow();
                _ExpiredWindow.Owner = Application.Current.MainWindow;
                _ExpiredWindow.Height = 500;
                _ExpiredWindow.Width = 850;
                _ExpiredWindow.Header = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV389").ToString();
                _ExpiredWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                BIToolSelection biTool = new BIToolSelection() { DataContext = this };
                _ExpiredWindow.Content = biTool;
                _ExpiredWindow.ShowDialog();

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Collects ticked tools in collection order as enum names joined by commas, so COGNOS and
        /// TABLEAU ticked gives "COGNOS,TABLEAU". With nothing ticked it alerts and returns,
        /// leaving the window open. Otherwise the list and TabCmdPath go into the selected
        /// repository, which is saved to Repository.xml before the window closes.
        /// </summary>
        void SaveSoftwareSelectionAction(object obj)
        {
            try
            {
                bool flag = false;
                string sof_types = string.Empty;
               
                foreach (var soft in BISoftwareTypes)
                {
                    if (soft.IsSelected)
                    {
                        sof_types = sof_types+soft.softwareType.ToString()+",";
                        flag = true;
                    }
                }
                if (sof_types.Trim().EndsWith(","))
                {
                    sof_types = sof_types.Trim().Substring(0, sof_types.Trim().Length - 1);
                }
                if (!flag)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV390"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV390").ToString());
                    return;
                }
                SelectedRepository.SoftwareTypes = sof_types;
                SelectedRepository.TabCmdPath = TabCmdPath;
                UpdateRepositories();
                _ExpiredWindow?.Close();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Checks that the selected repository has a name and that the user name is filled in. Each
        /// failure appends a newline and its message, and the leading newline is then removed, so
        /// both failing gives "first\nsecond" and none gives an empty text with IsValid true.
        /// SelectedRepository must not be null, which both callers check first.
        /// </summary>
        public ValidationMessage ValidateInputs()
        {
            ValidationMessage valMessage = new ValidationMessage();
            bool isValid = true;
            StringBuilder sBuilder = new StringBuilder("");
            if (string.IsNullOrEmpty(SelectedRepository.Name))
            {
                sBuilder.Append("\n" + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV161").ToString());
                isValid = false;
            }
            if (string.IsNullOrEmpty(LoginUser.LoginUserName))
            {
                sBuilder.Append("\n" + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV162"));
                isValid = false;
            }
            _message = sBuilder.ToString();
            if (sBuilder.ToString().StartsWith("\n"))
            {
                _message = _message.Substring(1);
            }
            valMessage.IsValid = isValid;
            valMessage.Message = _message;
            return valMessage;
        }

        /// <summary>
        /// The change event that switches regions is raised only when GlobalSharedData allows
        /// navigation, and only then is the busy indicator cleared here. Without Remember_me,
        /// LoginUser is replaced with an empty model so the login form no longer shows the typed
        /// credentials. TreeData.LoginCredentials still refers to the earlier object.
        /// </summary>
        public void NavigateToMainWindow()
        {
            if (Selvivik.Common.GlobalSharedData.Instance.CanNavigate)
            {
                EventsHandler.RaiseOnChange(this,
                    new CommonEventArgs { Tag = "HomeRegion,MainControl", TypeId = EventArgType.CHANGE_TYPE }
                    );
                Is_BusyModel.SetBusyIndicator(false);
            }
            if (!Remember_me)
            {
                LoginUser = new LoginUserModel();
            }
            LoginUser.Message = string.Empty;
        }

        /// <summary>
        /// After the modal RepositoryView closes, TreeData's selection is pushed through the
        /// SelectedRepository setter, which loads licence details and saved credentials for it.
        /// </summary>
        private void AddRepositoryAction(object item)
        {
            RepositoryView rv = new RepositoryView();
            rv.Owner = Application.Current.MainWindow;
            rv.ShowDialog();
            SelectedRepository = TreeData.SelectedRepository;
        }

        /// <summary>
        /// Removal needs at least two repositories, so one always remains; with only one, the user
        /// gets an alert instead. After confirmation the selected repository is removed, a new one
        /// is selected, and the remaining list is written to Repository.xml from a clone whose
        /// passwords go through Crypt with true.
        /// </summary>
        private void RemoveRepositoryAction(object item)
        {

            if (TreeData.Repositories.Count > 1)
            {
                bool result = RadWindowConfirmation.Confirm(Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV013").ToString());
                if (!result)
                {
                    return;
                }
                TreeData.Repositories.Remove(TreeData.SelectedRepository);
                // Picks the repository with the latest LastLogin; OrderByDescending is a stable
                // sort, so ties keep their list order.
                TreeData.SelectedRepository = TreeData.Repositories.OrderByDescending(r => r.LastLogin).FirstOrDefault();
                SelectedRepository = TreeData.SelectedRepository;
                if (TreeData.SelectedRepository == null)
                {
                    TreeData.TestPlanCollection.Clear();
                    TreeData.Collection.Clear();
                }
                string ApplicationFolderPath = Path.Combine(ConfigurationHelper.AppDirectory, "Repository");
                if (!Directory.Exists(ApplicationFolderPath))
                {
                    Directory.CreateDirectory(ApplicationFolderPath);
                }
                string filePath = Path.Combine(ApplicationFolderPath, "Repository.xml");

               

                using (StreamWriter file = new StreamWriter(filePath, false))
                {

                    RepositoryCollection cloneRc = Clone(TreeData.Repositories);

                    foreach (Repository repo in cloneRc)
                    {
                        repo.Password = SecurityCryptography.Crypt(repo.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                        repo.Login_Password = SecurityCryptography.Crypt(repo.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                    }

                    file.Write(XmlHelper.Serialize(cloneRc));

                }
            }
            else
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV061"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV061").ToString());
            }
        }

        /// <summary>
        /// Makes a deep copy by serializing to XML and back. Only what XmlHelper serializes
        /// survives, and the copy shares no objects with the source.
        /// </summary>
        public RepositoryCollection Clone(RepositoryCollection collection)
        {
            string serialized = XmlHelper.Serialize(collection);
            RepositoryCollection deserialized = XmlHelper.Deserialize<RepositoryCollection>(serialized);
            return deserialized;
        }

        /// <summary>
        /// Opens RepositoryView preloaded with the selected repository. After the modal dialog
        /// closes, TreeData's possibly changed selection is re-applied through the setter on the
        /// dispatcher and announced again.
        /// </summary>
        private void EditRepositoryAction(object item)
        {
            if (SelectedRepository == null)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV014"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV014").ToString());
                return;
            }
            TreeData.SelectedRepository = SelectedRepository;
            RepositoryView rv = new RepositoryView();
            rv.Owner = Application.Current.MainWindow;
            rv.ViewModel.LoadExistingRepository(TreeData.SelectedRepository);
            rv.ShowDialog();
            ApplicationDispatcher.Instance.Dispatch(delegate
            {
                SelectedRepository = TreeData.SelectedRepository;
                OnPropertyChanged(() => SelectedRepository);
            });
        }

    }
}
