/*
 * Purges a BI server's query cache for one or many users by posting a form whose SQL calls
 * SAPurgeAllCache. CreateAllUsersCookie starts PurgeAllCache for every user at once and waits for
 * all of them. For OBIEE users, PurgeAllCache first runs CreateUsersCookie on a one-item list. It
 * then sets process-wide ServicePointManager options, builds the form body, picks credentials from
 * ConfigSharedData, posts, waits a configured time and reads the reply. Success and failure are
 * both logged and shown as a RadWindow alert, dispatched through ApplicationDispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        #region "Cookie Refresh Utility"

        /// <summary>
        /// Runs one PurgeAllCache per user concurrently; ToList starts every task before WhenAll
        /// waits on them. A null or empty list returns at once. Errors caught inside
        /// PurgeAllCache's try block end as a per-user alert and do not fault the batch.
        /// </summary>
        public async Task CreateAllUsersCookie(IEnumerable<BIModel> users, int timeout)
        {
            double Selnium_Btime = 0;
            if (users != null && users.Count() > 0)
            {
                var tasks = users.Select(async (user) =>
                {
                    await PurgeAllCache(user);
                }).ToList();

                await Task.WhenAll(tasks);
            }

        }
     
        /// <summary>
        /// Posts a cache-purge request for one user. The ServicePointManager statics written here
        /// are shared by every concurrent call from CreateAllUsersCookie.
        /// </summary>
        public async Task PurgeAllCache(BIModel userdata)
        {
            #region "PingUrl"
            string Url = userdata.Url;
            // Selenium connections that use custom credentials take Additional_url instead of Url.
            if (userdata.IsSeleniumConnection && userdata.UseCustomCredentials)
            {
                Url = userdata.Additional_url;
            }
            #endregion

            try
            {
                int commonTimeOut = 0;
                // A missing or unparsable CommonTimeOut leaves commonTimeOut at 0, and that value
                // is passed on to CreateUsersCookie.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out commonTimeOut);

                if (userdata != null && userdata.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    List<BIModel> userList = new List<BIModel>();
                    userList.Add(userdata);

                    await CreateUsersCookie(userList, commonTimeOut, false);
                }

                CookieContainer cookies = new CookieContainer();
                // The request sends whatever cookies userdata.Cookie holds at this point, after
                // the OBIEE call above has run.
                cookies = userdata.Cookie;


                // These ServicePointManager settings are static and apply to every later HTTP
                // connection in the process, not just this request.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int iMaxServicePointIdleTime = 100;
                // A failed TryParse writes 0 to its out argument, so the starting 100 is not kept.
                // A setting of 30 gives 30 * 1000 = 30000 ms.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out iMaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = iMaxServicePointIdleTime * 1000;


                Logger4Net.Write(LogLevel.Info, "Started Purge Cache for user : " + userdata.ActualUserName);

                string PostData = string.Empty;
                // Builds the login part of the OBIEE form body. Without Selenium custom
                // credentials, the body carries NQUser and NQPassword, plus Impersonate or RUNAS
                // when that flag is on; Impersonate wins if both are set. With Selenium custom
                // credentials only the Impersonate or RUNAS pair is added, so the body begins with
                // '&'.
                if(userdata != null && userdata.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if (!userdata.IsSeleniumConnection || !userdata.UseCustomCredentials)
                    {
                        if (!userdata.IsImpersonate && !userdata.IsActAs)
                        {
                            // Values are trimmed and then URL-encoded, and UrlEncode turns a space
                            // into '+'. So user "a b" with password "p" gives
                            // "NQUser=a+b&NQPassword=p".
                            PostData = "NQUser=" + WebUtility.UrlEncode(userdata.UserName.Trim()) + "&NQPassword=" + WebUtility.UrlEncode(userdata.Password.Trim());
                        }
                        else if (userdata.IsImpersonate)
                        {
                            PostData = "NQUser=" + WebUtility.UrlEncode(userdata.UserName.Trim()) + "&NQPassword=" + WebUtility.UrlEncode(userdata.Password.Trim()) + "&Impersonate=" + WebUtility.UrlEncode(userdata.ImpersonateUserName.Trim());
                        }
                        else if (userdata.IsActAs)
                        {
                            PostData = "NQUser=" + WebUtility.UrlEncode(userdata.UserName.Trim()) + "&NQPassword=" + WebUtility.UrlEncode(userdata.Password.Trim()) + "&RUNAS=" + WebUtility.UrlEncode(userdata.ActAsUserName.Trim());
                        }

                    }
                    else
                    {
                        if (userdata.IsImpersonate)
                        {
                            PostData = PostData + "&Impersonate=" + WebUtility.UrlEncode(userdata.ImpersonateUserName.Trim());
                        }
                        else if (userdata.IsActAs)
                        {
                            PostData = PostData + "&RUNAS=" + WebUtility.UrlEncode(userdata.ActAsUserName.Trim());
                        }
                    }
                }
                

                // Every user type gets the purge SQL and UseCache=no. For a non-OBIEE user the
                // whole body is "&SQL=call+SAPurgeAllCache()&UseCache=no".
                PostData = PostData + "&SQL=call+SAPurgeAllCache()&UseCache=no";

                // The POST goes to the address GetRootUrl builds for this user.
                string url = Cookie_Container.GetRootUrl(userdata, false);

              
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                System.Net.ServicePointManager.MaxServicePointIdleTime = iMaxServicePointIdleTime * 1000;


                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                try
                {
                    string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                    // Enum.Parse throws for a name that is not a NetWorkConnectionType member. The
                    // catch only logs it, and the request goes on without credentials set here.
                    NetWorkConnectionType epEnum = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                    if (epEnum.ToString() == "DefaultCredentials")
                    {
                        request.Credentials = CredentialCache.DefaultCredentials;
                    }
                    if (epEnum.ToString() == "DefaultNetworkCredentials")
                    {
                        request.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    if (epEnum.ToString() == "CustomNetworkCredentials")
                    {
                        string UserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                        string Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                        string Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                        request.Credentials = new NetworkCredential(UserName, Password, Domain);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";


                // Attaching the container sends its cookies with the POST and stores cookies the
                // server sets back into the same container.
                request.CookieContainer = cookies; //Set the container to the request


                // KeepAlive here holds the auto-redirect flag from WebRequestAutoRedirect; the
                // connection keep-alive setting is read separately below.
                bool KeepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out KeepAlive);
                request.AllowAutoRedirect = KeepAlive;
                // Redirects are only followed when WebRequestAutoRedirect parses as true;
                // otherwise AllowAutoRedirect is false. A missing
                // WebRequestMaxNoOfRedirects gives 0, and HttpWebRequest rejects values of 0 or
                // less, so the error lands in the outer catch.
                if (KeepAlive)
                {
                    request.AllowAutoRedirect = KeepAlive;
                    var iMaximumAutomaticRedirections = 0;
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out iMaximumAutomaticRedirections);
                    request.MaximumAutomaticRedirections = iMaximumAutomaticRedirections;
                }


                // A missing or non-boolean IncludeKeepAlive yields false, so the request asks for
                // the connection to close after the reply.
                bool IncludeKeepAlive = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
                request.KeepAlive = IncludeKeepAlive;


                // ContentLength must equal the byte count of the UTF-8 body, not its character
                // count, or the stream write below fails.
                byte[] byteArray = Encoding.UTF8.GetBytes(PostData);
                request.ContentLength = byteArray.Length;
                // A failed write is only logged, and execution still reaches the wait and
                // GetResponse.
                try
                {
                    using (Stream postDataStream = request.GetRequestStream())
                    {
                        postDataStream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                int RequestResponseWaitTime = 0;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out RequestResponseWaitTime);
                // Thread.Sleep blocks the running thread for RequestResponseWaitTime seconds, so 2
                // gives 2000 ms. A missing value gives no wait.
                System.Threading.Thread.Sleep(RequestResponseWaitTime * 1000);

                StringBuilder htmlText = new StringBuilder("");
                // GetResponse throws WebException for error status codes. That sends control to
                // the outer catch and its error alert instead of the success message.
                using (var request1Data = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader sr = new StreamReader(request1Data.GetResponseStream(), Encoding.Default);
                    string line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        htmlText.AppendLine(line);
                    }
                    request1Data.Close();
                }


                var content = "Purged Cache for user : " + userdata.ActualUserName;
                Logger4Net.Write(LogLevel.Debug, content);
                // The alert is built inside the dispatched delegate, so the WPF window is created
                // through ApplicationDispatcher, whatever thread the awaits left this code on.
                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters() { Content = content, Header = "Alert", Owner = Application.Current.MainWindow }));
            }
            catch (Exception ex)
            {
                // The exception message goes into a TextBlock that wraps at 350 units wide, so a
                // long message does not stretch the alert.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                });
            }
                      
        }
        #endregion
    }
}
