/*
 * Drives a browser automation session that logs in to a BI server and reads one dashboard's
 * parameters. Each public method first builds an XML login script, either the model's stored
 * script or a generated one that opens the server URL with query-string credentials, and fills its
 * placeholders. It then opens an AutomationManager, visits the sign-in page, checks for a login
 * text, runs the login script only if that check fails, and finally runs a generated dashboard
 * script whose ResponseData it returns. Every script is a DataSet of Command/Target/Value rows
 * serialized with WriteXml. Each script run blocks in WaitOne on the one AutoResetEvent handed to
 * the manager's constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Common;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
namespace Selvivik.Data
{
	public class OBIEEDataService
	{
		/// <summary>
		/// Returns whatever the manager's ResponseData holds after the session, or null when
		/// anything throws first. Errors are logged and never rethrown. If the login check still
		/// fails after the login script, the dashboard script is skipped, but ResponseData is still
		/// read from the manager.
		/// </summary>
		public object DownloadDashboardParameters(BIModel obieeDashboard)
		{
			object result = null;
			Logger4Net.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
			string text = string.Empty;
			try
			{
				if (string.IsNullOrEmpty(text))
				{
					// The session key joins the dashboard Id and the actual user name. For
					// example, Id 42 and user "ann" give "42_ann". It becomes the first
					// constructor argument of the manager.
					text = string.Format("{0}_{1}", obieeDashboard.Id, obieeDashboard.ActualUserName);
				}
				AutomationManager automationManager = null;
				AutoResetEvent waitHandle = new AutoResetEvent(initialState: false);
				// If the setting is not an integer, TryParse leaves result2 at 0, and that 0 is
				// passed on as the browser timeout.
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out var result2);
				string text2 = string.Empty;
				// The stored script is used only for a Selenium-style connection. Otherwise a
				// one-row script that opens the login URL is generated.
				if (obieeDashboard.IsSeleniumConnection)
				{
					text2 = obieeDashboard.Selenium_Scripts_XML;
				}
				else
				{
					text2 = AutoGenerateOBIEELoginSeleniumScripts(obieeDashboard);
				}
				// Every branch fills the three LOGIN placeholders from the signed-in user's
				// credentials. Only Custom takes USERNAME and PASSWORD from the SSO fields; the
				// others use the model's own UserName and Password. Placeholders absent from the
				// chosen script are simply left as they are.
				if (obieeDashboard.SSO_credential_type == BICustomSSOCredentials.BICustomCredential)
				{
					text2 = text2.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text2 = text2.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text2 = text2.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text2 = text2.Replace("{USERNAME}", obieeDashboard.UserName);
					text2 = text2.Replace("{PASSWORD}", obieeDashboard.Password);
				}
				else if (obieeDashboard.SSO_credential_type == BICustomSSOCredentials.Custom)
				{
					text2 = text2.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text2 = text2.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text2 = text2.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text2 = text2.Replace("{USERNAME}", obieeDashboard.SSO_UserName);
					text2 = text2.Replace("{PASSWORD}", obieeDashboard.SSO_Password);
				}
				else if (obieeDashboard.SSO_credential_type == BICustomSSOCredentials.CustomSSOandBICredential)
				{
					text2 = text2.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text2 = text2.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text2 = text2.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text2 = text2.Replace("{USERNAME}", obieeDashboard.UserName);
					text2 = text2.Replace("{PASSWORD}", obieeDashboard.Password);
				}
				else
				{
					text2 = text2.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text2 = text2.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text2 = text2.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text2 = text2.Replace("{USERNAME}", obieeDashboard.UserName);
					text2 = text2.Replace("{PASSWORD}", obieeDashboard.Password);
				}
				bool flag;
				// This becomes true only when a caught exception's whole message is exactly "Pool
				// exhausted", compared case-sensitively.
				bool poolExhausted = false;
				do
				{
					try
					{
						// The loop repeats only while automationManager is still null, which
						// happens only when the AutomationManager constructor throws, and goes on
						// only while the driver pool is exhausted. Once it is assigned, any later
						// exception is logged and ends the loop, so the login is never retried.
						using (AutomationManager automationManager2 = (automationManager = new AutomationManager(text, obieeDashboard.SelectedBrowser, result2, debug: true, waitHandle, obieeDashboard.Mapping, isOBIPSelenium: true)))
						{
							// The sign-in page is opened before the check, so a true result from
							// IsLoggedIn skips the login script entirely.
							BrowseSigninUrl(obieeDashboard, automationManager, waitHandle);
							flag = IsLoggedIn(obieeDashboard, automationManager, waitHandle);
							if (!flag)
							{
								// Reset clears any leftover signal, so WaitOne waits for this
								// script instead of returning at once.
								waitHandle.Reset();
								automationManager.Execute_Script(text2);
								waitHandle.WaitOne();
								// This is the second and last check. A false here ends the session
								// without opening the dashboard.
								flag = IsLoggedIn(obieeDashboard, automationManager, waitHandle);
							}
							if (flag)
							{
								// The dashboard script is built only after a successful check,
								// because it opens the dashboard page and calls GetPURL on it.
								string sCRIPT_DOCUMENT_STRING = GenerateOBIEEDashboardSeleniumScript(obieeDashboard);
								waitHandle.Reset();
								automationManager.Execute_Script(sCRIPT_DOCUMENT_STRING);
								waitHandle.WaitOne();
							}
						}
						// This is read after the using block has already disposed the manager.
						result = automationManager.ResponseData;
					}
					catch (Exception ex2)
					{
						Logger4Net.WriteException(ex2);
						poolExhausted = ex2.Message == "Pool exhausted";
						// Half-second pause before the loop condition decides whether to construct
						// a new manager.
						Thread.Sleep(500);
					}
				}
				while (automationManager == null && poolExhausted);
			}
			catch (Exception ex3)
			{
				// Catches failures before the loop, such as a null stored script making Replace
				// throw, and the method then returns null.
				Logger4Net.WriteException(ex3);
			}
			Logger4Net.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
			return result;
		}

		/// <summary>
		/// Same flow as DownloadDashboardParameters, except that the given url is opened and loaded
		/// before the sign-in page, and the session key is formatted inline.
		/// </summary>
		public object DownloadDashboardParametersTemp(BIModel obieeDashboard, string url)
		{
			object result = null;
			Logger4Net.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
			try
			{
				AutomationManager automationManager = null;
				AutoResetEvent waitHandle = new AutoResetEvent(initialState: false);
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out var result2);
				string text = string.Empty;
				if (obieeDashboard.IsSeleniumConnection)
				{
					text = obieeDashboard.Selenium_Scripts_XML;
				}
				else
				{
					text = AutoGenerateOBIEELoginSeleniumScripts(obieeDashboard);
				}
				if (obieeDashboard.SSO_credential_type == BICustomSSOCredentials.BICustomCredential)
				{
					text = text.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text = text.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text = text.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text = text.Replace("{USERNAME}", obieeDashboard.UserName);
					text = text.Replace("{PASSWORD}", obieeDashboard.Password);
				}
				else if (obieeDashboard.SSO_credential_type == BICustomSSOCredentials.Custom)
				{
					text = text.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text = text.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text = text.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text = text.Replace("{USERNAME}", obieeDashboard.SSO_UserName);
					text = text.Replace("{PASSWORD}", obieeDashboard.SSO_Password);
				}
				else if (obieeDashboard.SSO_credential_type == BICustomSSOCredentials.CustomSSOandBICredential)
				{
					text = text.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text = text.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text = text.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text = text.Replace("{USERNAME}", obieeDashboard.UserName);
					text = text.Replace("{PASSWORD}", obieeDashboard.Password);
				}
				else
				{
					text = text.Replace("{LOGINUSERNAME}", TreeModelData.Instance.LoginCredentials.LoginUserName);
					text = text.Replace("{LOGINPASSWORD}", TreeModelData.Instance.LoginCredentials.LoginPassword);
					text = text.Replace("{LOGINEMAIL}", TreeModelData.Instance.LoginCredentials.MailAddress);
					text = text.Replace("{USERNAME}", obieeDashboard.UserName);
					text = text.Replace("{PASSWORD}", obieeDashboard.Password);
				}
				bool flag;
				bool poolExhausted = false;
				do
				{
					try
					{
						using (AutomationManager automationManager2 = (automationManager = new AutomationManager(string.Format(CultureInfo.InvariantCulture, "{0}_{1}", obieeDashboard.Id, obieeDashboard.ActualUserName), obieeDashboard.SelectedBrowser, result2, debug: true, waitHandle, obieeDashboard.Mapping, isOBIPSelenium: true)))
						{
							// This runs first on the same manager, so the sign-in page and login
							// check happen after that page has loaded.
							BrowseMicrostrategyUrl(obieeDashboard, automationManager, waitHandle, url);
							BrowseSigninUrl(obieeDashboard, automationManager, waitHandle);
							flag = IsLoggedIn(obieeDashboard, automationManager, waitHandle);
							if (!flag)
							{
								waitHandle.Reset();
								automationManager.Execute_Script(text);
								waitHandle.WaitOne();
								flag = IsLoggedIn(obieeDashboard, automationManager, waitHandle);
							}
							if (flag)
							{
								string sCRIPT_DOCUMENT_STRING = GenerateOBIEEDashboardSeleniumScript(obieeDashboard);
								waitHandle.Reset();
								automationManager.Execute_Script(sCRIPT_DOCUMENT_STRING);
								waitHandle.WaitOne();
							}
						}
						result = automationManager.ResponseData;
					}
					catch (Exception ex2)
					{
						Logger4Net.WriteException(ex2);
						poolExhausted = ex2.Message == "Pool exhausted";
						Thread.Sleep(500);
					}
				}
				while (automationManager == null && poolExhausted);
			}
			catch (Exception ex3)
			{
				Logger4Net.WriteException(ex3);
			}
			Logger4Net.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
			return result;
		}

		/// <summary>
		/// Clones only the schema of the model's script table and adds one verifyTextPresent row
		/// whose result key is TextPresent. It runs that row and returns the boolean stored under
		/// TextPresent. A missing key, a null or non-dictionary response, or any other exception
		/// all yield false.
		/// </summary>
		private bool IsLoggedIn(BIModel obieeDashboard, AutomationManager manager, AutoResetEvent waitHandle)
		{
			bool result;
			try
			{
				DataTable dataTable = obieeDashboard.Selenium_Scripts.Clone();
				// The 10G text is lower-cased. For Old models the LoginText setting replaces it
				// and is used as stored.
				string value = ConfigSharedData.Instance.ConfigSettings["10GLoginText"].ToString().ToLower();
				if (obieeDashboard.ModelVersion == BIModelVersion.Old)
				{
					value = ConfigSharedData.Instance.ConfigSettings["LoginText"].ToString();
				}
				// Rows.Add with three values relies on the cloned schema taking Command, Target
				// and Value in that order, as the generated tables do.
				dataTable.Rows.Add("verifyTextPresent", value, "TextPresent");
				string sCRIPT_DOCUMENT_STRING = string.Empty;
				DataSet dataSet = new DataSet();
				dataSet.Tables.Add(dataTable);
				using (StringWriter stringWriter = new StringWriter())
				{
					dataSet.WriteXml(stringWriter);
					sCRIPT_DOCUMENT_STRING = stringWriter.ToString();
				}
				waitHandle.Reset();
				manager.Execute_Script(sCRIPT_DOCUMENT_STRING);
				waitHandle.WaitOne();
				// The cast throws if ResponseData is not a string-keyed dictionary, which ends in
				// the catch and returns false.
				Dictionary<string, object> responseData = (Dictionary<string, object>)manager.ResponseData;
				result = responseData.ContainsKey("TextPresent");
				if (result)
				{
					result = (bool)responseData["TextPresent"];
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Builds a one-row open script. The URL always gets PostRequest appended and, except for
		/// custom credentials on a Selenium connection, encoded NQUser and NQPassword values as
		/// well. For example, Url "U", user "a b" and password "p&amp;q" give
		/// "U&amp;PostRequest=PostRequest&amp;NQUser=a%20b&amp;NQPassword=p%26q".
		/// </summary>
		private string AutoGenerateOBIEELoginSeleniumScripts(BIModel obieeDashboard)
		{
			string result = string.Empty;
			DataTable dataTable = new DataTable("SeleniumScript");
			dataTable.Columns.Add("Command", typeof(string));
			dataTable.Columns.Add("Target", typeof(string));
			dataTable.Columns.Add("Value", typeof(string));
			string text = string.Empty;
			if (obieeDashboard.IsSeleniumConnection && obieeDashboard.UseCustomCredentials)
			{
				// The fragment always begins with "&" and is joined directly to the base URL as
				// given.
				text = string.Format(CultureInfo.InvariantCulture, "{0}&PostRequest=PostRequest", obieeDashboard.Additional_url);
			}
			else
			{
				text = string.Format(CultureInfo.InvariantCulture, "{0}&PostRequest=PostRequest", obieeDashboard.Url);
				text += string.Format(CultureInfo.InvariantCulture, "&NQUser={0}&NQPassword={1}", EncodeQueryValue(obieeDashboard.UserName), EncodeQueryValue(obieeDashboard.Password));
			}
			// Impersonate wins over act-as when both flags are set. The chosen name is trimmed
			// before encoding, so a null name throws here.
			if (obieeDashboard.IsImpersonate)
			{
				text = text + "&Impersonate=" + EncodeQueryValue(obieeDashboard.ImpersonateUserName.Trim());
			}
			else if (obieeDashboard.IsActAs)
			{
				text = text + "&RUNAS=" + EncodeQueryValue(obieeDashboard.ActAsUserName.Trim());
			}
			DataRow dataRow = dataTable.NewRow();
			dataRow["Command"] = "open";
			dataRow["Target"] = text;
			dataRow["Value"] = string.Empty;
			dataTable.Rows.Add(dataRow);
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(dataTable);
			using (StringWriter stringWriter = new StringWriter())
			{
				dataSet.WriteXml(stringWriter);
				result = stringWriter.ToString();
			}
			return result;
		}

		/// <summary>
		/// Builds the dashboard script in this order: open the page URL; for Old models, a
		/// runScript of SetHint and a page-load wait; then GetPURL under the key Parameters and a
		/// wait named waitParam.
		/// </summary>
		private string GenerateOBIEEDashboardSeleniumScript(BIModel obieeDashboard)
		{
			string result = string.Empty;
			DataTable dataTable = new DataTable("SeleniumScript");
			dataTable.Columns.Add("Command", typeof(string));
			dataTable.Columns.Add("Target", typeof(string));
			dataTable.Columns.Add("Value", typeof(string));
			string text = string.Empty;
			if (obieeDashboard.IsSeleniumConnection && obieeDashboard.UseCustomCredentials)
			{
				// PortalPath is Paths up to, but not including, its last slash; for example,
				// "/shared/Sales/Dash" gives "/shared/Sales". If Paths has no slash, LastIndexOf
				// returns -1 and Substring throws.
				text = string.Format(CultureInfo.InvariantCulture, "{0}&PortalPath={1}&Page={2}", obieeDashboard.Additional_url, obieeDashboard.Paths.Substring(0, obieeDashboard.Paths.LastIndexOf('/')), obieeDashboard.Name);
			}
			else
			{
				text = string.Format(CultureInfo.InvariantCulture, "{0}&PortalPath={1}&Page={2}", obieeDashboard.Url, obieeDashboard.Paths.Substring(0, obieeDashboard.Paths.LastIndexOf('/')), obieeDashboard.Name);
			}
			DataRow dataRow = dataTable.NewRow();
			dataRow["Command"] = "open";
			dataRow["Target"] = text;
			dataRow["Value"] = string.Empty;
			dataTable.Rows.Add(dataRow);
			if (obieeDashboard.ModelVersion == BIModelVersion.Old)
			{
				DataRow dataRow2 = dataTable.NewRow();
				dataRow2["Command"] = "runScript";
				dataRow2["Target"] = "return window.SetHint();";
				// For these two rows, Value is Crypt applied to a fixed word with the configured
				// SecurityKey, not a plain key like the later rows.
				dataRow2["Value"] = SecurityCryptography.Crypt("SetHint", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
				dataTable.Rows.Add(dataRow2);
				DataRow dataRow3 = dataTable.NewRow();
				dataRow3["Command"] = "WAITFORPAGETOLOAD";
				dataRow3["Target"] = "WAITFORPAGETOLOAD";
				dataRow3["Value"] = SecurityCryptography.Crypt("waitHint", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
				dataTable.Rows.Add(dataRow3);
			}
			DataRow dataRow4 = dataTable.NewRow();
			dataRow4["Command"] = "runScript";
			dataRow4["Target"] = "return window.GetPURL();";
			// Value names the ResponseData key for this result, just as TextPresent does in
			// IsLoggedIn.
			dataRow4["Value"] = "Parameters";
			dataTable.Rows.Add(dataRow4);
			DataRow dataRow5 = dataTable.NewRow();
			dataRow5["Command"] = "WAITFORPAGETOLOAD";
			dataRow5["Target"] = "WAITFORPAGETOLOAD";
			dataRow5["Value"] = "waitParam";
			dataTable.Rows.Add(dataRow5);
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(dataTable);
			using (StringWriter stringWriter = new StringWriter())
			{
				dataSet.WriteXml(stringWriter);
				result = stringWriter.ToString();
			}
			return result;
		}

		/// <summary>
		/// Opens a fixed first page and then the server URL in one script, then blocks until the
		/// event is set. The URL choice matches the generated scripts: Additional_url for custom
		/// credentials on a Selenium connection, otherwise Url.
		/// </summary>
		private void BrowseSigninUrl(BIModel biModel, AutomationManager manager, AutoResetEvent waitHandle)
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = biModel.Selenium_Scripts.Clone();
			dataTable.Rows.Add("open", "www.google.com", string.Empty);
			if (biModel.IsSeleniumConnection && biModel.UseCustomCredentials)
			{
				dataTable.Rows.Add("open", biModel.Additional_url, string.Empty);
			}
			else
			{
				dataTable.Rows.Add("open", biModel.Url, string.Empty);
			}
			dataSet.Tables.Add(dataTable);
			using (StringWriter stringWriter = new StringWriter())
			{
				dataSet.WriteXml(stringWriter);
				manager.Execute_Script(stringWriter.ToString());
			}
			waitHandle.WaitOne();
		}

		/// <summary>
		/// Opens the caller's url, then waits for page load using the same encrypted waitHint value
		/// as the Old-model dashboard rows.
		/// </summary>
		private void BrowseMicrostrategyUrl(BIModel biModel, AutomationManager manager, AutoResetEvent waitHandle, string url)
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = biModel.Selenium_Scripts.Clone();
			dataTable.Rows.Add("open", url, string.Empty);
			dataTable.Rows.Add("WAITFORPAGETOLOAD", "WAITFORPAGETOLOAD", SecurityCryptography.Crypt("waitHint", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true));
			dataSet.Tables.Add(dataTable);
			using (StringWriter stringWriter = new StringWriter())
			{
				dataSet.WriteXml(stringWriter);
				manager.Execute_Script(stringWriter.ToString());
			}
			waitHandle.WaitOne();
		}

		/// <summary>
		/// Null and empty values become an empty string, so the query fragment keeps its shape.
		/// Other values are percent-encoded; for example, "a&amp;b" becomes "a%26b".
		/// </summary>
		private static string EncodeQueryValue(string value)
		{
			return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
		}

		private static bool IsLoggedIn(AutomationManager manager)
		{
			bool result = true;
			return result;
		}
	}
}
