/*
 * Drives an embedded browser where the user signs into a reporting server, browses reports and
 * captures their addresses into a list. Setting BIModel resolves the matching user entry and calls
 * Navigate, which builds a URL carrying credentials and a report path, seeds cookies into the
 * WinINet store, then initializes and loads the Edge control. Capturing either reads a URL from
 * page script at once or sets isCaptured, so that the next URL-change event or load completion
 * parses the URL and appends a PhysicalQueryModel to Collection. Add and Close raise RequestClose
 * with true or false, and the isCaptured and ControlsEnabled flags link the commands to the
 * browser callbacks.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
	public class ReportsBrowserViewModel : SelvivikViewModelBase
	{
		#region Fields

		/// <summary>
		/// Writes one cookie into the process-wide WinINet store and returns false on failure, with
		/// the error kept for last-error lookup. Navigate passes a null cookie name, so the data
		/// string carries name=value plus its attributes.
		/// </summary>
		[DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool InternetSetCookie(
			string lpszUrlName, 
			string lpszCookieName,
			string lpszCookieData);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetOption(int hInternet,
            int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// Created with the view model so Navigate and the commands always have a control to call,
        /// even before a view replaces it through the setter.
        /// </summary>
        EdgeBrowserControl _contentControl = new EdgeBrowserControl();

		DelegateCommand<string>					_closeCommand;
		DelegateCommand<string>					_captureCommand;
		DelegateCommand<string>					_addCommand;
		DelegateCommand<object>					_deleteCommand;
		DelegateCommand<string>					_goCommand;
		string									_url;
		PhysicalQueryModelCollection			_collection = new PhysicalQueryModelCollection();
		PhysicalQueryModelCollection			_PhyQueryModelCollection = new PhysicalQueryModelCollection();
		BIModel									_bIModel;
		BIModelCollection						_userCollection;
		string									_navigateUrl;
		Visibility								_controlsVisibility;
		public event EventHandler				RequestClose;
		/// <summary>
		/// Set only by CaptureAction for one model version and cleared by whichever browser
		/// callback consumes it, so one capture adds at most one entry.
		/// </summary>
		bool									isCaptured = false;
		IsBusyModel								_Is_busyModel;
		bool									_ControlsEnabled;
		/// <summary>
		/// Appended to the base URL after everything from its first '?' is dropped; Navigate then
		/// adds the query after an '&amp;'.
		/// </summary>
		public string							urlToken = "?Answers";
		#endregion Fields
		public ReportsBrowserViewModel()
		{
			try
			{
				// Controls stay disabled until a navigation or a URL-change event for this tab
				// turns them on.
				ControlsEnabled = false;
				// These ServicePointManager settings are static, so they apply to every HTTP
				// request in the process, not only to this browser.
				System.Net.ServicePointManager.Expect100Continue = false;
				System.Net.ServicePointManager.DefaultConnectionLimit = 48;
				System.Net.ServicePointManager.ServerCertificateValidationCallback =
					(sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;
				int maxServicePointIdleTime = 100;
				// The setting is taken as seconds: a value of 100 gives 100000 ms below.
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
				System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
				// The event is static and shared by all tabs, which is why the handler compares
				// the sender with Test_Plan_Id.
				EventsHandler.OnNavigate_URLChanged += EventsHandler_OnNavigate_URLChanged;
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
		public EdgeBrowserControl ContentControl
		{
			get
			{
				return _contentControl;
			}

			set
			{
				_contentControl = value;
				OnPropertyChanged(() => ContentControl);
			}
		}
		public string Url
		{
			get
			{

				// Normalizes null to empty so Navigate can split, trim and concatenate Url without
				// null checks.
				if (string.IsNullOrEmpty(_url))
				{
					_url = string.Empty;
				}
				return _url;
			}
			set
			{
				this._url = value;
				this.OnPropertyChanged(() => Url);
			}
		}
		int _testPlan_Id;
		/// <summary>
		/// Identifies this browser tab: passed to Init_EdgeBrowser and matched against the sender
		/// of URL-change events. Raises no change notification.
		/// </summary>
		public int Test_Plan_Id
		{
			get
			{
				return _testPlan_Id;
			}
			set
			{
				_testPlan_Id = value;
			}
		}

		private void EventsHandler_OnNavigate_URLChanged(object sender, CommonEventArgs e)
		{
			// The sender must be a boxed int tab id; the cast is outside the try, so any other
			// sender throws to the raiser. e.Tag holds the new address.
			int tab_id = (int)sender;
			if (tab_id == Test_Plan_Id)
			{
				try
				{
					if (isCaptured)
					{
						KeyValCollection keyValCollection = HttpWebUtility.ParseUrl(e.Tag.ToString(), true);
						AddToReportsCollection(keyValCollection);
						// Cleared after the add so later URL changes only update Url and do not
						// add duplicate entries.
						isCaptured = false;
					}
					Url = e.Tag.ToString();
					ControlsEnabled = true;
				}
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
			}
		}
		/// <summary>
		/// Same capture completion as the URL-change handler, but it reads the address from the
		/// control's current source and keeps controls disabled while parsing.
		/// </summary>
		private void ContentControl_LoadCompleted(object sender, NavigationEventArgs e)
		{
			try
			{
				if (isCaptured)
				{
					ControlsEnabled = false;
					KeyValCollection keyValCollection = HttpWebUtility.ParseUrl(ContentControl.GetSource().ToString(), true);
					AddToReportsCollection(keyValCollection);
					isCaptured = false;
				}
				ControlsEnabled = true;
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
		public BIModel BIModel
		{
			get { return _bIModel; }
			set
			{
				// Must be stored before UserCollection is read, because that getter looks up users
				// by BIModel.Mapping. The value is then swapped for the entry that matches on all
				// three name fields; with no match FirstOrDefault gives null, and Navigate's next
				// BIModel access throws inside its try and is logged.
				_bIModel = value;
				if (UserCollection != null)
				{
					_bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
				}
				OnPropertyChanged(() => BIModel);
				Navigate();
			}
		}

		/// <summary>
		/// Reaches a private field of the WPF WebBrowser by reflection, so it has no effect on the
		/// Edge control this class otherwise uses.
		/// </summary>
		public void HideScriptErrors(System.Windows.Controls.WebBrowser webBrowser, bool hide)
		{
			if (webBrowser != null) // Check if webBrowser was Disposed
			{
				// Get an instance field of the WebBrowser control that hosts the ActiveX control.
				FieldInfo fieldInfo = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2",
					BindingFlags.Instance | BindingFlags.NonPublic);

				if (fieldInfo == null)
				{
					// For some reason we failed to get the field info.
					// We may be running partial trust.
					return;
				}

				// Get the ActiveX control instance hosted inside the WebBrowser.
				object activeXInstance = fieldInfo.GetValue(webBrowser);

				// Check if the ActiveX is hosted. It may not be hosted yet.
				if (activeXInstance == null)
				{
					// The control is not hosted yet, so silent mode is set again once it is loaded.
					webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide);
					return;
				}

				// At this point activeXInstance is IWebBrowser2 in WPF. Its "Silent"
				// property is set dynamically to hide all script errors.
				activeXInstance.GetType().InvokeMember(
					"Silent",
					BindingFlags.SetProperty,
					null,
					activeXInstance,
					new object[] { hide });
			}
		}
		/// <summary>
		/// Builds the report URL from BIModel and the first PhyQueryModelCollection entry, seeds
		/// cookies for the connection type, then initializes and loads the Edge control. Any
		/// failure, such as a missing config key, is only logged.
		/// </summary>
		public void Navigate()
		{
			try
			{
				bool lhideScriptErrors = false;
				bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out lhideScriptErrors);
				string query = string.Empty;
				string path = string.Empty;
				// With custom credentials only the impersonation parameter is sent. Otherwise user
				// name and password go in the query, escaped: user "ann" and password "p w" give
				// "&NQUser=ann&NQPassword=p%20w".
				if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
				{
					if (BIModel.IsImpersonate)
					{
						query = query + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
					}
					else if (BIModel.IsActAs)
					{
					}
				}
				else
				{
					query = query + "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
					if (BIModel.IsImpersonate)
					{
						query = query + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
					}
					else if (BIModel.IsActAs)
					{
					}
				}
				// Only the first entry is used. One trailing slash is removed before encoding:
				// "/shared/Sales/" becomes "/shared/Sales" and then "%2fshared%2fSales".
				// Parameters are appended as they are.
				var physicalQueryModel = PhyQueryModelCollection.FirstOrDefault();
				if (physicalQueryModel != null)
				{
					path = physicalQueryModel.ReportPath.EndsWith("/") ? physicalQueryModel.ReportPath.Substring(0, physicalQueryModel.ReportPath.Length - 1) : physicalQueryModel.ReportPath;
					query = query + "&Path=" + HttpUtility.UrlEncode(path) + "&Action=Navigate&" + physicalQueryModel.Parameters;
				}
				if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
				{
					Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
				}
				else
				{
					Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
				}
				try
				{
					Url = Url.Trim(new char[] { '&' });
					query = query.Trim(new char[] { '&' });
				}
				catch { }
				if (!string.IsNullOrEmpty(query))
				{
					Url = Url + "&" + query;
				}
				// Old browser cookies are cleared before this login's cookies are written.
				Cookie_Container.ClearWebBrowserCookies();
				// One upper-cased string, matched with Contains, so a cookie is skipped when its
				// name is any substring of the setting: "ID" is skipped if the setting is
				// "SESSIONID".
				string skipCookies = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
				byte[] bytes = new UTF8Encoding().GetBytes(query);
				string AdditionalHeaders = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();
				// Cookies scoped to Additional_url are written under BIModel.Url. Each gets a
				// fixed far-future expiry so WinINet keeps it as a persistent cookie.
				if (BIModel.BI_Conn_Type == BIConnectionType.SiteMinder)
				{
					Cookie_Container.CreateSiteMinderCookie(BIModel, true);
					foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
					{
						if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
						{
							InternetSetCookie(BIModel.Url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
						}
					}
				}
				else if (BIModel.BI_Conn_Type == BIConnectionType.Browser)
				{
					Cookie_Container.CreateBrowserBasedCookie(BIModel);
					if (BIModel.Additional_cookie != null)
					{
						if (BIModel.Additional_cookie.Count > 0)
						{
							// When Additional_url is set and differs from Url (trimmed,
							// case-insensitive), each URL's cookies are written under that URL;
							// otherwise only Url's cookies are written.
							if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
							{
								foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
								{
									if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
									{
										InternetSetCookie(BIModel.Additional_url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
									}
								}
								foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
								{
									if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
									{
										InternetSetCookie(BIModel.Url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
									}
								}
							}
							else
							{
								foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
								{
									if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
									{
										InternetSetCookie(BIModel.Url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
									}
								}
							}
						}
					}
				}
				else if (BIModel.BI_Conn_Type == BIConnectionType.AZURE_SSO || BIModel.BI_Conn_Type == BIConnectionType.OKTA)
				{
					// The two remaining connection types first call CheckSeleniumConnection, then
					// copy cookies exactly as the browser branch does.
					double timeout1 = 0;
					Cookie_Container.CheckSeleniumConnection(BIModel, ref timeout1, true, false);
					if (BIModel.Additional_cookie != null)
					{
						if (BIModel.Additional_cookie.Count > 0)
						{
							if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
							{
								foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
								{
									if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
									{
										InternetSetCookie(BIModel.Additional_url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
									}
								}
								foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
								{
									if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
									{
										InternetSetCookie(BIModel.Url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
									}
								}
							}
							else
							{
								foreach (System.Net.Cookie passedcookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
								{
									if (!skipCookies.Contains(passedcookie.Name.ToUpper().ToString().Trim()))
									{
										InternetSetCookie(BIModel.Url, null, passedcookie.ToString() + "; " + "expires = Sun, 01-Jan-2099 00:00:00 GMT");
									}
								}
							}
						}
					}
				}
				// A new GUID is generated on every call, and BIModel's cookie list is also handed
				// directly to the Edge control along with the tab id.
				ContentControl.Init_EdgeBrowser(Url, Url, Guid.NewGuid().ToString(), BIModel.GetCookiesList(), Test_Plan_Id, true);
				ControlsEnabled = true;
				ContentControl.Navigate(Url);
				ContentControl.Navigate(Url);
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
		public BIModelCollection UserCollection
		{
			get
			{
				// Recomputed on every read from the shared tree data and never cached; it throws
				// when BIModel is null.
				return Selvivik.Data.TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
			}
		}
		public string NavigateUrl
		{
			get
			{
				if (string.IsNullOrEmpty(_navigateUrl))
				{
					_navigateUrl = string.Empty;
				}
				return _navigateUrl;
			}
			set
			{
				_navigateUrl = value;
				OnPropertyChanged(() => NavigateUrl);
			}
		}

		public Visibility ControlsVisibility
		{
			get { return _controlsVisibility; }
			set
			{
				_controlsVisibility = value;
				OnPropertyChanged(() => ControlsVisibility);
			}
		}
		/// <summary>
		/// Replaces only the first match, using culture-sensitive IndexOf: ReplaceFirst("a-b-c",
		/// "-", "+") gives "a+b-c". Text without a match is returned unchanged.
		/// </summary>
		public string ReplaceFirst(string text, string search, string replace)
		{
			int pos = text.IndexOf(search);
			if (pos < 0)
			{
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}
		public void AddToReportsCollection(KeyValCollection kvCollection)
		{
			try
			{
				string OBIEEDashboardText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
				// Keys are trimmed and compared in lower case. A missing portalpath still yields
				// "/", because null plus "/" is "/". For example, portalpath "/shared/Sales" gives
				// "/shared/Sales/".
				string dashboard = kvCollection.Where(k => k.Key.Trim().ToLower() == "portalpath")
										.Select(k => k.Value).FirstOrDefault() + "/";
				string page = kvCollection.Where(k => k.Key.Trim().ToLower() == "page")
												.Select(k => k.Value).FirstOrDefault();
				// For this software type the trailing slash and backslash are removed, so
				// "/shared/Sales/" becomes "/shared/Sales". ReportPath and Dashboard always hold
				// the same value.
				if (BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
				{
					dashboard = dashboard.TrimEnd('/');
					dashboard = dashboard.TrimEnd('\\');
				}
				PhysicalQueryModel physicalQueryModel = new PhysicalQueryModel()
				{
					ReportPath = dashboard,
					BIModel = BIModel,
					Dashboard = dashboard,
					Page = page,
					Parameters = kvCollection.DashboardParameters
				};
				Collection.Add(physicalQueryModel);
			}
			catch (Exception ex)
			{
				// Logging is dispatched to the UI thread, since capture can run from browser
				// callbacks.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					Logger4Net.WriteException(ex);
				});
			}
		}
		/// <summary>
		/// This command is used to navigate to a specific report.
		/// </summary>
		public DelegateCommand<string> GoCommand
		{
			get
			{
				// Each command is created on first read and reused afterward, so bindings always
				// see the same instance.
				if (_goCommand == null)
				{
					_goCommand = new DelegateCommand<string>(GoAction);
				}
				return _goCommand;
			}
		}
		/// <summary>
		/// This command is used to hide the popUp.
		/// </summary>
		public DelegateCommand<string> CloseCommand
		{
			get
			{
				if (_closeCommand == null)
				{
					_closeCommand = new DelegateCommand<string>(CloseAction);
				}
				return _closeCommand;
			}
		}
		/// <summary>
		/// This command is used to capture the report shown in the browser.
		/// </summary>
		public DelegateCommand<string> CaptureCommand
		{
			get
			{
				if (_captureCommand == null)
				{
					_captureCommand = new DelegateCommand<string>(CaptureAction);
				}
				return _captureCommand;
			}
		}
		public DelegateCommand<string> AddCommand
		{
			get
			{
				if (_addCommand == null)
				{
					_addCommand = new DelegateCommand<string>(AddAction);
				}
				return _addCommand;
			}
		}
		public DelegateCommand<object> DeleteCommand
		{
			get
			{
				if (_deleteCommand == null)
				{
					_deleteCommand = new DelegateCommand<object>(DeleteUrlAction);
				}
				return _deleteCommand;
			}
		}
		public PhysicalQueryModelCollection Collection
		{
			get
			{
				return _collection;
			}
			set
			{
				_collection = value;
				OnPropertyChanged(() => Collection);
			}
		}

		public IsBusyModel Is_BusyModel
		{
			get
			{
				if (_Is_busyModel == null)
				{
					_Is_busyModel = new IsBusyModel();
				}
				return _Is_busyModel;
			}
			set
			{
				_Is_busyModel = value;
				OnPropertyChanged(() => Is_BusyModel);
			}
		}
		public bool ControlsEnabled
		{
			get { return _ControlsEnabled; }
			set
			{
				_ControlsEnabled = value;
				OnPropertyChanged(() => ControlsEnabled);
			}
		}
		public PhysicalQueryModelCollection PhyQueryModelCollection
		{
			get
			{
				return _PhyQueryModelCollection;
			}
			set
			{
				_PhyQueryModelCollection = value;
				OnPropertyChanged(() => PhyQueryModelCollection);
			}
		}
		/// <summary>
		/// this method closes the window so that the captured reports are added.
		/// </summary>
		/// <param name="item"></param>
		private void AddAction(object item)
		{
			// True tells the RequestClose subscriber to take the captured reports; CloseAction
			// passes false.
			Close(true);
		}
		/// <summary>
		/// this method removes the selected report from the captured collection.
		/// </summary>
		/// <param name="item"></param>
		private void DeleteUrlAction(object item)
		{
			try
			{
				if (item != null)
				{
					// A non-PhysicalQueryModel item throws on the cast and is shown in an alert.
					// Removing an item that is not in the list changes nothing.
					Collection.Remove((PhysicalQueryModel)item);
				}
			}
			catch (Exception ex)
			{
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					Selvivik.Common.Logging.Logger4Net.WriteException(ex);
					RadWindow.Alert(new DialogParameters { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
				});
			}
		}
		/// <summary>
		/// Close command to close the window
		/// </summary>
		/// <param name="item"></param>
		private void CloseAction(object item)
		{
			Close(false);
		}
		private void GoAction(string obj)
		{
			try
			{
				// Reloads the current Url, which the view may have edited, without rebuilding the
				// query or cookies.
				ContentControl.Navigate(Url);
				ControlsEnabled = true;
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
		/// <summary>
		/// this method is to get the url from the browser and capture it and provide it in the bottom grid so that it can be added later.
		/// </summary>
		/// <param name="item"></param>
		private void CaptureAction(object item)
		{
			try
			{
				object Results;
				// For this model version the page script only starts the capture, and the entry is
				// added once the resulting URL change or load completion arrives. Other versions
				// return the address from GetPURL() and add it at once.
				if (BIModel.ModelVersion == BIModelVersion.OBIEE)
				{
					Results = ContentControl.ExecuteJavaScript("SetHint();");
					isCaptured = true;
				}
				else
				{
					Results = ContentControl.ExecuteJavaScript("GetPURL();");
					if (Results != null)
					{
						KeyValCollection keyValCollection = HttpWebUtility.ParseUrl(Results.ToString(), true);
						AddToReportsCollection(keyValCollection);
					}
					else
					{
						Logger4Net.Write(LogLevel.Info, "Captured results are empty.");
					}
				}
			}
			catch (COMException exception)
			{
				// This message means the page lacks the called script function, so a configured
				// message is shown instead. COM errors never reach the general handler below.
				if (exception.Message.Contains("DISP_E_UNKNOWNNAME"))
				{
					Logger4Net.WriteException(exception);
					ApplicationDispatcher.Instance.Dispatch(() =>
					{
						RadWindow.Alert(new DialogParameters { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
						Logger4Net.Write(LogLevel.Warn, (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString()));
					});
				}
			}
			catch (Exception ex)
			{
				// The alert is dispatched so it opens on the UI thread with the main window as
				// owner.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					Logger4Net.WriteException(ex);
					RadWindow.Alert(new DialogParameters { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
				});
			}
		}
		#region Non Public Methods
		private void Close(bool flag)
		{
			try
			{
				// The bool flag is sent as the sender, so subscribers read it from there. The null
				// check skips raising when nothing is subscribed.
				if (RequestClose != null)
					RequestClose(flag, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}
		#endregion
	}
}
