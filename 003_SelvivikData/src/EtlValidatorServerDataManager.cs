/*
 * Talks to the ETL Validator server over HTTP. IsServerAccessable calls the server's web service
 * to test the repository connection and read the Java version, and reports the outcome as IsValid,
 * Accessable and Message entries. RunTestCase starts a test case run through the server's REST
 * endpoint and returns whether a report link came back. The methods share no state. RunTestCase
 * derives its base URL from the ServerWsdl that the client data manager stores at login.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Selvivik.Data
{
    public class EtlValidatorServerDataManager
    {
        /// <summary>
        /// Result keys are IsValid, Accessable and Message. A WebException means the server could
        /// not be reached; any other exception from the service calls is reported as a malformed
        /// URL.
        /// </summary>
        public async Task<ParametersCollection> IsServerAccessable(string serverUrl, string jdbcUrl, string clientUserName, string clientPassword)
        {
            var validationMsg = new ValidationMessage();

            var result = new ParametersCollection();

            var productName = "ETL Validator";

            try
            {
                var service = new ExecuteService(serverUrl);
                string[] connectionVals = { jdbcUrl, clientUserName, clientPassword };

                string message = service.TestWebservice(connectionVals);

                string info = service.GetVersion();



                // Example: "FAILED|Repository not found" yields "Repository not found"; with no
                // pipe or an empty second field, the default text stays.
                if (!message.StartsWith("SUCCESS"))
                {
                    var msg = "Server is available but it is not configured for this repository";

                    if (message.Contains("|"))
                    {
                        msg = (!string.IsNullOrEmpty(message.Split('|')[1])) ? message.Split('|')[1] : msg;
                    }

                    result.SetParameterValue("Message", msg);
                }
                else
                {
                    result.SetParameterValue("Message", "Server is available.");
                }

                // changes to check server version before loggin
                try
                {
                    // GetVersion's text is read as version|bits. "1.8|32" passes the check, and
                    // IsValid then follows the SUCCESS test. "1.6|64" sets IsValid false with a
                    // message quoting 1.6 and 64. An unreadable version, or any error here such as
                    // a missing second field, leaves IsValid true even when the connection test
                    // did not succeed.
                    double serverVers = 0;
                    if (double.TryParse(info.Split('|')[0], out serverVers))
                    {
                        if (double.Parse(info.Split('|')[0]) >= 1.7)
                        {
                            result.SetParameterValue("IsValid", message.StartsWith("SUCCESS"));
                            result.SetParameterValue("Accessable", true);
                        }
                        else
                        {
                            result.SetParameterValue("IsValid", false);
                            result.SetParameterValue("Accessable", true);

                            result.SetParameterValue("Message", productName + " supports 1.7 or heigher version of java with 32 bit. Current version in your system is " + info.Split('|')[0] + " " + info.Split('|')[1] + " bit");
                        }

                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Trace, "Version :" + info);
                        result.SetParameterValue("IsValid", true);
                        result.SetParameterValue("Accessable", true);
                    }

                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Trace, "Version :" + info);
                    Logger4Net.WriteException(ex);
                    result.SetParameterValue("IsValid", true);
                    result.SetParameterValue("Accessable", true);
                }


            }
            catch (WebException ex)
            {
                var message = ex.Message;
                if (ex.InnerException != null)
                    message = ex.InnerException.Message;
                result.SetParameterValue("IsValid", false);
                result.SetParameterValue("Accessable", false);
                result.SetParameterValue("Message", "Unable to connect to " + productName + " Server url(" + serverUrl + ")" + System.Environment.NewLine
                                            + "Please check:" + System.Environment.NewLine + "\t■ Selvivik " + productName + " Server(Service) is running or not" + System.Environment.NewLine
                                            + "\t■ " + productName + " Url is acessible or not" + System.Environment.NewLine + "\t■ " + productName + " port is open or not");
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                result.SetParameterValue("IsValid", false);
                result.SetParameterValue("Accessable", false);
                result.SetParameterValue("Message", productName + " server Url Incorrect.\n Url Format should be \n http://{server-name}/ETLValidatorServer/Execute?wsdl");
                Logger4Net.WriteException(ex);
            }


            return result;
        }


        /// <summary>
        /// Returns (true, report link) only when the response is JSON whose first object has a
        /// reportLink that is an absolute http or https URL. An empty body gives (false, empty
        /// string), and an exception gives (false, its message). Any other reply leaves the default
        /// pair (false, null).
        /// </summary>
        public KeyValuePair<bool, string> RunTestCase(ETLDBModel etlDetails, int testCaseId)
        {
            KeyValuePair<bool, string> processedResult = new KeyValuePair<bool, string>();
            try
            {
                // Escaping keeps characters such as & or = in the credentials from breaking the
                // query string.
                string encodedUser = Uri.EscapeDataString(etlDetails.ClientUser ?? string.Empty);
                string encodedPassword = Uri.EscapeDataString(etlDetails.ClientPassword ?? string.Empty);

                string runUrl = string.Format("{0}/rest/testcase/runById?id={1}&userName={2}&passWord={3}",
                            etlDetails.ServerWsdl.Substring(0, etlDetails.ServerWsdl.LastIndexOf("/")),
                            testCaseId, encodedUser, encodedPassword);

                // The password is masked in the logged URL by replacing its escaped form.
                Logger4Net.Write(Common.Logging.LogLevel.Trace, "Requesting Url : " + runUrl.Replace("passWord=" + encodedPassword, "passWord=****"));

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(runUrl);
                request.Method = "GET";
                request.ContentType = "application/xml";
                // CommonTimeOut is read in seconds; a value that does not parse leaves 0, which
                // becomes a 0 ms timeout.
                int tieOut = 0;
                int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out tieOut);
                request.Timeout = tieOut * 1000;
                request.UserAgent = Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

                string strResult;
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                using (StreamReader sr = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    strResult = sr.ReadToEnd().ToString();
                }

                if (!string.IsNullOrEmpty(strResult))
                {
                    Logger4Net.Write(Common.Logging.LogLevel.Info, "ETl TC Run Response : " + strResult);
                    if (strResult.StartsWith("[{") || strResult.StartsWith("{"))
                    {
                        JToken parsedResponse = JToken.Parse(strResult);
                        // A JSON array is reduced to its first element; that element must be an
                        // object or the cast throws into the catch.
                        JObject joResponse = (JObject)(parsedResponse is JArray ? parsedResponse.First : parsedResponse);

                        // A missing reportLink makes GetValue return null, so ToString throws and
                        // the catch reports (false, message).
                        if (IsValidUrl(joResponse.GetValue("reportLink").ToString()))
                            processedResult = new KeyValuePair<bool, string>(true, joResponse.GetValue("reportLink").ToString());
                    }
                }
                else
                {
                    processedResult = new KeyValuePair<bool, string>(false, strResult);
                }
            }
            catch (Exception ex)
            {
                processedResult = new KeyValuePair<bool, string>(false, ex.Message);
                Logger4Net.WriteException(ex);
            }

            return processedResult;
        }

        public bool IsValidUrl(string url)
        {
            Uri uriResult;
            return Uri.TryCreate(url, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Issues a GET that accepts gzip or deflate bodies and returns the decoded text. Unlike
        /// RunTestCase it catches nothing, so network and HTTP errors reach the caller.
        /// </summary>
        public string GetResponse(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            request.Method = "GET";
            request.UserAgent = Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            string retval = string.Empty;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        retval = sr.ReadToEnd();
                    }
                }
            }
            return retval;
        }
    }
}
