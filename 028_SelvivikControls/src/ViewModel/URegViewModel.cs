/*
 * Backs a registration dialog with two modes: loading a license key file or entering registration
 * data. The two check flags act as a pair that swaps which panel is visible, and BrowseCommand
 * fills LicKeyFile from a file picker. Validate checks whichever mode is selected. License
 * checking reads the file through LicenseFileParser, decrypts each entry with the configured
 * SecurityKey, and accepts the file while its fifth entry parses to a date not yet past. Every
 * rejection shows an alert owned by the main window.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.Win32;
using Telerik.Windows.Controls;

using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;

namespace Selvivik.Controls.ViewModel
{
    public class URegViewModel : SelvivikViewModelBase
    {
        public URegViewModel()
        {
        }

        private URegData _UDATA = new URegData();
        public URegData UDATA
        {
            get { return _UDATA; }
            set
            {
                _UDATA = value;
                OnPropertyChanged(() => UDATA);
            }
        }

        private string _licKeyFile;
        public string LicKeyFile
        {
            get { return _licKeyFile; }
            set
            {
                _licKeyFile = value;
                OnPropertyChanged(() => LicKeyFile);
            }
        }

        /// <summary>
        /// Starts true so the license panel shows first. _licKeyVisible defaults to
        /// Visibility.Visible and _regVisibile is initialised to Collapsed, so the fields match
        /// that mode without running the setter.
        /// </summary>
        private bool _licKeyIsChecked = true;
        public bool LicKeyIsChecked
        {
            get { return _licKeyIsChecked; }
            set
            {
                _licKeyIsChecked = value;
                OnPropertyChanged(() => LicKeyIsChecked);
                // Only a true value switches panels; setting false changes nothing visible, so the
                // pair relies on the other flag being set true.
                if (value)
                {
                    RegVisibile = Visibility.Collapsed;
                    LicKeyVisible = Visibility.Visible;
                }
            }
        }

        private bool _regIsChecked;
        public bool RegIsChecked
        {
            get { return _regIsChecked; }
            set
            {
                _regIsChecked = value;
                OnPropertyChanged(() => RegIsChecked);
                if (value)
                {
                    RegVisibile = Visibility.Visible;
                    LicKeyVisible = Visibility.Collapsed;
                }
            }
        }


        private Visibility _licKeyVisible;
        public Visibility LicKeyVisible
        {
            get
            {
                return _licKeyVisible;
            }

            set
            {
                _licKeyVisible = value;
                OnPropertyChanged(() => LicKeyVisible);
            }
        }

        private Visibility _regVisibile = Visibility.Collapsed;
        public Visibility RegVisibile
        {
            get { return _regVisibile; }
            set
            {
                _regVisibile = value;
                OnPropertyChanged(() => RegVisibile);
            }
        }

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        private DelegateCommand _browseCommand;
        public DelegateCommand BrowseCommand
        {
            get
            {
                if (_browseCommand == null)
                    _browseCommand = new DelegateCommand(this.BrowseAction);

                return _browseCommand;
            }
        }

        private void BrowseAction(object item)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = "BIValidatorLicense";
            openFileDialog.DefaultExt = ".lic";
            // Yields "Documents (.lic)|*.lic", so the picker lists only .lic files.
            openFileDialog.Filter = string.Format("Documents ({0})|*{0}", ".lic");

           
            // ShowDialog returns a nullable bool, cast here; LicKeyFile changes only when the user
            // confirms, so cancelling keeps the previous path.
            if ((bool)(openFileDialog.ShowDialog()))
            {
                string fileName = openFileDialog.FileName;
                LicKeyFile = fileName;
            }
        }

        /// <summary>
        /// License mode wins when both flags are true; if neither is true the method returns false
        /// without an alert.
        /// </summary>
        public bool Validate()
        {
            bool retVal = false;
            if (LicKeyIsChecked)
            {
                retVal = this.ValidateLicKey();
                return retVal;
            }
            if (RegIsChecked)
            {
                retVal = UDATA.ValidateData();
                if (!retVal)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = UDATA.ValidationMessage,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return retVal;
                }
                // Runs only after the registration data passes validation, and the method then
                // returns true.
                UDATA.SetZohoData();
            }
            return retVal;
        }

        
        private bool ValidateLicKey()
        {
            bool retVal = false;
            // A null or empty path is rejected before the file system is touched.
            if (string.IsNullOrEmpty(LicKeyFile))
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV019"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV019").ToString());
                return retVal;
            }

            // GetExtension is compared exactly, so a file named key.LIC is rejected along with
            // paths that do not exist.
            if (!File.Exists(LicKeyFile) || System.IO.Path.GetExtension(LicKeyFile) != ".lic")
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV020"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV020").ToString());
                return retVal;
            }

            try
            {
                LicenseFileParser _licenseFileParser = new LicenseFileParser(LicKeyFile);
                // The offset is set before Process, which returns the file's entries as strings.
                _licenseFileParser.PositionOffSet = 100;
                List<string> loadedData = _licenseFileParser.Process();
                _licenseFileParser.Dispose();
                List<string> decryptData = new List<string>();
                foreach (string _loadedData in loadedData)
                {
                    // Entries are decrypted in order, so decryptData indexes line up with
                    // loadedData.
                    decryptData.Add(SecurityCryptography.Crypt(_loadedData, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                }
                // The fifth decrypted entry is read as a date; a date at or after the current
                // moment passes, and a file with fewer than five entries throws and lands in the
                // catch block below.
                if (TreeModelData.Instance.ParseRequestDate(Convert.ToString(decryptData[4])) >= DateTime.Now)
                {
                    retVal = true;
                }
                else
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV023"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV023").ToString());
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, decryption or date conversion is logged and its
                // message shown, and the method returns false.
                retVal = false;
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
            
            return retVal;
        }
    }
}
