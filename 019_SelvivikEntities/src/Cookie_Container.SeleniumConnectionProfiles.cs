/*
 * Obtains browser-session cookies for a BI connection through Selenium and maintains per-site
 * Chrome profile folders. CheckSeleniumConnection fills bIModel.Additional_cookie through
 * GetSeleniumCookie when the container is empty, or when it is older than the configured refresh
 * interval under each overload's conditions, then stamps CookieSession_CreatedTime. GetHeaders can
 * optionally replay the URL with those cookies just to log the response headers. ConfigureProfile
 * sets the static path fields default_profile_dir, default_path, site_profile_path_s and
 * site_profile_path, and the profile copy and cleanup methods read them, so it must run before
 * those methods. Name filtering for profile files and folders uses substring matches through
 * PassFileOrFolder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Threading;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using WebDriverBy = OpenQA.Selenium.By;
using LogLevel = Selvivik.Common.Logging.LogLevel;
namespace Selvivik.Entities
{
	public partial class Cookie_Container
	{
		/// <summary>
		/// Does nothing unless Selenium scripts are present. An empty or null container triggers a
		/// first login, and a non-empty one is rebuilt once CookieSession_CreatedTime plus
		/// CookieSessionRefreshInterval seconds has passed. For example, a cookie created at
		/// 10:00:00 with an interval of 1800 is regenerated on any call at or after 10:30:00.
		/// selenium_Btime is reset to zero first and is set again only on the paths that call
		/// GetSeleniumCookie. Any exception is logged and swallowed, so the previous cookies stay
		/// in place.
		/// </summary>
		public static void CheckSeleniumConnection(BIModel bIModel, bool is_NotOBIEE, ref double selenium_Btime, bool canlogin = true, bool is_connection_check = false, bool isstressrun = false)
		{
			selenium_Btime = 0.0;
			try
			{
				if (bIModel.Selenium_Scripts != null && bIModel.Selenium_Scripts.Rows.Count > 0)
				{
					int num = 0;
					int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out num);
					Stopwatch stopwatch = new Stopwatch();
					if (bIModel.Additional_cookie == null || bIModel.Additional_cookie.Count == 0)
					{
						Logger4Net.Write(LogLevel.Info, $"Generating selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
						stopwatch.Start();
						bIModel.Additional_cookie = GetSeleniumCookie(bIModel, ref selenium_Btime, is_connection_check, isstressrun);
						GetHeaders(bIModel);
						stopwatch.Stop();
						Logger4Net.Write(LogLevel.Info, $"Time Taken to create browser cookies for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName} is {stopwatch.Elapsed.TotalSeconds} (in second's)");
						// The timestamp is taken after GetHeaders returns, so the refresh window
						// starts after header logging rather than when the cookies were obtained.
						bIModel.CookieSession_CreatedTime = DateTime.Now;
						stopwatch.Reset();
						Logger4Net.Write(LogLevel.Info, $"Generated selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
					}
					else
					{
						int num2 = 0;
						// A missing or non-numeric interval parses to 0, so any existing cookie
						// counts as expired on every call.
						int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out num2);
						if (bIModel.CookieSession_CreatedTime.AddSeconds(num2) <= DateTime.Now)
						{
							Logger4Net.Write(LogLevel.Info, $"selenium cookie exists but expired.Generating selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
							stopwatch.Start();
							// The expiry path passes false for the stress flag, while the
							// first-login path forwards isstressrun.
							bIModel.Additional_cookie = GetSeleniumCookie(bIModel, ref selenium_Btime, is_connection_check, false);
							GetHeaders(bIModel);
							stopwatch.Stop();
							Logger4Net.Write(LogLevel.Info, $"Time Taken to create browser cookies for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName} is {stopwatch.Elapsed.TotalSeconds} (in second's)");
							bIModel.CookieSession_CreatedTime = DateTime.Now;
							stopwatch.Reset();
							Logger4Net.Write(LogLevel.Info, $"Generated selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
						}
					}
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}

		/// <summary>
		/// Closes the driver's current window and waits SeleniumsleepTime milliseconds (0 if
		/// unparseable). It then kills every process on the machine named iexplore, IEDriverServer
		/// or WerFault, not only those started by this driver. Each step has its own empty catch,
		/// so one failure does not stop the next. A null driver returns immediately.
		/// </summary>
		private static void DisposeDriver(IWebDriver driver)
		{
			if (driver == null)
			{
				return;
			}
			try
			{
				try
				{
					if (!string.IsNullOrEmpty(driver.CurrentWindowHandle))
					{
						driver.SwitchTo().Window(driver.CurrentWindowHandle);
						driver.Close();
					}
				}
				catch
				{
				}
				int num = 0;
				int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumsleepTime"].ToString(), out num);
				Thread.Sleep(num);
				try
				{
					Process[] processesByName = Process.GetProcessesByName("iexplore");
					foreach (Process process in processesByName)
					{
						process.Kill();
					}
				}
				catch
				{
				}
				try
				{
					Process[] processesByName2 = Process.GetProcessesByName("IEDriverServer");
					foreach (Process process2 in processesByName2)
					{
						process2.Kill();
					}
				}
				catch
				{
				}
				try
				{
					Process[] processesByName3 = Process.GetProcessesByName("WerFault");
					foreach (Process process3 in processesByName3)
					{
						process3.Kill();
					}
				}
				catch
				{
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Behaves like the overload above, except for expired cookies. A non-empty container that
		/// has expired is rebuilt only when canlogin is false, so with the default canlogin of true
		/// an existing container is kept regardless of age. The expiry path here forwards
		/// isstressrun.
		/// </summary>
		public static void CheckSeleniumConnection(BIModel bIModel, ref double selenium_Btime, bool canlogin = true, bool is_connection_check = false, bool isstressrun = false)
		{
			selenium_Btime = 0.0;
			try
			{
				if (bIModel.Selenium_Scripts == null || bIModel.Selenium_Scripts.Rows.Count <= 0)
				{
					return;
				}
				int num = 0;
				int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out num);
				Stopwatch stopwatch = new Stopwatch();
				if (bIModel.Additional_cookie == null || bIModel.Additional_cookie.Count == 0)
				{
					Logger4Net.Write(LogLevel.Info, $"Generating selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
					stopwatch.Start();
					bIModel.Additional_cookie = GetSeleniumCookie(bIModel, ref selenium_Btime, is_connection_check, isstressrun);
					GetHeaders(bIModel);
					stopwatch.Stop();
					Logger4Net.Write(LogLevel.Info, $"Time Taken to create browser cookies for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName} is {stopwatch.Elapsed.TotalSeconds} (in second's)");
					bIModel.CookieSession_CreatedTime = DateTime.Now;
					stopwatch.Reset();
					Logger4Net.Write(LogLevel.Info, $"Generated selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
				}
				else
				{
					int num2 = 0;
					// As above, an unparseable interval yields 0 seconds, which makes any existing
					// cookie expired; the canlogin check still applies.
					int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out num2);
					if (bIModel.CookieSession_CreatedTime.AddSeconds(num2) <= DateTime.Now && !canlogin)
					{
						Logger4Net.Write(LogLevel.Info, $"selenium cookie exists but expired.Generating selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
						stopwatch.Start();
						bIModel.Additional_cookie = GetSeleniumCookie(bIModel, ref selenium_Btime, is_connection_check, isstressrun);
						GetHeaders(bIModel);
						stopwatch.Stop();
						Logger4Net.Write(LogLevel.Info, $"Time Taken to create browser cookies for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName} is {stopwatch.Elapsed.TotalSeconds} (in second's)");
						bIModel.CookieSession_CreatedTime = DateTime.Now;
						stopwatch.Reset();
						Logger4Net.Write(LogLevel.Info, $"Generated selenium cookie for - Connection: {bIModel.Name} - User: {bIModel.ActualUserName}");
					}
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}

		/// <summary>
		/// Runs only when LogHeadersForSelenium parses to true; otherwise it returns an empty
		/// string without sending any request. It sends one request carrying the stored cookie
		/// container and returns the response headers prefixed with "Headers :-". On any failure it
		/// logs the error and returns the empty string. Callers in this file ignore the return
		/// value.
		/// </summary>
		private static string GetHeaders(BIModel bIModel)
		{
			string result = string.Empty;
			bool result2 = false;
			bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["LogHeadersForSelenium"].ToString(), out result2);
			if (!result2)
			{
				return result;
			}
			try
			{
				// These ServicePointManager settings are process-wide, so they affect every later
				// HttpWebRequest in the application, not just this one.
				ServicePointManager.Expect100Continue = false;
				ServicePointManager.DefaultConnectionLimit = 48;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
				int result3 = 100;
				int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out result3);
				// The config value is in seconds and is converted to milliseconds. TryParse writes
				// 0 on failure, replacing the initial 100, so an unparseable value gives an idle
				// time of 0.
				ServicePointManager.MaxServicePointIdleTime = result3 * 1000;
				int result4 = 0;
				int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out result4);
				string text = bIModel.Url;
				// Selenium connections with custom credentials request Additional_url; every other
				// case requests Url.
				text = (bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials) ? bIModel.Additional_url : bIModel.Url;
				Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + text);
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(text);
				try
				{
					string text2 = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
					// Enum.Parse throws on an unknown name. That exception is caught below, so the
					// request then goes out with no explicit credentials.
					NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), text2);
					if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
					{
						httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
					}
					if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
					{
						httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
					}
					if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
					{
						string userName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
						string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
						string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
						httpWebRequest.Credentials = new NetworkCredential(userName, password, domain);
					}
				}
				catch (Exception exception)
				{
					Logger4Net.WriteException(exception);
				}
				httpWebRequest.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.CookieContainer = bIModel.Additional_cookie;
				// CommonTimeOut is in seconds; an unparseable value gives a timeout of 0 ms.
				httpWebRequest.Timeout = result4 * 1000;
				bool result5 = false;
				bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out result5);
				httpWebRequest.AllowAutoRedirect = result5;
				// The redirect limit is set only when enabled; otherwise redirects are not followed.
				if (result5)
				{
					httpWebRequest.AllowAutoRedirect = result5;
					int result6 = 0;
					int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out result6);
					httpWebRequest.MaximumAutomaticRedirections = result6;
				}
				bool result7 = false;
				bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out result7);
				httpWebRequest.KeepAlive = result7;
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				// WebHeaderCollection.ToString renders one "name: value" pair per line.
				result = "Headers :-" + Environment.NewLine + httpWebResponse.Headers.ToString();
				Logger4Net.Write(LogLevel.Trace, result);
			}
			catch (Exception exception2)
			{
				Logger4Net.Write(LogLevel.Trace, "Error while loading headers for connection");
				Logger4Net.WriteException(exception2);
			}
			// Logs result again, so a successful call writes the headers twice at Trace level and
			// a failed one writes an empty string.
			Logger4Net.Write(LogLevel.Trace, result);
			return result;
		}

		/// <summary>
		/// Maps a case-insensitive locator name from a script row to the matching By factory.
		/// Aliases share an entry (CLASS/CLASSNAME, CSS/CSSSELECTOR, TAG/TAGNAME), LINK means exact
		/// link text, and any unrecognised name falls back to By.Id. For example,
		/// GetLocator("css")("#login") yields By.CssSelector("#login"). A null type throws from
		/// ToUpper.
		/// </summary>
		protected static Func<string, WebDriverBy> GetLocator(string type)
		{
			switch (type.ToUpper())
			{
			case "CLASSNAME":
			case "CLASS":
				return WebDriverBy.ClassName;
			case "CSS":
			case "CSSSELECTOR":
				return WebDriverBy.CssSelector;
			case "LINK":
				return WebDriverBy.LinkText;
			case "ID":
				return WebDriverBy.Id;
			case "NAME":
				return WebDriverBy.Name;
			case "TAGNAME":
			case "TAG":
				return WebDriverBy.TagName;
			case "XPATH":
				return WebDriverBy.XPath;
			default:
				return WebDriverBy.Id;
			}
		}

		/// <summary>
		/// Resolves the template profile directory from SeleniumChromeProfileDirectory under the
		/// executing directory and derives a sibling folder named "profile " plus my_name, with a
		/// Default subfolder. For example, with template ...\Chrome\Base and my_name "3",
		/// site_profile_path becomes ...\Chrome\profile 3\Default. A new site gets a blank profile
		/// seeded from the template. An existing one has its selected files refreshed and its
		/// session files removed. Any failure falls back to using the template's own Default
		/// folder.
		/// </summary>
		public static void ConfigureProfile(string my_name)
		{
			try
			{
				string relative = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
				// Both separator kinds are trimmed so that GetParent returns the folder containing
				// the template rather than the template itself.
				string relativePath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, relative).TrimEnd('/');
				default_profile_dir = relativePath.TrimEnd('\\');
				string text = System.IO.Directory.GetParent(default_profile_dir).ToString();
				site_profile_path_s = System.IO.Path.Combine(text, "profile " + my_name);
				site_profile_path = site_profile_path_s + "\\Default";
				default_path = default_profile_dir + "\\Default";
				if (!System.IO.Directory.Exists(site_profile_path))
				{
					CreateBlankProfile();
				}
				else
				{
					CopyProfileFiles();
					RemoveOpenedTabsFiles();
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
				site_profile_path = default_path;
			}
		}

		/// <summary>
		/// Recursively deletes every top-level directory beside the template whose name starts with
		/// "profile", ignoring failures per directory. It recomputes default_profile_dir itself, so
		/// it can run before ConfigureProfile. A template folder whose own name starts with
		/// "profile" would match the pattern too.
		/// </summary>
		public static void CleanUpOldProfiles()
		{
			string relative = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
			string relativePath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, relative).TrimEnd('/');
			default_profile_dir = relativePath.TrimEnd('\\');
			string fullName = System.IO.Directory.GetParent(default_profile_dir).ToString();
			DirectoryInfo directoryInfo = new DirectoryInfo(fullName);
			DirectoryInfo[] directories = directoryInfo.GetDirectories("profile*", SearchOption.TopDirectoryOnly);
			if (directories.Count() <= 0)
			{
				return;
			}
			DirectoryInfo[] array = directories;
			foreach (DirectoryInfo directoryInfo2 in array)
			{
				try
				{
					System.IO.Directory.Delete(directoryInfo2.FullName, recursive: true);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Order matters here: the target Default folder must exist before files are copied into
		/// it, or FileInfo.CopyTo throws DirectoryNotFoundException.
		/// </summary>
		public static void CreateBlankProfile()
		{
			CreateIfMissing();
			CopyProfileFiles();
			CopyProfileFolders();
		}

		/// <summary>
		/// Copies top-level files from the template's Default folder whose names contain any listed
		/// fragment, overwriting existing copies. Matching is substring-based and case-sensitive,
		/// so "Login" also matches a name such as "Login Data", and "Secur" matches any name
		/// containing it.
		/// </summary>
		public static void CopyProfileFiles()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(default_path);
			List<string> library = new List<string>
			{
				"Cookies",
				"Login",
				"Preferences",
				"Secur"
			};
			FileInfo[] files = directoryInfo.GetFiles("*", SearchOption.TopDirectoryOnly);
			// An empty template folder means nothing is copied.
			if (files.Count() <= 0)
			{
				return;
			}
			FileInfo[] array = files;
			foreach (FileInfo fileInfo in array)
			{
				if (PassFileOrFolder(fileInfo.Name, library))
				{
					fileInfo.CopyTo(site_profile_path + "\\" + fileInfo.Name, overwrite: true);
				}
			}
		}

		/// <summary>
		/// Deletes top-level files in the site profile whose names contain "Current" or "Last",
		/// such as "Current Session" or "Last Tabs", before the profile is reused. It reads
		/// site_profile_path, so ConfigureProfile must have set it.
		/// </summary>
		public static void RemoveOpenedTabsFiles()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(site_profile_path);
			List<string> library = new List<string>
			{
				"Current",
				"Last"
			};
			FileInfo[] files = directoryInfo.GetFiles("*", SearchOption.TopDirectoryOnly);
			if (files.Count() <= 0)
			{
				return;
			}
			FileInfo[] array = files;
			foreach (FileInfo fileInfo in array)
			{
				if (PassFileOrFolder(fileInfo.Name, library))
				{
					System.IO.File.Delete(fileInfo.FullName);
				}
			}
		}

		/// <summary>
		/// Copies entire subtrees of matching folders from the template. " Storage", with its
		/// leading space, matches names like "Local Storage" but not a folder named just "Storage".
		/// It is called only while building a new profile.
		/// </summary>
		public static void CopyProfileFolders()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(default_path);
			List<string> library = new List<string>
			{
				"databases",
				"Extension",
				" Storage",
				"Web Applications",
				"File System",
				"IndexedDB"
			};
			DirectoryInfo[] directories = directoryInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
			if (directories.Count() <= 0)
			{
				return;
			}
			DirectoryInfo[] array = directories;
			foreach (DirectoryInfo directoryInfo2 in array)
			{
				if (PassFileOrFolder(directoryInfo2.Name, library))
				{
					DirectoryCopy(directoryInfo2.FullName, site_profile_path + "\\" + directoryInfo2.Name, copySubDirs: true);
				}
			}
		}

		private static void CreateIfMissing()
		{
			System.IO.Directory.CreateDirectory(site_profile_path);
		}

		/// <summary>
		/// Recursively copies a folder, creating each missing destination level. Files are copied
		/// with overwrite set to false, so an existing file of the same name at the destination
		/// throws IOException and stops the rest of the copy.
		/// </summary>
		private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(sourceDirName);
			DirectoryInfo[] directories = directoryInfo.GetDirectories();
			if (!directoryInfo.Exists)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			}
			if (!System.IO.Directory.Exists(destDirName))
			{
				System.IO.Directory.CreateDirectory(destDirName);
			}
			FileInfo[] files = directoryInfo.GetFiles();
			FileInfo[] array = files;
			foreach (FileInfo fileInfo in array)
			{
				string destFileName = System.IO.Path.Combine(destDirName, fileInfo.Name);
				fileInfo.CopyTo(destFileName, overwrite: false);
			}
			if (!copySubDirs)
			{
				return;
			}
			DirectoryInfo[] array2 = directories;
			foreach (DirectoryInfo directoryInfo2 in array2)
			{
				string destDirName2 = System.IO.Path.Combine(destDirName, directoryInfo2.Name);
				// Recursion passes copySubDirs down unchanged, so a true value copies the whole
				// tree.
				DirectoryCopy(directoryInfo2.FullName, destDirName2, copySubDirs);
			}
		}

		/// <summary>
		/// Returns true on the first library entry that appears anywhere in input, using the
		/// ordinal, case-sensitive string.Contains. An empty library returns false, and a null
		/// input throws as soon as the library has an entry.
		/// </summary>
		public static bool PassFileOrFolder(string input, List<string> library)
		{
			foreach (string item in library)
			{
				if (input.Contains(item))
				{
					return true;
				}
			}
			return false;
		}
	}
}
