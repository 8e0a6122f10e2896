/*
 * Checks and sets up browser sessions for a BI server by driving a browser through
 * TableauDataService and AutomationManager, and by reading the session cookie
 * workgroup_session_id. SSO_Login runs a login through the data service. If the driver is reported
 * stale, it clears the driver pool for the key and retries once, then grants access when that
 * cookie holds a value. IsTableauLoggedIn reads the current cookies from a new or caller-supplied
 * AutomationManager and judges them with HasValidLoginHeaders. Launch_Embed_Browser builds a
 * command table from API parameters and launch steps and runs it in the browser the connection
 * selects. It reports success only when the result marks the view as loaded and interactive.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.Model
{
    public class TableauLoginJob
    {
		public async Task<bool> SSO_Login(string UniqueKey, BIModel BiConnection, int Width, int Height)
		{
			// Because the method is async, this exception is stored in the returned task and
			// surfaces when the task is awaited, not at the call itself.
			if (BiConnection == null)
			{
				throw new ArgumentNullException("BIConnection");
			}
			bool accessGranted = false;

			try
			{
				TableauDataService dataService = new TableauDataService();
				int seleniumBrowserTimeOut = 0;
				// If the setting does not parse as an integer, TryParse leaves the timeout at 0,
				// and that value goes into the browser properties.
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);

				OpenTaskProperties openTaskProperties = new OpenTaskProperties();
				BrowserProperties seleniumBrowserProperties = new BrowserProperties(UniqueKey, BiConnection.SelectedBrowser, seleniumBrowserTimeOut,
					BiConnection.Mapping)
				{
					Width = Width,
					Height = Height
				};

				try
				{
					// Any exception from the login call or from reading its result is swallowed by
					// the empty catch below, so such a failure returns false and is not logged.
					dynamic result = dataService.SSO_Login(BiConnection, seleniumBrowserProperties, true);

					Dictionary<String, Object> resultD = result as Dictionary<String, Object>;
					// A stale driver gets one retry, after the pool entry for UniqueKey is
					// cleared. If the retry is also stale, the pool is cleared again so a later
					// call starts from a fresh driver, and the method goes on to read whatever the
					// second result holds.
					if (resultD.ContainsKey("Error") && resultD["Error"].ToString().Equals("Driver went stale"))
					{
						SeleniumDriverPoolManager.Instance.ClearPool(UniqueKey);
						result = dataService.SSO_Login(BiConnection, seleniumBrowserProperties, true);

						resultD = result as Dictionary<String, Object>;
						if (resultD.ContainsKey("Error") && resultD["Error"].ToString().Equals("Driver went stale"))
						{
							SeleniumDriverPoolManager.Instance.ClearPool(UniqueKey);
						}
					}

					if (resultD.ContainsKey("Cookies"))
					{
						var cookies = resultD["Cookies"];
						if (cookies != null)
						{
							// The direct cast throws if the stored value is not a List<Cookie>;
							// the inner catch absorbs that and the result stays false.
							List<Cookie> cookiesForAuth = (List<Cookie>)cookies as List<Cookie>;
							foreach (var cookie in cookiesForAuth)
							{
								// Access is granted when any cookie with this name has a value
								// that is non-empty after surrounding double quotes are stripped;
								// for example "\"\"" strips to empty and does not count.
								if (cookie.Name == "workgroup_session_id")
								{
									if (!string.IsNullOrEmpty(cookie.Value.Trim('"')))
									{
										accessGranted = true;
									}
								}
							}
						}
					}
				}
				catch (Exception) { }

				
			}
			catch (Exception ex)
			{
				Logger4Net.Write(LogLevel.Warn, ex.Message);
			}

			return accessGranted;
		}

		public async Task<bool> SSO_Login(string UniqueKey, BIModel BiConnection, int Width, int Height, AutomationManager manager)
		{
			if (BiConnection == null)
			{
				throw new ArgumentNullException("BIConnection");
			}
			bool accessGranted = false;

			try
			{
				TableauDataService dataService = new TableauDataService();
				int seleniumBrowserTimeOut = 0;
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);

				OpenTaskProperties openTaskProperties = new OpenTaskProperties();
				BrowserProperties seleniumBrowserProperties = new BrowserProperties(UniqueKey, BiConnection.SelectedBrowser, seleniumBrowserTimeOut,
					BiConnection.Mapping)
				{
					Width = Width,
					Height = Height
				};

				try
				{
					// The caller's manager goes only to this first login call; the stale-driver
					// retry below uses the overload without it.
					dynamic result = dataService.SSO_Login(BiConnection, seleniumBrowserProperties, true, manager);

					Dictionary<String, Object> resultD = result as Dictionary<String, Object>;
					if (resultD.ContainsKey("Error") && resultD["Error"].ToString().Equals("Driver went stale"))
					{
						SeleniumDriverPoolManager.Instance.ClearPool(UniqueKey);
						result = dataService.SSO_Login(BiConnection, seleniumBrowserProperties, true);

						resultD = result as Dictionary<String, Object>;
						if (resultD.ContainsKey("Error") && resultD["Error"].ToString().Equals("Driver went stale"))
						{
							SeleniumDriverPoolManager.Instance.ClearPool(UniqueKey);
						}
					}

					if (resultD.ContainsKey("Cookies"))
					{
						var cookies = resultD["Cookies"];
						if (cookies != null)
						{
							List<Cookie> cookiesForAuth = (List<Cookie>)cookies as List<Cookie>;
							foreach (var cookie in cookiesForAuth)
							{
								if (cookie.Name == "workgroup_session_id")
								{
									if (!string.IsNullOrEmpty(cookie.Value.Trim('"')))
									{
										accessGranted = true;
									}
								}
							}
						}
					}
				}
				catch (Exception) { }
			}
			catch (Exception ex)
			{
				Logger4Net.Write(LogLevel.Warn, ex.Message);
			}

			return accessGranted;
		}

		public bool IsTableauLoggedIn(BIModel biModel, BrowserProperties seleniumBrowserProperties)
		{
			bool accessGranted = false;
			try
			{
				var terminateProcessEvent = new System.Threading.AutoResetEvent(false);
				int seleniumBrowserTimeOut = 0;
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);
				AutomationManager manager = null;
				bool retried = false;
				// The loop retries once, after the pool is cleared, if no manager can be
				// constructed; a failure after construction still leaves manager non-null, so the
				// loop then ends with the result found so far.
				while (manager == null)
				{
					try
					{
						// The using block disposes the manager after the cookies are read, but the
						// variable stays non-null, so the loop exits after one successful pass.
						manager = new AutomationManager(seleniumBrowserProperties, terminateProcessEvent);
						using (manager)
						{
							List<Cookie> cookies = manager.GetSessionCookies();
							accessGranted = HasValidLoginHeaders(cookies);
							Logger4Net.Write(LogLevel.Debug, "IsTableauLoggedIn : " + accessGranted + " " + seleniumBrowserProperties.BrowserHandleId);
						}
					}
					catch (Exception e)
					{
						Logger4Net.WriteException(e);
						// The pool entry for this browser handle is cleared after every failure.
						// The first failure sets retried and loops again; a second failure breaks
						// out, leaving the result false.
						SeleniumDriverPoolManager.Instance.ClearPool(seleniumBrowserProperties.BrowserHandleId);
						if (retried)
						{
							break;
						}
						retried = true;
					}
				}
			}
			catch (Exception e)
			{
				Logger4Net.WriteException(e);
			}
			return accessGranted;
		}

		/// <summary>
		/// Reads cookies from the caller's manager without creating or disposing one; a null
		/// manager returns false, and failures are logged and also return false.
		/// </summary>
		public bool IsTableauLoggedIn(BIModel biModel, BrowserProperties seleniumBrowserProperties, AutomationManager manager)
		{
			bool accessGranted = false;
			try
			{
				var terminateProcessEvent = new System.Threading.AutoResetEvent(false);
				int seleniumBrowserTimeOut = 0;
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);

				if (manager != null)
				{
					try
					{
						List<Cookie> cookies = manager.GetSessionCookies();
						accessGranted = HasValidLoginHeaders(cookies);
						Logger4Net.Write(LogLevel.Debug, "IsTableauLoggedIn : " + accessGranted + " " + seleniumBrowserProperties.BrowserHandleId);
					}
					catch (Exception e)
					{
						Logger4Net.WriteException(e);
					}

				}
			}
			catch (Exception e)
			{
				Logger4Net.WriteException(e);
			}
			return accessGranted;
		}

		public bool Launch_Embed_Browser(string UniqueKey, BIModel BiConnection, IBIObject biObject, int visualizationWidth, int visualizationHeight, string sheetParameters = "", List<DataRow> Filters_Steps = null)
		{
			bool accessGranted = false;

			TableauDataService dataService = new TableauDataService();
			TableauJSApiManager TableauJSApiManager = new TableauJSApiManager();

			// Works on a clone so that setting tableau_content_url does not change the caller's
			// connection; a workbook takes its URL from Tag, any other object from Path.
			BIModel objBIMOdel = BiConnection.Clone() as BIModel;

			objBIMOdel.tableau_content_url = biObject.Path;
			TableauObject tableauObj = biObject as TableauObject;
			if (tableauObj.Type == BIModelType.TableauWorkbook)
			{
				objBIMOdel.tableau_content_url = biObject.Tag;
			}
			// Height comes before width. For example, height 600, width 800 and empty
			// sheetParameters give ":size=600,800&", which TrimEnd turns into ":size=600,800".
			var viewid = string.Format(":size={0},{1}&{2}", visualizationHeight, visualizationWidth, sheetParameters);

			ApiParameters apiParameters = dataService.GenerateApiParams(objBIMOdel, viewid.TrimEnd('&'));

			List<DataRow> Launch_Steps = null;
			if (Filters_Steps != null)
			{
				Launch_Steps = Filters_Steps;
			}

			// A null or empty Filters_Steps list falls back to the launch-steps template, so the
			// command table always gets some steps.
			if (Launch_Steps == null || Launch_Steps.Count == 0)
			{
				Launch_Steps = TableauTemplateService.GetLaunch_StepsTemplate();
			}

			DataTable SeleniumCommandsSchemaStructure = dataService.SeleniumCommandsSchemaStructure;
			TableauJSApiManager.AddApiParameters(apiParameters, Launch_Steps.ToArray(), true);

			// Rows are copied by value through ItemArray into the schema table that the data
			// service exposes; that table is what gets executed.
			foreach (DataRow row in TableauJSApiManager.dataTable.Select())
			{
				SeleniumCommandsSchemaStructure.Rows.Add(row.ItemArray);
			}

			int seleniumBrowserTimeOut = 0;
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);
			string currBrowser = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
			// The browser kind in the properties comes from configuration, and Enum.Parse throws
			// on a name that is not a Browser member. The branch below is chosen from the
			// connection's SelectedBrowser instead.
			Browser seleniumBrowser = (Browser)Enum.Parse(typeof(Browser), currBrowser);
			BrowserProperties seleniumBrowserProperties = new BrowserProperties(UniqueKey, seleniumBrowser, seleniumBrowserTimeOut, BiConnection.Mapping)
			{
				Width = visualizationWidth,
				Height = visualizationHeight,
			};
			dynamic result = null;

			// The WPF CefSharp path is taken only when not running as server; on a server a
			// CefSharp selection falls through to the Selenium path.
			if (!GlobalSharedData.Instance.IsServer && BiConnection.SelectedBrowser == Browser.CefSharp)
			{
				result = dataService.ExecuteUsing_Cefsharp_WPFBrowser(objBIMOdel, seleniumBrowserProperties, SeleniumCommandsSchemaStructure);
			}
			else if (BiConnection.SelectedBrowser == Browser.Headless)
			{
				result = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(objBIMOdel, SeleniumCommandsSchemaStructure, UniqueKey, null);
			}
			else
			{
				result = dataService.ExecuteSeleniumSteps(objBIMOdel, seleniumBrowserProperties, SeleniumCommandsSchemaStructure );
			}

			Dictionary<String, Object> resultD = result as Dictionary<String, Object>;
			// Any Error or VerifyError key means failure; only VerifyError is logged.
			if (resultD.ContainsKey("Error") || resultD.ContainsKey("VerifyError"))
			{
				accessGranted = false;
				if (resultD.ContainsKey("VerifyError"))
				{
					Logger4Net.Write(LogLevel.Warn, resultD["VerifyError"].ToString());
				}
				return accessGranted;
			}


			Object isLoaded = string.Empty;
			// A missing key leaves the out value null, which counts as not loaded. Values are
			// compared as lowercase text, so a boolean true ("True") and the string "true" both
			// pass.
			resultD.TryGetValue("IsLoaded", out isLoaded);
			if (isLoaded != null && isLoaded.ToString().ToLower() == "true")
			{
				Object IsInteractive = string.Empty;
				resultD.TryGetValue("IsInteractive", out IsInteractive);
				if (IsInteractive != null && IsInteractive.ToString().ToLower() == "true")
				{
					accessGranted = true;
				}
				else
				{
					Logger4Net.Write(LogLevel.Info, "Vizualisation Load failed");
				}
			}
			return accessGranted;
		}

		public bool Launch_Embed_Browser(string UniqueKey, BIModel BiConnection, IBIObject biObject, int visualizationWidth, int visualizationHeight, AutomationManager manager, string sheetParameters = "", List<DataRow> Filters_Steps = null)
		{
			bool accessGranted = false;

			TableauDataService dataService = new TableauDataService();
			TableauJSApiManager TableauJSApiManager = new TableauJSApiManager();

			BIModel objBIMOdel = BiConnection.Clone() as BIModel;

			objBIMOdel.tableau_content_url = biObject.Path;
			TableauObject tableauObj = biObject as TableauObject;
			if (tableauObj.Type == BIModelType.TableauWorkbook)
			{
				objBIMOdel.tableau_content_url = biObject.Tag;
			}
			var viewid = string.Format(":size={0},{1}&{2}", visualizationHeight, visualizationWidth, sheetParameters);

			ApiParameters apiParameters = dataService.GenerateApiParams(objBIMOdel, viewid.TrimEnd('&'));

			List<DataRow> Launch_Steps = null;
			if (Filters_Steps != null)
			{
				Launch_Steps = Filters_Steps;
			}

			if (Launch_Steps == null || Launch_Steps.Count == 0)
			{
				Launch_Steps = TableauTemplateService.GetLaunch_StepsTemplate();
			}

			DataTable SeleniumCommandsSchemaStructure = dataService.SeleniumCommandsSchemaStructure;
			TableauJSApiManager.AddApiParameters(apiParameters, Launch_Steps.ToArray(), true);

			foreach (DataRow row in TableauJSApiManager.dataTable.Select())
			{
				SeleniumCommandsSchemaStructure.Rows.Add(row.ItemArray);
			}

			// The rows were already copied as value arrays, so disposing the API manager here does
			// not affect the command table.
			TableauJSApiManager.Dispose();

			
			// These script rows run after the launch steps; their last values name the keys
			// IsLoaded and IsInteractive that the checks below read, plus CurrentView.
			SeleniumCommandsSchemaStructure.Rows.Add("runScript", "return window.vizLoadComplete;", "IsLoaded");
			SeleniumCommandsSchemaStructure.Rows.Add("runScript", "return window.isVizInteractive;", "IsInteractive");
			SeleniumCommandsSchemaStructure.Rows.Add("runScript", "return window.activeSheet.getName();", "CurrentView");

			int seleniumBrowserTimeOut = 0;
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out seleniumBrowserTimeOut);
			string currBrowser = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
			Browser seleniumBrowser = (Browser)Enum.Parse(typeof(Browser), currBrowser);
			BrowserProperties seleniumBrowserProperties = new BrowserProperties(UniqueKey, seleniumBrowser, seleniumBrowserTimeOut, BiConnection.Mapping)
			{
				Width = visualizationWidth,
				Height = visualizationHeight,
			};
			dynamic result = null;

			if (!GlobalSharedData.Instance.IsServer && BiConnection.SelectedBrowser == Browser.CefSharp)
			{
				result = dataService.ExecuteUsing_Cefsharp_WPFBrowser(objBIMOdel, seleniumBrowserProperties, SeleniumCommandsSchemaStructure);
			}
			else if (BiConnection.SelectedBrowser == Browser.Headless)
			{
				result = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(objBIMOdel, SeleniumCommandsSchemaStructure, UniqueKey, null);
			}
			else
			{
				// Only this Selenium path receives the caller's manager; the two CefSharp paths
				// ignore it.
				result = dataService.ExecuteSeleniumSteps(objBIMOdel, seleniumBrowserProperties, manager, SeleniumCommandsSchemaStructure );
			}

			Dictionary<String, Object> resultD = result as Dictionary<String, Object>;
			if (resultD.ContainsKey("Error") || resultD.ContainsKey("VerifyError"))
			{
				accessGranted = false;
				if (resultD.ContainsKey("VerifyError"))
				{
					Logger4Net.Write(LogLevel.Warn, resultD["VerifyError"].ToString());
				}
				return accessGranted;
			}

			Object isLoaded = string.Empty;
			resultD.TryGetValue("IsLoaded", out isLoaded);
			if (isLoaded != null && isLoaded.ToString().ToLower() == "true")
			{
				Object IsInteractive = string.Empty;
				resultD.TryGetValue("IsInteractive", out IsInteractive);
				if (IsInteractive != null && IsInteractive.ToString().ToLower() == "true")
				{
					accessGranted = true;
				}
				else
				{
					Logger4Net.Write(LogLevel.Info, "Vizualisation Load failed");
				}
			}
			return accessGranted;
		}

		/// <summary>
		/// Judges only the first cookie named workgroup_session_id. It is valid unless its trimmed
		/// value is "null", is two double quotes, or is empty once the quotes are stripped; for
		/// example "\"abc\"" passes and " null " fails.
		/// </summary>
		private bool HasValidLoginHeaders(List<Cookie> cookies)
		{
			bool accessGranted = false;
			Cookie wgsCookie = (Cookie)cookies.Where(x => x.Name == "workgroup_session_id").FirstOrDefault();
			if (wgsCookie != null)
			{
				if (!wgsCookie.Value.Trim().Equals("null") && !wgsCookie.Value.Trim().Equals("\"\""))
				{
					if (!string.IsNullOrEmpty(wgsCookie.Value.Trim('"')))
					{
						accessGranted = true;
					}
				}
			}

			// Tests the same rejecting cases again, including a missing cookie, and forces false
			// for each, so the result matches the checks above.
			if (wgsCookie == null || (wgsCookie != null && wgsCookie.Value.Trim().Equals("null") || (wgsCookie != null && wgsCookie.Value.Trim().Equals("\"\"") || (wgsCookie != null && string.IsNullOrEmpty(wgsCookie.Value.Trim('"'))))))
			{
				accessGranted = false;
			}

			return accessGranted;
		}


	}
}
