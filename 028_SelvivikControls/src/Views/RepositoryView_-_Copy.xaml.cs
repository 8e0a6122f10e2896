/*
 * A WPF dialog for creating or editing a database repository entry, bound to a Repository object
 * that starts as a new SQL Server entry, or to an existing entry passed to LoadExistingRepository.
 * Test_Click and Save_Click both check the connection through RepositoryUpgrade and then check the
 * repository version. Save_Click then merges the entry into Repository.xml under the application
 * directory and publishes the result to the shared TreeModelData. Editing can rename the shared
 * list's entry in place, so both buttons first put back the name recorded when the entry was
 * loaded, and Close_Click reloads the shared data to drop unsaved changes.
 */
namespace Selvivik.Controls.Views
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using Selvivik.Common.Behaviors;
	using Selvivik.Common.Configuration;
	using Selvivik.Common.Events;
	using Selvivik.Common.Helper;
	using Selvivik.Common.Logging;
	using Selvivik.Common.Security;
	using Selvivik.Controls.DBUpgrade;
	using Selvivik.Entities;
	using Selvivik.Common;
	using Telerik.Windows.Controls;
	using Selvivik.Data;
	using System.Linq;
	using Selvivik.Common.Data;
	using FirebirdSql.Data.FirebirdClient;
	using System.Data.SqlClient;
    using System.Windows.Media;

    /// <summary>
    /// Represents new/existing Repository configuration view
    /// </summary>
    public partial class RepositoryViewCopy : Window, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Repository instance for xml deserialization
        /// </summary>
        private Repository _repository = new Repository()
        {
            DBType = SupportedDBType.SqlServer
        };
        /// <summary>
        /// Starts true, so a window that never receives LoadExistingRepository saves by adding a
        /// new entry instead of replacing one.
        /// </summary>
        private bool _isNew = true;
        /// <summary>
        /// Name the entry had when it was loaded; Save_Click, Test_Click and Close_Click use it to
        /// find that entry again in the shared list and in the saved file.
        /// </summary>
        private string _oldRepositoryName = string.Empty;
        /// <summary>
        /// Holds the name typed in the dialog while Test_Click swaps this.Repository for the shared
        /// list's entry, so the typed name can be put on that entry afterwards.
        /// </summary>
        private string _EditRepositoryName = string.Empty;
        #endregion Fields
        #region Constructor

        /// <summary>
        /// The default SQL Server Repository becomes the binding source here;
        /// LoadExistingRepository sets DataContext again after replacing it.
        /// </summary>
        public RepositoryViewCopy()
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Lets the borderless window be dragged with the left mouse button.
            this.MouseDown += OnMouseDown;
            this.DataContext = this.Repository;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The setter raises PropertyChanged but does not touch DataContext, so callers that
        /// replace the object must rebind themselves, as LoadExistingRepository does.
        /// </summary>
        public Repository Repository
        {
            get
            {
                return this._repository;
            }

            set
            {
                this._repository = value;
                this.OnPropertyChanged("Repository");
            }
        }

        public bool IsNew
        {
            get
            {
                return this._isNew;
            }

            set
            {
                this._isNew = value;
                this.OnPropertyChanged("IsNew");
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Add the selected repository type into the ui as user input.
        /// </summary>
        /// <param name="selectedRepository">User selected repository.</param>
        public void LoadExistingRepository(Repository selectedRepository)
        {
            // The passed object is bound directly, so edits in the form change the caller's
            // instance, which may be the entry held in TreeModelData.
            this.Repository = selectedRepository;
            this._oldRepositoryName = selectedRepository.Name;
            this.IsNew = false;
            this.Repository.IsNew = false;
            this.OnPropertyChanged("Repository");

           
            // Only SQL Server entries have a database list to fill; the list is loaded from the
            // server before the stored database name is selected.
            if (this.Repository.DBType == SupportedDBType.SqlServer)
            {
                try
                {
                    this.ReloadSQLServerDatabases();
                }
                catch (Exception )
                {

                }
                // The list holds trimmed upper-case names, so the stored Database value is
                // selected only when it matches one of them exactly.
                this.databaselist.SelectedItem = this.Repository.Database;
            }
            this.DataContext = this.Repository;
        }

        /// <summary>
        /// Enables dragging of the swindow
        /// </summary>
        /// <param name="sender">Object which fired this event</param>
        /// <param name="e">Routed event arguments</param>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Save the repository
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">the Routed event arguments</param>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Kept because the entry found by name below may be this.Repository itself, so
            // restoring the old name there would also rename the bound object.
            string editedName = this.Repository.Name;
            if (!this.IsNew)
            {
                TreeModelData.Instance.repositorychanged = false;
                // Puts the pre-edit name back on the shared entry so the clone taken next reflects
                // the list as it was before this edit.
                TreeModelData.Instance.Repositories.Where(w => w.Name == this.Repository.Name).FirstOrDefault().Name = this._oldRepositoryName;
            }

            // Snapshot of the shared list, passed to the edit-mode connection test alongside the
            // edited entry.
            var repositoryData = this.Clone(TreeModelData.Instance.Repositories);
            this.Repository.Name = editedName;

            // Field-level validation runs before any connection attempt; on failure the entry's
            // own ErrorMessage is shown and logged on the dispatcher, and nothing is saved.
            bool validation = this.Repository.Validate();
            if (!validation)
            {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = this.Repository.ErrorMessage,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, this.Repository.ErrorMessage);
                    });
                    return;
            }

            // Edit mode passes the snapshot so the test can compare the edited entry against the
            // other repositories; a new entry is tested on its own.
            if (!this.IsNew)
            {
                validation = RepositoryUpgrade.TestRepository(this.Repository, repositoryData);
            }
            else
            {
                validation = RepositoryUpgrade.TestRepository(this.Repository);
            }

            if (!validation)
            {
                 ApplicationDispatcher.Instance.Dispatch(() =>
                 {
                     RadWindow.Alert(new DialogParameters()
                     {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV046"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                     });
                     Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV046").ToString());
                 });
                 return;
            }

            var updatelogwindow = new logwindow();
            // Awaits the version check, which may use the log window; if it reports false the
            // dialog closes and nothing is written to the file.
            bool isconnected = await RepositoryUpgrade.CheckRepositoryVersion(this.Repository, updatelogwindow);

            if (!isconnected)
            {
                    this.Close();
                    return;
            }

            RepositoryCollection repositoryCollectionData = null;
            // The Repository folder is created on first save so the file can be written below even
            // when no file exists yet.
            string workingDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "Repository");
            if (!Directory.Exists(workingDirectory))
            {
                Directory.CreateDirectory(workingDirectory);
            }

            string repositoryXml = Path.Combine(workingDirectory, "Repository.xml");
            if (Directory.Exists(workingDirectory) && File.Exists(repositoryXml))
            {
                // Passwords are passed through Crypt with the flag false when read and with true
                // when written, so the file and the in-memory collection hold the two different
                // forms the flag selects.
                repositoryCollectionData = XmlHelper.Deserialize<RepositoryCollection>(File.ReadAllText(repositoryXml));

                foreach (Repository repository in repositoryCollectionData)
                {
                    repository.Password = SecurityCryptography.Crypt(repository.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                    repository.Login_Password = SecurityCryptography.Crypt(repository.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                }
            }

            // With no file yet, the merge starts from an empty collection, so the saved file then
            // holds only this entry.
            if (repositoryCollectionData == null)
            {
                repositoryCollectionData = new RepositoryCollection();
            }

            if (this.IsNew)
            {
                // A new entry whose name already exists is rejected when its Id is 0; with a
                // nonzero Id, the file's entry with the same Id is removed first and this one is
                // appended, which replaces it.
                if (repositoryCollectionData.Where(w => w.Name == this.Repository.Name).FirstOrDefault() != null)
                {
                    if (this.Repository.Id == 0)
                    {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV047"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV047").ToString());
                            });
                            return;
                    }
                    else
                    {
                        repositoryCollectionData.Remove(repositoryCollectionData.Where(r => r.Id == this.Repository.Id).FirstOrDefault());
                    }
                }
                repositoryCollectionData.Add(this.Repository);
            }
            else
            {
                // The position is taken before removal so the edited entry keeps its place: for
                // [A(Id 1), B(Id 2), C(Id 3)] with B renamed to B2, index is 1, B is removed by
                // its old name and B2 is inserted at 1, giving [A, B2, C].
                var index = repositoryCollectionData.IndexOf(repositoryCollectionData.Where(r => r.Id == this.Repository.Id).FirstOrDefault());
                repositoryCollectionData.Remove(repositoryCollectionData.Where(r => r.Name == this._oldRepositoryName).FirstOrDefault());
                repositoryCollectionData.Insert(index, this.Repository);
            }

            // The false argument overwrites Repository.xml instead of appending to it.
            using (StreamWriter streamWriter = new StreamWriter(repositoryXml, false))
            {
                // Passwords are transformed on a clone, so repositoryCollectionData, which becomes
                // the shared list below, keeps the values as read.
                var repositorydata = this.Clone(repositoryCollectionData);
                foreach (var repository in repositorydata)
                {
                    repository.Password = SecurityCryptography.Crypt(repository.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                    repository.Login_Password = SecurityCryptography.Crypt(repository.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                }
                streamWriter.Write(XmlHelper.Serialize(repositorydata));
            }

            // The shared model receives the merged collection and the saved entry as selection;
            // fillRepositoryCollections then runs with that entry.
            TreeModelData.Instance.Repositories = repositoryCollectionData;
            TreeModelData.Instance.SelectedRepository = this.Repository;
            TreeModelData.Instance.fillRepositoryCollections(this.Repository);
            // Raise on save opertaion to enable or disable the UI elements in copy data tool.
            EventsHandler.RaiseOnInitalize(this, new CommonEventArgs() { IsInitialize = true });

            try
            {
                // Setting DialogResult throws in WPF when the window was not opened with
                // ShowDialog, so that failure is logged instead of escaping the async handler.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Clone the repository object.
        /// </summary>
        /// <param name="collection">The data to be cloned to</param>
        /// <returns>cloned data</returns>
        public RepositoryCollection Clone(RepositoryCollection collection)
        {
            // A deep copy made by an XML round trip, so only members the serializer writes
            // survive, and the copy shares no objects with the input.
            string cloped = XmlHelper.Serialize(collection);
            RepositoryCollection repositories = XmlHelper.Deserialize<RepositoryCollection>(cloped);
            return repositories;
        }

        /// <summary>
        /// Close button functionality 
        /// </summary>
        /// <param name="sender">The instance containing the event data</param>
        /// <param name="e">the Routed event arguments</param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same name restore as in Save_Click, so the shared entry does not keep a name
                // that was typed but never saved.
                if (!this.IsNew)
                {
                    TreeModelData.Instance.repositorychanged = false;
                    TreeModelData.Instance.Repositories.Where(w => w.Name == this.Repository.Name).FirstOrDefault().Name = this._oldRepositoryName;
                }

                // Remembers which repository is selected, reloads all repository data, then
                // rebinds this window and the selection to the reloaded entry with that name,
                // discarding edits made to the old objects.
                this._oldRepositoryName = TreeModelData.Instance.SelectedRepository.Name;
                TreeModelData.Instance.LoadRepositoryData(null);
                this.Repository = TreeModelData.Instance.Repositories.Where(w => w.Name == this._oldRepositoryName).FirstOrDefault();
                TreeModelData.Instance.SelectedRepository = this.Repository;
            }
            catch (Exception ex)
            {
                // Any failure while restoring is only logged; the dialog still closes with a false
                // result.
                Logger4Net.WriteException(ex);
            }
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Event handler for any property change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to raise event if any property is changed in UI when ViewModel is own as data context for the UI
        /// </summary>
        /// <param name="property">The name of the property of which the updated value we are looking for</param>
        protected void OnPropertyChanged(string property)
        {
            // Skipped when nothing has subscribed, because raising a null delegate would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Test configuration of connection
        /// </summary>
        /// <param name="sender">System automated sender object</param>
        /// <param name="e">System automated event args</param>
        private async void Test_Click(object sender, RoutedEventArgs e)
        {
            // The typed name is saved first because restoring the old name on the shared entry can
            // rename this.Repository as well.
            this._EditRepositoryName = this.Repository.Name;

            if (!this.IsNew)
            {
                // Only a renamed existing entry needs its shared copy reset before the snapshot is
                // taken.
                if (this.Repository.Name != this._oldRepositoryName)
                {
                    TreeModelData.Instance.Repositories.Where(w => w.Name == this.Repository.Name).FirstOrDefault().Name = this._oldRepositoryName;
                }
            }

            RepositoryCollection repositoryCollectionData = null;
            repositoryCollectionData = this.Clone(TreeModelData.Instance.Repositories);
            bool status1 = false;
            if (!this.IsNew)
            {
                // In edit mode the test runs on the shared list's entry, found by its old name and
                // given the typed name; the third argument is true only when the name differs from
                // the old one.
                this.Repository = TreeModelData.Instance.Repositories.Where(w => w.Name == this._oldRepositoryName).FirstOrDefault();
                this.Repository.Name = this._EditRepositoryName;
                if (this.Repository.Name != this._oldRepositoryName)
                {
                    status1 = RepositoryUpgrade.TestRepository(this.Repository, repositoryCollectionData, true);
                }
                else
                {
                    status1 = RepositoryUpgrade.TestRepository(this.Repository, repositoryCollectionData, false);
                }

                
            }
            else
            {
                status1 = RepositoryUpgrade.TestRepository(this.Repository);
            }

            


            // The outcome is shown by swapping the two buttons' fill: after a pass Save gets the
            // dark fill and Test turns white, after a failure the reverse, and the help text turns
            // blue or red with the message for that code.
            if (status1)
            {
                var bc = new BrushConverter();
                var myBrush = (Brush)bc.ConvertFrom("#FF514F50");
                // A frozen brush cannot change afterwards and can be shared by both buttons.
                myBrush.Freeze();

                this.Save.Background = myBrush;
                this.Save.Foreground = Brushes.White;
                this.Save.BorderBrush = Brushes.Black;

                this.Test.Background = Brushes.White;
                this.Test.Foreground = myBrush;
                this.Test.BorderBrush = Brushes.Black;

                this.txtHelp.Foreground = Brushes.Blue;
                this.txtHelp.Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV118").ToString();

                var updatelogwindow = new logwindow();

                // As in Save_Click, a false result from the version check closes the dialog; a
                // true result leaves it open for saving.
                bool isconnected = await RepositoryUpgrade.CheckRepositoryVersion(this.Repository, updatelogwindow);

                if (isconnected)
                {

                }
                else
                {


                    this.Close();


                }

            }
            else
            {
                var bc = new BrushConverter();
                var myBrush = (Brush)bc.ConvertFrom("#FF514F50");
                myBrush.Freeze();

                this.Test.Background = myBrush;
                this.Test.Foreground = Brushes.White;
                this.Test.BorderBrush = Brushes.Black;

                this.Save.Background = Brushes.White;
                this.Save.Foreground = myBrush;
                this.Save.BorderBrush = Brushes.Black;

                this.txtHelp.Foreground = Brushes.Red;
                this.txtHelp.Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV119").ToString();
            }
        }

        /// <summary>
        /// Click event of retrieve button
        /// </summary>
        /// <param name="sender">Object which fired this event</param>
        /// <param name="e">Routed event arguements</param>
        private void Retrieve_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fills the database list from the server named in the form and selects the first
                // entry.
                this.ReloadSQLServerDatabases();

                this.databaselist.SelectedIndex = 0;
                if (this.databaselist.SelectedValue == null)
                {
                    this.databaselist.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
        }

        /// <summary>
        /// Reload the window with databases;
        /// </summary>
        private void ReloadSQLServerDatabases()
        {
            try
            {
                string connectionString = string.Empty;
                var connectionBuilder = new SqlConnectionStringBuilder();
                // SQL Server takes the port after a comma, so Host "db01" and Port 1433 give the
                // data source "db01,1433".
                connectionBuilder.DataSource = this.Repository.Host + "," + this.Repository.Port;

                // Windows authentication uses the current account; otherwise the stored user name
                // and password are sent, with null replaced by an empty string so the builder is
                // never given null.
                if (this.Repository.sqlserverAuthType == SupportedSQLServerAuthType.WindowsAuthentication)
                {
                    connectionBuilder.IntegratedSecurity = true;
                }
                else
                {
                    connectionBuilder.UserID = this.Repository.UserName ?? string.Empty;
                    connectionBuilder.Password = this.Repository.Password ?? string.Empty;
                }

                connectionString = connectionBuilder.ConnectionString;

                // Reads the NAME column of the first returned table; each name is trimmed and
                // upper-cased before being offered in the list.
                DataSet dataSet = RepositoryUpgrade.GetDatabaseList(connectionString);
                List<string> dblist = new List<string>();
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    dblist.Add(dataSet.Tables[0].Rows[i]["NAME"].ToString().Trim().ToUpper());
                }

                this.databaselist.ItemsSource = dblist;
            }
            catch (Exception ex)
            {
                // Errors are caught here and shown on the dispatcher with the message for code
                // 0xBIV065, so the list keeps its previous items and the exception does not reach
                // the caller.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
        }

        /// <summary>
        /// On item selection browse the windows file system and select the firebird database file.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">routed event arguements</param>
        private void DBFile_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick a Firebird database file; the chosen path is written to
            // Repository.Path, and cancelling leaves it unchanged.
            var openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            openFileDialog1.FileName = "Database File";
            openFileDialog1.DefaultExt = ".fdb";
            // Expands to "Documents (.fdb)|*.fdb", so the dialog lists only files with that
            // extension.
            openFileDialog1.Filter = string.Format("Documents ({0})|*{0}", ".fdb");
            // ShowDialog returns a nullable bool that is true only when the user confirms a file.
            if (openFileDialog1.ShowDialog().Value)
            {
                string filename = openFileDialog1.FileName;
                this.Repository.Path = filename;
            }
        }

        #endregion Methods
    }
}
