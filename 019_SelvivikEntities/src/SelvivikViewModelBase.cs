/*
 * Supplies a shared view model base with help-link lookup, Prism region navigation, grid export to
 * a file, find-and-replace text fields and toggles between select, notify and schedule panels.
 * Commands are created on first read and bound to private actions. They and the UI members carry
 * JsonIgnore, so serializing a derived view model leaves them out. Navigation and region lookups
 * go through the imported RegionManager, and CurrentRegion looks up the HomeRegion each time it is
 * read. Export runs through a save dialog, reshapes a RadGridView's columns for a moment, writes
 * the grid text to the chosen file and then puts the columns back.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel.Composition;

namespace Selvivik.Entities
{
    public partial class SelvivikViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Starts as true, so dragging is allowed until a view model turns it off; setting it
        /// raises a change notification for bound views.
        /// </summary>
        private bool _canDrag = true;

        public bool canDrag
        {
            get
            {
        
                return _canDrag;
            }
            set
            {
                _canDrag = value;
                OnPropertyChanged(() => canDrag);
            }
        }

        private TestPlan _TestPlan_Details;
        /// <summary>
        /// HelpClickAction reads this plan's Id, IsStressRun and BIModel software type to choose a
        /// help key, so replacing the plan changes which help pages open.
        /// </summary>
        public TestPlan TestPlan_Details
        {
            get
            {

                return _TestPlan_Details;
            }
            set
            {
                _TestPlan_Details = value;
                OnPropertyChanged(() => TestPlan_Details);

            }
        }

        DelegateCommand _HelpClickCommand;
        [JsonIgnore]
        public DelegateCommand HelpClickCommand
        {
            get
            {
                // Created on first read and then reused, so every binding gets the same command
                // instance; the other commands below follow the same pattern.
                if (_HelpClickCommand == null)
                {
                    _HelpClickCommand = new DelegateCommand(HelpClickAction);
                }
                return _HelpClickCommand;
            }
        }

        /// <summary>
        /// Expects a string that splits on backslash and '#' into at least three parts; part 0
        /// chooses the help key and part 2 is the second lookup argument, while part 1 is not read.
        /// For example "Page\Area#Topic" gives key "Page" and argument "Topic". Non-strings and
        /// strings with fewer parts do nothing.
        /// </summary>
        private void HelpClickAction(object obj)
        {
            
            if (obj is string)
            {
                try
                {
                    string eleStr = obj.ToString();
                    string[] ele = eleStr.Split(new char[] { '\\', '#' });
                    if (ele.Count() > 2)
                    {
                        string Link = string.Empty;
                        // With a saved test plan (Id above 0) the key is prefixed by that plan's
                        // software type, so one element can map to different help for each BI
                        // software; otherwise the bare element name is the key.
                        if (this.TestPlan_Details != null && this.TestPlan_Details.Id > 0)
                        {
                            // A BIPowerBIReport element in a stress run uses the fixed
                            // BIPowerBIStress suffix in place of the element name.
                            if (ele[0].ToString() == "BIPowerBIReport" && this.TestPlan_Details.IsStressRun == true)
                            {
                                Link = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink($"{TestPlan_Details.BIModel.BI_Type.softwareType}_BIPowerBIStress", ele[2]).ToString();
                            }
                            else
                            {
                                Link = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink($"{TestPlan_Details.BIModel.BI_Type.softwareType}_{ele[0]}", ele[2]).ToString();
                            }

                        }
                        else
                        {
                            Link = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(ele[0], ele[2]).ToString();

                        }
                        // Only a non-blank link is opened, by handing it to Process.Start; any
                        // exception from the lookup, ToString or the launch is logged rather than
                        // passed on.
                        if (!string.IsNullOrEmpty(Link.Trim()))
                        {
                            Process.Start(Link);
                        }
                    }
                }
                catch (Exception e)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(e);
                }
            }
        }

        DelegateCommand _navigationCommand = null;
        [JsonIgnore]
        public DelegateCommand NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand(NavigationAction);
                }
                return _navigationCommand;
            }
        }

        DelegateCommand<object> _exportToExcelCommand = null;
        [JsonIgnore]
        public DelegateCommand<object> ExportToExcelCommand
        {
            get
            {
                if (_exportToExcelCommand == null)
                {
                    _exportToExcelCommand = new DelegateCommand<object>(ExportToExcelAction);
                }
                return _exportToExcelCommand;
            }
        }
        DelegateCommand<object> _exportToWordCommand = null;
        [JsonIgnore]
        public DelegateCommand<object> ExportToWordCommand
        {
            get
            {
                if (_exportToWordCommand == null)
                {
                    _exportToWordCommand = new DelegateCommand<object>(ExportToWordAction);
                }
                return _exportToWordCommand;
            }
        }

        DelegateCommand<object> _exportToCsvCommand = null;
        [JsonIgnore]
        public DelegateCommand<object> ExportToCsvCommand
        {
            get
            {
                if (_exportToCsvCommand == null)
                {
                    _exportToCsvCommand = new DelegateCommand<object>(ExportToCsvAction);
                }
                return _exportToCsvCommand;
            }
        }

        /// <summary>
        /// Filled by MEF import and left out of both JSON and XML serialization.
        /// </summary>
        [Import]
        [JsonIgnore]
		[XmlIgnore]
        public IRegionManager RegionManager { get; set; }

        [JsonIgnore]
		[XmlIgnore]
        public IRegion CurrentRegion
        {
                // Looked up on every read, so it returns null until a RegionManager is set and a
                // region named HomeRegion is registered.
                get
                {
                    if (RegionManager != null)
                    {
                        return RegionManager.Regions.ContainsRegionWithName("HomeRegion") ? RegionManager.Regions["HomeRegion"] : null;
                    }

                    return null;
                }

        }

        private IModuleManager moduleManager = null;

        [JsonIgnore]
        [XmlIgnore]
        [Import]
        public IModuleManager ModuleManager
        {
            private get
            {

                return moduleManager;
            }

            // Keeps the first non-null value: once a manager is stored, later assignments are
            // ignored; the getter is private, so only this class reads it.
            set
            {

                if (moduleManager == null)
                    moduleManager = value;
            }
        }

        /// <summary>
        /// The command parameter must not be null, since its ToString result becomes the navigation
        /// target.
        /// </summary>
        private void NavigationAction(object item)
        {
            Navigate(item.ToString());
        }

        /// <summary>
        /// Targets views by full type name under Selvivik.Controls.Views inside the home region;
        /// null or empty input does nothing, and CurrentRegion must not be null when a name is
        /// given.
        /// </summary>
        public void Navigate(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                string baseView = "Selvivik.Controls.Views";
                // For a comma-separated value such as "A,B", only the last part is used, so this
                // navigates to "Selvivik.Controls.Views.B".
                if (parameter.Contains(","))
                {
                    CurrentRegion.RequestNavigate($"{baseView}." + parameter.Split(new char[] { ',' }).LastOrDefault());
                }
                else
                {
                    CurrentRegion.RequestNavigate($"{baseView}." + parameter);
                }
            }
        }
        /// <summary>
        /// A message a view hands to its view model; view models that take one override these.
        /// </summary>
        public virtual void RecieveMessageFromView(object param, string viewParamsDescription, params string[] parameters)
        {
        }

        /// <summary>
        /// Same no-op default for callers that pass an object array instead of a string list.
        /// </summary>
        public virtual void RecieveMessageFromView(object param, string viewParamsDescription, object[] parameters)
        {
        }

        /// <summary>
        /// Unlike CurrentRegion this requires RegionManager to be set; a name that is not
        /// registered gives null.
        /// </summary>
        public IRegion GetRegionByName(string regionName)
        {
            return RegionManager.Regions.ContainsRegionWithName(regionName) ? RegionManager.Regions[regionName] : null;
        }

        /// <summary>
        /// The configured Excel extension is stored without a dot, so one is added here; ExportData
        /// writes CSV only for extensions containing "csv", so Excel and Word files receive the
        /// grid's HTML text.
        /// </summary>
        private void ExportToExcelAction(object item)
        {
            String excelFileExportExtension =Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ExcelFileExportExtension"].ToString();

            ExportData("."+excelFileExportExtension, item);
        }
        private void ExportToWordAction(object item)
        {
            ExportData(".doc", item);
        }
        private void ExportToCsvAction(object item)
        {
            ExportData(".csv", item);
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        bool matchCase = true;
        [JsonIgnore]
        public bool MatchCase
        {
            get
            {
                return matchCase;
            }
            set
            {
                matchCase = value;
                OnPropertyChanged(() => MatchCase);
            }
        }

        string _findWhat;
        [JsonIgnore]
        public string FindWhat
        {
            get
            {
                // Null or empty is replaced by string.Empty and stored, so readers never see null.
                if (string.IsNullOrEmpty(_findWhat))
                {
                    _findWhat = string.Empty;
                }

                return _findWhat;
            }

            set
            {
                _findWhat = value;
                OnPropertyChanged(() => FindWhat);
            }
        }

        string _replaceWith;
        [JsonIgnore]
        public string ReplaceWith
        {
            get
            {
                // Same null-to-empty handling as FindWhat.
                if (string.IsNullOrEmpty(_replaceWith))
                {
                    _replaceWith = string.Empty;
                }

                return _replaceWith;
            }

            set
            {
                _replaceWith = value;
                OnPropertyChanged(() => ReplaceWith);
            }
        }


        /// <summary>
        /// Nothing is written if the dialog is cancelled or the item is not a RadGridView.
        /// </summary>
        public void ExportData(String extension, object item)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.FileName = "Export"; // Default file name
                dialog.DefaultExt = extension; // Default file extension
                dialog.Filter = string.Format("Documents ({0})|*{0}", extension); // Filter files by extension

                // ShowDialog returns a nullable bool; the cast reads its value once the dialog has
                // closed.
                if ((bool)dialog.ShowDialog())
                {
                    String exportData = String.Empty;

                    if (item is RadGridView)
                    {
                        RadGridView grid = (RadGridView)item;
                        GridViewColumn colRemove = null;
                        GridViewColumn checkBoxColumn = null;
                        int checkBoxIndex = -1;
                        int varianceIndex = -1;
                        bool checkBoxVisible = false;
                        // Only the first column whose header text contains a CheckBox, and the
                        // first variance column, are removed from the grid itself. They are put
                        // back at their places once the export text is built.
                        foreach (GridViewColumn column in grid.Columns)
                        {
                            // Header text is lowercased before the search, so a header that holds
                            // a CheckBox control matches through its type name; the column's
                            // visibility is saved so it can be restored later.
                            if (column.Header.ToString().ToLower().Contains("system.windows.controls.checkbox"))
                            {
                                colRemove = column;
                                checkBoxVisible = column.IsVisible;
                                column.IsVisible = false;

                                break;
                            }

                        }
                        if (colRemove != null)
                        {
                            // Each index is taken after the earlier removal: for columns [CB, A,
                            // Variance, B], CB sits at 0, and then Variance sits at 1 in [A,
                            // Variance, B].
                            checkBoxIndex = grid.Columns.IndexOf(colRemove);
                            grid.Columns.Remove(colRemove);
                        }
                        checkBoxColumn = colRemove;
                        colRemove = null;
                        foreach (GridViewColumn column in grid.Columns)
                        {
                            if (column.Header.ToString().ToLower().Contains("variance"))
                            {
                                colRemove = column;
                                break;
                            }

                        }
                        if (colRemove != null)
                        {
                            varianceIndex = grid.Columns.IndexOf(colRemove);
                            grid.Columns.Remove(colRemove);
                        }
                        // Hidden columns are shown for the export so they appear in the text, and
                        // their header strings are recorded so they can be hidden again
                        // afterwards.
                        System.Collections.Generic.List<string> hiddenColumns = new System.Collections.Generic.List<string>();
                        foreach (GridViewColumn column in grid.Columns)
                        {
                            if (!column.IsVisible)
                            {
                                hiddenColumns.Add(column.Header.ToString());
                                column.IsVisible = true;
                            }
                        }
                        // Only extensions containing "csv" get CSV text; every other extension
                        // receives the HTML text.
                        if (extension.Contains("csv"))
                            exportData = grid.ToCsv(true);
                        else
                            exportData = grid.ToHtml(true);
                        foreach (GridViewColumn column in grid.Columns)
                        {
                            // Columns are matched by header, so every column whose header equals a
                            // recorded string is hidden again, including any that share that text.
                            if (hiddenColumns.Cast<object>().Contains(column.Header))
                                column.IsVisible = false;
                        }
                        // Variance goes back before the checkbox column because its index was
                        // taken with the checkbox column already removed; in the example Variance
                        // returns to 1 in [A, B] and CB then to 0, giving [CB, A, Variance, B]
                        // again.
                        if (colRemove != null)
                            grid.Columns.Insert(varianceIndex, colRemove);
                        if (checkBoxColumn != null)
                        {
                            grid.Columns.Insert(checkBoxIndex, checkBoxColumn);
                            checkBoxColumn.IsVisible = checkBoxVisible;
                        }
                        // An existing file is deleted first, so the export replaces its contents
                        // completely.
                        if (File.Exists(dialog.FileName))
                        {
                            File.Delete(dialog.FileName);
                        }

                        using (FileStream fs = File.Create(dialog.FileName))
                        {
                            // Add some text to file
                            Byte[] title = System.Text.Encoding.Default.GetBytes(exportData);
                            fs.Write(title, 0, title.Length);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, from showing the dialog through writing the file, is shown to the
                // user in a message box instead of being passed on.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Starts with an empty collection, so readers get a non-null value unless null is assigned
        /// later.
        /// </summary>
        private MenuItemCollection _menuItemCollection = new MenuItemCollection();
        [XmlIgnore]
        [JsonIgnore]
        public MenuItemCollection MenuItemCollection
        {

            get
            {
                return _menuItemCollection;
            }
            set
            {
                if (_menuItemCollection != null)
                {
                    _menuItemCollection = value;
                    OnPropertyChanged(() => MenuItemCollection);
                }

            }
        }

        /// <summary>
        /// The notify and schedule panels start collapsed; SelectView starts at the enum default,
        /// which is Visible.
        /// </summary>
        private Visibility _notifyView = Visibility.Collapsed;

        [JsonIgnore]
        public Visibility NotifyView
        {
                get
                {
                    
                return _notifyView;
                }
                set
                {
                _notifyView = value;
                OnPropertyChanged(() => NotifyView);
                }
        }

        private Visibility _selectView;

        [JsonIgnore]
        public Visibility SelectView
        {
            get
            {
                return _selectView;
            }
            set
            {
                _selectView = value;
                OnPropertyChanged(() => SelectView);
            }
        }


        private Visibility _scheduleView = Visibility.Collapsed;

        [JsonIgnore]
        public Visibility ScheduleView
        {
            get
            {

                return _scheduleView;
            }
            set
            {
                _scheduleView = value;
                OnPropertyChanged(() => ScheduleView);
            }
        }
       
        
        /// <summary>
        /// Checks Name first and then that an email address is present, showing one message box for
        /// the first missing value and returning false.
        /// </summary>
        bool ValidateNotification(Notification Noti)
        {
            
            bool isSuccess = false;
            if (string.IsNullOrEmpty(Noti.Name))
            {
                MessageBox.Show("Please enter Name.", "Validation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                isSuccess = false;
            }
            else if (string.IsNullOrEmpty(Noti.EmailAddress))
            {
                MessageBox.Show("Please enter Email Address.", "Validation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                isSuccess = false;
            }
            else if (!string.IsNullOrEmpty(Noti.EmailAddress))
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(Noti.EmailAddress);
                bool isMatch = regex.IsMatch(Noti.EmailAddress);
                if (isMatch)
                {
                    isSuccess = true;
                }
                else
                {
                    MessageBox.Show("Please correct email id", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    isSuccess = false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Toggles between the notify panel and the select panel: when notify is visible it
        /// collapses and select is shown, otherwise the reverse; the schedule panel is left as it
        /// is.
        /// </summary>
        private void NotifyClick(object item)
        {
            
            if (this.NotifyView == Visibility.Visible)
            {
               SelectView = Visibility.Visible;
               NotifyView = Visibility.Collapsed;
            }
            else
            {
                SelectView = Visibility.Collapsed;
                NotifyView = Visibility.Visible;
            }
        }
                
        /// <summary>
        /// Same toggle between the schedule panel and the select panel, leaving the notify panel
        /// unchanged.
        /// </summary>
        private void ScheduleClick(object item)
        {

            
            if (this.ScheduleView == Visibility.Visible)
            {
                SelectView = Visibility.Visible;
                ScheduleView = Visibility.Collapsed;
            }
            else
            {
                SelectView = Visibility.Collapsed;
                ScheduleView = Visibility.Visible;
            }
        }


        ~SelvivikViewModelBase()
        {
            base.Dispose();
            GC.SuppressFinalize(this);
        }

    }
}
