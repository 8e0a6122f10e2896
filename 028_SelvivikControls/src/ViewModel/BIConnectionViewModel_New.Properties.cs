/*
 * Holds the bindable state and actions for the BI connection wizard: the credentials view for each
 * BI tool, Selenium template discovery, help link lookup, SQL Server database and ODBC DSN
 * retrieval, and navigation when the wizard closes. Most methods branch on
 * BIConnection.BI_Type.softwareType, so BIConnection must be set before templates, credentials or
 * help are loaded. The BIConnection setter derives the editability flags and the Tableau API
 * version from the assigned model. The CurrentStep setter switches button and tracking visibility
 * and, on the "Usage Tracking" step, fetches SQL Server database names. Picking a template writes
 * its name back into BIConnection.SSOTemplate, so the template list and the model stay in step.
 */
namespace Selvivik.Controls.ViewModel {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Web;
	using System.Windows;
	using System.Windows.Input;
	using Common;
	using Common.Behaviors;
	using Common.Command;
	using Common.Data;
	using Common.Events;
	using Common.Logging;
	using Controls.DBUpgrade;
	using Controls.Views;
	using Data;
	using Entities;
	using Lib;
	using ODBCMngr;
	using Telerik.Windows.Controls;
	using BIConnectionType = Entities.BIConnectionType;
	using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
	using Path = System.IO.Path;
	using Task = System.Threading.Tasks.Task;

	public partial class BIConnectionViewModel_New : ViewModelBase, IViewModel {
		#region Private Methods
		/// <summary>
		/// Reads the comma-separated "SeleniumSupportedTools" setting and checks each entry,
		/// uppercased, against the accepted spellings for the given tool. It returns true at the
		/// first match. Entries are compared exactly as written after uppercasing, so surrounding
		/// spaces are kept and stop a match. A tool that has no case in the switch always gives
		/// false.
		/// </summary>
		private bool HasSeleniumAccess( BISoftware biType ) {
			Logger4Net.Write( LogLevel.Debug,
			                  string.Format( "{0} Method Entry:",
			                                 MethodBase.GetCurrentMethod().Name ) );

			bool supported = false;

			var supportedTools = ConfigSharedData.Instance.ConfigSettings[ "SeleniumSupportedTools" ].ToString();

			Logger4Net.Write( LogLevel.Debug,
			                  string.Format( "Selenium Supported for Following Tools : {0}",
			                                 supportedTools ) );

			// Example: "OBIEE,bo" splits into "OBIEE" and "bo". For BUSINESS_OBJECTS,
			// "bo".ToUpper() equals "BO", so the second entry matches.
			string[] supportedToolList = supportedTools.Split( ',' );

			foreach ( string supported_Tool in supportedToolList ) {
				switch ( biType ) {
					case BISoftware.OBIEE:
						if ( supported_Tool.ToUpper() == "OBIEE" ) {
							supported = true;
						}

						break;
					case BISoftware.BUSINESS_OBJECTS:
						if ( supported_Tool.ToUpper() == "BUSINESS_OBJECTS" ||
						     supported_Tool.ToUpper() == "BUSINESSOBJECTS" ||
						     supported_Tool.ToUpper() == "BUSINESS OBJECTS" ||
						     supported_Tool.ToUpper() == "BO" ) {
							supported = true;
						}

						break;
					case BISoftware.COGNOS:
						if ( supported_Tool.ToUpper() == "COGNOS" ) {
							supported = true;
						}

						break;
					case BISoftware.TABLEAU:
						if ( supported_Tool.ToUpper() == "TABLEAU" ) {
							supported = true;
						}

						break;
					case BISoftware.BI_PUBLISHER:
						if ( supported_Tool.ToUpper() == "BI_PUBLISHER" ||
						     supported_Tool.ToUpper() == "BI PUBLISHER" ||
						     supported_Tool.ToUpper() == "BIPUBLISHER" ) {
							supported = true;
						}

						break;
					case BISoftware.MICROSTRATEGY:
						if ( supported_Tool.ToUpper() == "MICROSTRATEGY" ) {
							supported = true;
						}

						break;
					case BISoftware.POWER_BI:
						if ( supported_Tool.ToUpper() == "POWER_BI" ) {
							supported = true;
						}

						break;
				}

				// Stops scanning once an entry matches, so later entries can't change the result.
				if ( supported ) {
					break;
				}
			}

			Logger4Net.Write( LogLevel.Debug,
			                  string.Format( "{0} Method Exit:",
			                                 MethodBase.GetCurrentMethod().Name ) );

			return supported;
		}

		/// <summary>
		/// Builds a fresh credentials view for the current tool and sets its DataContext to this
		/// view model, so the view's bindings resolve against these properties. Each call creates a
		/// new control instance.
		/// </summary>
		private System.Windows.Controls.UserControl GetCredentialsControl() {
			System.Windows.Controls.UserControl control = null;

			switch ( BIConnection.BI_Type.softwareType ) {
				case BISoftware.OBIEE:
					control = new OBIEECredentials { DataContext = this };

					break;
				case BISoftware.BUSINESS_OBJECTS:
					control = new BOCredentials { DataContext = this };

					break;
				case BISoftware.COGNOS:
					control = new CognosCredentials { DataContext = this };

					break;
				case BISoftware.TABLEAU:
					control = new TableauCredentials { DataContext = this };

					break;
				case BISoftware.BI_PUBLISHER:
					control = new BIPublisherCredentials { DataContext = this };

					break;
				case BISoftware.MICROSTRATEGY:
					control = new MicroStrategyCredentials { DataContext = this };

					break;
				case BISoftware.POWER_BI:
					control = new PowerBICredentials { DataContext = this };

					break;
				// An unlisted tool type falls back to the OBIEE credentials view instead of
				// returning null.
				default:
					control = new OBIEECredentials { DataContext = this };
					break;
			}

			return control;
		}
		#endregion


		public Dictionary<string, string> SeleniumTemplatesList {
			get { return _seleniumTemplatesList; }
			set {
				_seleniumTemplatesList = value;
				OnPropertyChanged( () => SeleniumTemplatesList );
			}
		}

		/// <summary>
		/// Setting a template also stores its key in BIConnection.SSOTemplate. Choosing the "None"
		/// entry stores the literal name "None" as the template.
		/// </summary>
		public KeyValuePair<string, string> SelectedTemplate {
			get { return _selectedTemplate; }
			set {
				_selectedTemplate = value;
				BIConnection.SSOTemplate = SelectedTemplate.Key;
				OnPropertyChanged( () => SelectedTemplate );
			}
		}

		/// <summary>
		/// Collects the template files found under &lt;assembly
		/// folder&gt;\SeleniumTemplates\&lt;tool name&gt;, for example
		/// ...\SeleniumTemplates\TABLEAU. It maps each file name without extension to the file's
		/// full path, adds a "None" entry, and then selects the saved template or a default.
		/// </summary>
		private void LoadSeleniumTemplates() {
			Logger4Net.Write( LogLevel.Debug,
			                  string.Format( "{0} Method Entry:",
			                                 MethodBase.GetCurrentMethod().Name ) );

			var path = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ),
			                         "SeleniumTemplates",
			                         BIConnection.BI_Type.softwareType.ToString() );

			// The folder is created when missing so that the recursive GetFiles call below finds
			// an empty folder instead of throwing.
			if ( !Directory.Exists( path ) ) {
				Directory.CreateDirectory( path );
			}

			var ext = new List<string> { ".html", ".side" };
			string[] files = Directory.GetFiles( path, "*.*", SearchOption.AllDirectories );

			if ( files == null ) {
				Logger4Net.Write( LogLevel.Debug,
				                  string.Format( "No Templates found for {0} ",
				                                 BIConnection.BI_Type.softwareType.ToString() ) );

				Logger4Net.Write( LogLevel.Debug,
				                  string.Format( "{0} Method Exit:",
				                                 MethodBase.GetCurrentMethod().Name ) );

				return;
			}

			// Only .html and .side files are kept. List.Contains compares with the default
			// case-sensitive string comparison, so a file ending in ".HTML" is skipped.
			var files2 = files.Where( s => ext.Contains( Path.GetExtension( s ) ) );

			var tempList = new Dictionary<string, string>();

			foreach ( var file in files2 ) {
				// Keys are file names without extension, searched across all subfolders. When two
				// templates share a name in different folders, the first one found is kept.
				if ( Path.GetFileNameWithoutExtension( file ) != "None" &&
				     !tempList.ContainsKey( Path.GetFileNameWithoutExtension( file ) ) ) {
					tempList.Add( Path.GetFileNameWithoutExtension( file ),
					              Path.GetFullPath( file ) );
				}
			}

			// "None" is added after the loop. Files named "None" were skipped above, so this Add
			// can't hit a duplicate key, and the dictionary always has at least this entry.
			tempList.Add( "None", "" );

			SeleniumTemplatesList = tempList;

			// Restores the template already saved on the connection when its name is still in the
			// list. Otherwise it falls back to the first pair enumerated. Either assignment goes
			// through the SelectedTemplate setter, which writes the key back into SSOTemplate.
			if ( SeleniumTemplatesList.Count > 0 &&
			     BIConnection.SSOTemplate != null && SeleniumTemplatesList.ContainsKey( BIConnection.SSOTemplate ) ) {
				SelectedTemplate = SeleniumTemplatesList.Where( t => t.Key == BIConnection.SSOTemplate ).FirstOrDefault();
			} else {
				SelectedTemplate = SeleniumTemplatesList.FirstOrDefault();
			}

			Logger4Net.Write( LogLevel.Debug,
			                  string.Format( "{0} Method Exit:",
			                                 MethodBase.GetCurrentMethod().Name ) );
		}

		public TreeModelData TreeData => TreeModelData.Instance;

		public DelegateCommand HelpClickCommand {
			get {
				if ( _HelpClickCommand == null ) {
					_HelpClickCommand = new DelegateCommand( HelpClickAction );
				}

				return _HelpClickCommand;
			}
		}

		/// <summary>
		/// Opens the help page for the current wizard page. The string parameter is split on
		/// backslash and '#', and its third part names the step. Example: "Help\Wizard#Step2" gives
		/// ["Help","Wizard","Step2"], and for Tableau that yields url "TableauConnection" and
		/// window "Tableau Web login". With two parts or fewer nothing happens. Any exception is
		/// logged and not shown to the user.
		/// </summary>
		private void HelpClickAction( object obj ) {
			if ( obj is string ) {
				try {
					string page = obj.ToString();
					var full_page = page.Split( '\\', '#' );
					if ( full_page.Count() > 2 ) {
						var url = "";
						var win = "";

						// Maps the tool to its help key and the step to a window title. Only OBIEE
						// has a "Step3" (tracking) page. Power BI compares against the full title
						// "PowerBI Connection Parameters" instead of a step name. Any step that is
						// not matched falls to the tool's basic-information page. A tool with no
						// case leaves both strings empty before the lookup.
						switch ( BIConnection.BI_Type.softwareType ) {
							case BISoftware.OBIEE:
								url = "OBIEEConnection";

								if ( full_page[ 2 ].ToString().Equals( "Step3" ) ) {
									win = "OBIEE Tracking";
								} else if ( full_page[ 2 ].ToString().Equals( "Step2" ) ) {
									win = "OBIEE Web login";
								} else {
									win = "OBIEE Basic Information";
								}

								break;

							case BISoftware.TABLEAU:
								url = "TableauConnection";

								if ( full_page[ 2 ].ToString().Equals( "Step2" ) ) {
									win = "Tableau Web login";
								} else {
									win = "Tableau Basic Information";
								}

								break;

							case BISoftware.MICROSTRATEGY:
								url = "MicroStrategyConnection";

								if ( full_page[ 2 ].ToString().Equals( "Step2" ) ) {
									win = "MicroStrategy Web login";
								} else {
									win = "MicroStrategy Basic Information";
								}

								break;

							case BISoftware.COGNOS:
								url = "CognosConnection";

								if ( full_page[ 2 ].ToString().Equals( "Step2" ) ) {
									win = "Cognos Web login";
								} else {
									win = "Cognos Basic Information";
								}

								break;

							case BISoftware.BUSINESS_OBJECTS:
								url = "BOConnection";

								if ( full_page[ 2 ].ToString().Equals( "Step2" ) ) {
									win = "Business Objects Web login";
								} else {
									win = "Business Objects Basic Information";
								}

								break;

							case BISoftware.BI_PUBLISHER:
								url = "BIPublisherConnection";

								if ( full_page[ 2 ].ToString().Equals( "Step2" ) ) {
									win = "BI Publisher Web login";
								} else {
									win = "BI Publisher Basic Information";
								}

								break;

							case BISoftware.POWER_BI:
								url = "PowerBiConnection";

								if ( full_page[ 2 ].ToString().Equals( "PowerBI Connection Parameters" ) ) {
									win = "PowerBI Connection Parameters";
								} else {
									win = "Power BI Connection Basic Information";
								}

								break;
						}

						var helpLink = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink( url,
						                                                                             win )
						                               .ToString();

						// A blank link is skipped. A non-blank one is passed to Process.Start,
						// which hands it to the shell to open.
						if ( !string.IsNullOrEmpty( helpLink.Trim() ) ) {
							Process.Start( helpLink );
						}
					}
				} catch ( Exception ex ) {
					Logger4Net.WriteException( ex );
				}
			}
		}

		/// <summary>
		/// The getter never returns null: a missing list is replaced by an empty one, so bindings
		/// and FirstOrDefault callers can rely on it.
		/// </summary>
		public List<string> sqldatabases {
			get {
				if ( _sqldatabases == null ) {
					_sqldatabases = new List<string>();
				}

				return _sqldatabases;
			}
			set {
				_sqldatabases = value;
				OnPropertyChanged( () => sqldatabases );
			}
		}

		public DelegateCommand Retrieve_ClickCommand {
			get {
				if ( _Retrieve_ClickCommand == null ) {
					_Retrieve_ClickCommand = new DelegateCommand( Retrieve_ClickAction );
				}

				return _Retrieve_ClickCommand;
			}
		}

		public DelegateCommand RetrieveDSN_ClickCommand {
			get {
				if ( _RetrieveDSN_ClickCommand == null ) {
					_RetrieveDSN_ClickCommand = new DelegateCommand( RetrieveDSN_ClickAction );
				}

				return _RetrieveDSN_ClickCommand;
			}
		}

		/// <summary>
		/// A null value is normalised to string.Empty on read, so the getter never returns null.
		/// </summary>
		public string DSN {
			get {
				if ( string.IsNullOrEmpty( _DSN ) ) {
					_DSN = string.Empty;
				}

				return _DSN;
			}
			set {
				_DSN = value;
				OnPropertyChanged( () => DSN );
			}
		}

		public List<string> dsndatabases {
			get {
				if ( _dsndatabases == null ) {
					_dsndatabases = new List<string>();
				}

				return _dsndatabases;
			}
			set {
				_dsndatabases = value;
				OnPropertyChanged( () => dsndatabases );
			}
		}

		/// <summary>
		/// Refreshes the DSN list and then preselects its first entry. DSN becomes null when no DSN
		/// names were found. Failures are logged and shown as alert 0xBIV065 through the
		/// application dispatcher, so the dialog opens on the UI thread.
		/// </summary>
		private void RetrieveDSN_ClickAction( object obj ) {
			try {
				ReloadSystemDSN();
				DSN = dsndatabases.FirstOrDefault();
			} catch ( Exception ex ) {
				ApplicationDispatcher.Instance.Dispatch( () => {
					                                         Logger4Net.WriteException( ex );

					                                         RadWindow.Alert( new DialogParameters {
						                                                          Content = GlobalSharedData
						                                                                    .Instance
						                                                                    .ErrorMessageCodeCollection
						                                                                    .GetMessage( "0xBIV065" ),
						                                                          Header = "Alert",
						                                                          Owner =
							                                                          Application.Current
							                                                                     .MainWindow
					                                                          } );

					                                         Logger4Net.Write( LogLevel.Error,
					                                                           GlobalSharedData.Instance
					                                                                           .ErrorMessageCodeCollection
					                                                                           .GetMessage( "0xBIV065" )
					                                                                           .ToString() );
				                                         } );
			}
		}

		/// <summary>
		/// Copies the current ODBC_DSNS collection into a local list and keeps only non-empty DSN
		/// names. It replaces dsndatabases in one assignment so bound views get a single change
		/// notification. On an exception it only logs, and the previous list stays in place.
		/// </summary>
		private void ReloadSystemDSN() {
			var objODBCDSN = new List<ODBCDSN>();

			try {
				objODBCDSN = new List<ODBCDSN>( TreeModelData.Instance.ODBC_DSNS.AsEnumerable() );

				var dsnList = new List<string>();

				for ( int i = 0; i < objODBCDSN.Count; i++ ) {
					string dsnName = objODBCDSN[ i ].GetDSNName();

					if ( !string.IsNullOrEmpty( dsnName ) ) {
						dsnList.Add( dsnName );
					}
				}

				dsndatabases = dsnList;
			} catch ( Exception ex ) {
				Logger4Net.WriteException( ex );
			}
		}

		/// <summary>
		/// Reloads the SQL Server database names and then preselects the first one on the
		/// connection's advanced DB settings. Database becomes null when none were returned.
		/// ReloadSQLServerDatabases reports its own failures, so this catch only sees errors raised
		/// after that call.
		/// </summary>
		private void Retrieve_ClickAction( object obj ) {
			try {
				ReloadSQLServerDatabases();

				if ( BIConnection != null && BIConnection.AdvancedDetails_DBConnection != null ) {
					// Selects the first database found by the latest retrieval.
					BIConnection.AdvancedDetails_DBConnection.Database = sqldatabases.FirstOrDefault();
				}
			} catch ( Exception ex ) {
				ApplicationDispatcher.Instance.Dispatch( () => {
					                                         Logger4Net.WriteException( ex );

					                                         RadWindow.Alert( new DialogParameters {
						                                                          Content = GlobalSharedData
						                                                                    .Instance
						                                                                    .ErrorMessageCodeCollection
						                                                                    .GetMessage( "0xBIV065" ),
						                                                          Header = "Alert",
						                                                          Owner =
							                                                          Application.Current
							                                                                     .MainWindow
					                                                          } );

					                                         Logger4Net.Write( LogLevel.Error,
					                                                           GlobalSharedData.Instance
					                                                                           .ErrorMessageCodeCollection
					                                                                           .GetMessage( "0xBIV065" )
					                                                                           .ToString() );
				                                         } );
			}
		}

		/// <summary>
		/// Builds a SQL Server connection string from the advanced DB settings and asks
		/// RepositoryUpgrade for the database list. It reads the NAME column of the first table,
		/// trimming each value. Example: host "dbsrv", port 1433 and Windows auth give
		/// "Server=dbsrv,1433;Integrated Security=SSPI;". Other auth types add UID and PWD instead.
		/// Values are concatenated as they are, without escaping. When the settings object is null,
		/// the list is left unchanged.
		/// </summary>
		private void ReloadSQLServerDatabases() {
			try {
				var strConnection = string.Empty;

				if ( BIConnection != null && BIConnection.AdvancedDetails_DBConnection != null ) {
					if ( BIConnection.AdvancedDetails_DBConnection.sqlserverAuthType ==
					     (int)SupportedSQLServerAuthType.WindowsAuthentication ) {
						strConnection = "Server=" +
						                BIConnection.AdvancedDetails_DBConnection.Host +
						                "," +
						                BIConnection.AdvancedDetails_DBConnection.Port +
						                ";" +
						                "Integrated Security=SSPI;";
					} else {
						strConnection = "Server=" +
						                BIConnection.AdvancedDetails_DBConnection.Host +
						                "," +
						                BIConnection.AdvancedDetails_DBConnection.Port +
						                ";" +
						                "UID=" +
						                BIConnection.AdvancedDetails_DBConnection.UserName +
						                ";" +
						                "PWD=" +
						                BIConnection.AdvancedDetails_DBConnection.Password +
						                ";";
					}

					DataSet dbList = RepositoryUpgrade.GetDatabaseList( strConnection );

					// Names replace the existing list, and the setter raises a change
					// notification so bound views refresh.
					var dbNames = new List<string>();

					for ( int i = 0; i < dbList.Tables[ 0 ].Rows.Count; i++ ) {
						dbNames.Add( dbList.Tables[ 0 ].Rows[ i ][ "NAME" ].ToString().Trim() );
					}

					sqldatabases = dbNames;
				}
			} catch ( Exception ex ) {
				// Errors are logged, shown as alert 0xBIV065 and logged again as text, all on the
				// dispatcher so the dialog runs on the UI thread.
				ApplicationDispatcher.Instance.Dispatch( () => {
					                                         Logger4Net.WriteException( ex );

					                                         RadWindow.Alert( new DialogParameters {
						                                                          Content = GlobalSharedData
						                                                                    .Instance
						                                                                    .ErrorMessageCodeCollection
						                                                                    .GetMessage( "0xBIV065" ),
						                                                          Header = "Alert",
						                                                          Owner =
							                                                          Application.Current
							                                                                     .MainWindow
					                                                          } );

					                                         Logger4Net.Write( LogLevel.Error,
					                                                           GlobalSharedData.Instance
					                                                                           .ErrorMessageCodeCollection
					                                                                           .GetMessage( "0xBIV065" )
					                                                                           .ToString() );
				                                         } );
			}
		}

		/// <summary>
		/// Navigates back to "BI_Connections_Main". When DisplayName, Url and UserName are all
		/// filled in, it sends a new ProgressBarItem aimed at that page. Otherwise it forwards
		/// Current_Parameters as the event data.
		/// </summary>
		private void CloseCommandAction( object obj ) {
			if ( !string.IsNullOrEmpty( BIConnection.DisplayName ) && !string.IsNullOrEmpty( BIConnection.Url ) &&
			     !string.IsNullOrEmpty( BIConnection.UserName ) ) {
				var item = new ProgressBarItem { NavigateToName = "BI_Connections_Main" };
				EventsHandler.RaiseOnNavigate_BIConnections( this,
				                                             new CommonEventArgs {
					                                                                 Name = "BI_Connections_Main",
					                                                                 Data = item
				                                                                 } );
			} else {
				EventsHandler
					.RaiseOnNavigate_BIConnections( this,
					                                new CommonEventArgs {
						                                                    Name = "BI_Connections_Main",
						                                                    Data = Current_Parameters
					                                                    } );
			}
		}

		public ProgressBarItem Current_Parameters {
			get { return _Current_Parameters; }
			set {
				_Current_Parameters = value;
				OnPropertyChanged( () => Current_Parameters );
			}
		}

		public Repository Repository {
			get { return _repository; }
			set {
				_repository = value;
				OnPropertyChanged( () => Repository );
			}
		}

		public string DisplayText {
			get {
				if ( string.IsNullOrEmpty( _displayText ) ) {
					_displayText = string.Empty;
				}

				return _displayText;
			}
			set {
				_displayText = value;
				OnPropertyChanged( () => DisplayText );
			}
		}

		public string DisplayDBText {
			get {
				if ( string.IsNullOrEmpty( _displayDBText ) ) {
					_displayDBText = string.Empty;
				}

				return _displayDBText;
			}
			set {
				_displayDBText = value;
				OnPropertyChanged( () => DisplayDBText );
			}
		}

		public Visibility UsageTrackingVisibility {
			get { return _usageTrackingVisibility; }
			set {
				_usageTrackingVisibility = value;
				OnPropertyChanged( () => UsageTrackingVisibility );
			}
		}

		public Visibility ButtonsVisibility {
			get { return _buttonsVisibility; }
			set {
				_buttonsVisibility = value;
				OnPropertyChanged( () => ButtonsVisibility );
			}
		}

		public AccessGroupsModelCollection GroupsCollection {
			get { return _groupsCollection; }
			set {
				_groupsCollection = value;
				OnPropertyChanged( () => GroupsCollection );
			}
		}

		public BIModel ParentBIConnection {
			get { return _parentBIConnection; }
			set {
				_parentBIConnection = value;
				OnPropertyChanged( () => ParentBIConnection );
			}
		}

		public int Radwizard_selectedpageindex {
			get { return _radwizard_selectedpageindex; }
			set {
				_radwizard_selectedpageindex = value;
				OnPropertyChanged( () => Radwizard_selectedpageindex );
			}
		}

		/// <summary>
		/// The getter creates an empty BIModel on first read, so it never returns null. The setter
		/// needs a non-null value, because the flag updates below read it directly. Its steps are:
		/// notify, pick the connection type, set the editability flags, then derive the Tableau API
		/// version.
		/// </summary>
		public BIModel BIConnection {
			get {
				if ( _bIConnection == null ) {
					_bIConnection = new BIModel();
				}

				return _bIConnection;
			}
			set {
				_bIConnection = value;

				OnPropertyChanged( "BIConnection" );

				// Selenium takes precedence over Active Directory. If neither flag is set,
				// SelectedConnectionType keeps its previous value.
				if ( BIConnection.IsSeleniumConnection ) {
					SelectedConnectionType = BIConnectionType.SingleSignOn;
				} else if ( BIConnection.IsActiveDirectoryConnection ) {
					SelectedConnectionType = BIConnectionType.ActiveDirectory;
				}

				// Three cases set the flags. If Url is set and ModelType is not "Connection",
				// everything is editable. If Url is set and ModelType is "Connection", the URL is
				// locked and the user type is disabled. If Url is empty, both the URL and the
				// connection name are disabled.
				if ( !string.IsNullOrEmpty( value.Url ) && value.ModelType.ToString() != "Connection" ) {
					value.DisableURL = false;
					value.DisableConName = false;
					value.EnableUserType = true;
					value.EnableConnectionType = true;
				} else if ( !string.IsNullOrEmpty( value.Url ) &&
				            value.ModelType.ToString() == "Connection" ) {
					value.DisableURL = true;
					value.DisableConName = false;
					value.EnableUserType = false;
					value.EnableConnectionType = true;
				} else {
					value.DisableURL = true;
					value.DisableConName = true;
					value.EnableUserType = true;
					value.EnableConnectionType = true;
				}

				if ( !string.IsNullOrEmpty( value.SAP_Rest_Url ) ) {
					if ( value.BI_Type.softwareType == BISoftware.TABLEAU ) {
						// Takes the text between "api/" and "/auth" in the REST URL. Example:
						// "x/api/3.4/auth" has "api/" at 2 and "/auth" at 9, so it starts at 6
						// with length 9-4-2=3, which gives "3.4". For a non-Tableau tool with a
						// REST URL, SelectedApiVersion keeps its old value.
						var version = value.SAP_Rest_Url.Substring( value.SAP_Rest_Url.IndexOf( "api/" ) + 4,
						                                            value.SAP_Rest_Url.IndexOf( "/auth" ) - 4 -
						                                            value.SAP_Rest_Url.IndexOf( "api/" ) );

						if ( string.IsNullOrEmpty( version ) ) {
							SelectedApiVersion = new TableauVersionInfo();
						} else {
							SelectedApiVersion = new TableauVersionInfo {
								                                            RestApi = version
							                                            };
						}
					}
				} else {
					SelectedApiVersion = new TableauVersionInfo();
				}
			}
		}

		/// <summary>
		/// Returns the children of the first root in TreeModelData.DB_Collection. When there is no
		/// root it returns a new empty collection on every read, so changes to that empty
		/// collection are not kept.
		/// </summary>
		public DBModelCollection DBCollection {
			get {
				if ( TreeModelData.Instance.DB_Collection.Count > 0 ) {
					return TreeModelData.Instance.DB_Collection.FirstOrDefault()
					                    .Children;
				}

				return new DBModelCollection();
			}
		}

		/// <summary>
		///     Gets or sets the selected database model
		/// </summary>
		public DBModel Selected_DBConnection {
			// Lazily defaults to the first database in DBCollection. This default is assigned
			// without a change notification.
			get {
				if ( _selected_DBConnection == null ) {
					_selected_DBConnection = DBCollection.FirstOrDefault();
				}

				return _selected_DBConnection;
			}
			set {
				_selected_DBConnection = value;
				OnPropertyChanged( () => Selected_DBConnection );
			}
		}

		public Common.Command.DelegateCommand AddDBConnectionCommand {
			get {
				if ( _addDBConnectionCommand == null ) {
					_addDBConnectionCommand = new Common.Command.DelegateCommand( AddDBConnectionAction );
				}

				return _addDBConnectionCommand;
			}
		}

		/// <summary>
		/// Selects the last database and then enables the first root of DB_Collection. It raises a
		/// change on DBCollection and selects the last entry again after that refresh. When there
		/// is no root, or the root is not a DBModel, it shows alert 0xBIV039 and logs a warning
		/// instead.
		/// </summary>
		private void AddDBConnectionAction() {
			Selected_DBConnection = DBCollection.LastOrDefault();

			var tempParentDBModel = TreeModelData.Instance.DB_Collection.FirstOrDefault() as DBModel;

			if ( tempParentDBModel != null ) {
				tempParentDBModel.IsEnabled = true;
				OnPropertyChanged( () => DBCollection );
				Selected_DBConnection = DBCollection.LastOrDefault();
			} else {
				RadWindow.Alert( new DialogParameters {
					                                      Content = GlobalSharedData.Instance
					                                                                .ErrorMessageCodeCollection
					                                                                .GetMessage( "0xBIV039" ),
					                                      Header = "Alert",
					                                      Owner = Application.Current.MainWindow
				                                      } );

				Logger4Net.Write( LogLevel.Warn,
				                  GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage( "0xBIV039" )
				                                  .ToString() );
			}
		}

		/// <summary>
		///     Indicates whether the sso bi connection is modified or not
		/// </summary>
		public bool IsSSODirty {
			// The setter raises no change notification, so views bound to this flag won't refresh
			// when it changes.
			get { return _isSSODirty; }
			set { _isSSODirty = value; }
		}

		/// <summary>
		///     is bi connection valid
		/// </summary>
		public bool IsConnectionValid {
			get { return _isConnectionValid; }
			set {
				_isConnectionValid = value;
				OnPropertyChanged( () => IsConnectionValid );
			}
		}

		public bool IsNew {
			get { return _isNew; }
			set {
				_isNew = value;
				OnPropertyChanged( () => IsNew );
			}
		}

		public IsBusyModel Is_BusyModel {
			get {
				if ( _Is_busyModel == null ) {
					_Is_busyModel = new IsBusyModel();
				}

				return _Is_busyModel;
			}
			set {
				_Is_busyModel = value;
				OnPropertyChanged( "Is_BusyModel" );
			}
		}

		public BIModelType ModelType {
			get { return _modelType; }
			set {
				_modelType = value;
				OnPropertyChanged( "ModelType" );
			}
		}

		/// <summary>
		///     Gets or sets the wizard steps
		/// </summary>
		public ObservableCollection<ProgressBarItem> WizardSteps {
			get {
				if ( _wizardSteps == null ) {
					_wizardSteps = new ObservableCollection<ProgressBarItem>();
				}

				return _wizardSteps;
			}
			set {
				// Notifies only when a different collection instance is assigned. Edits made
				// inside the collection are reported by ObservableCollection itself.
				if ( _wizardSteps != value ) {
					_wizardSteps = value;
					OnPropertyChanged( () => WizardSteps );
				}
			}
		}

		/// <summary>
		///     Gets or sets the current step
		/// </summary>
		public ProgressBarItem CurrentStep {
			// Each step change first makes the wizard buttons visible again. The "Usage Tracking"
			// step then shows the tracking panel, hides the buttons and, for a SQL Server target,
			// fetches the database list. The setter expects a non-null step, because it reads
			// CurrentStep.Text. It also reads BIConnection.AdvancedDetails_DBConnection without a
			// null check on the "Usage Tracking" step. Help content is reloaded last, after
			// visibility has been set.
			get { return _currentStep; }
			set {
				_currentStep = value;
				ButtonsVisibility = Visibility.Visible;

				OnPropertyChanged( () => CurrentStep );

				if ( CurrentStep.Text == "Usage Tracking" ) {
					UsageTrackingVisibility = Visibility.Visible;
					ButtonsVisibility = Visibility.Collapsed;

					if ( BIConnection.AdvancedDetails_DBConnection.DBType == SupportedDBType.SqlServer ) {
						try {
							// Retrieve_ClickAction already reports its own failures through an
							// alert. This empty catch only keeps the step change from failing.
							Retrieve_ClickAction( null );
						} catch {
						}
					}
				}

				LoadHelpContent();
			}
		}

		#region Properties

		/// <summary>
		/// Each read builds a new list of all Browser enum values in the order Enum.GetValues
		/// returns them, which is sorted by underlying value.
		/// </summary>
		public List<Browser> Browsers =>
			Enum.GetValues( typeof( Browser ) )
			    .Cast<Browser>()
			    .ToList();
		#endregion
	}
}
