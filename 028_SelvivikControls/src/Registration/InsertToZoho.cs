/*
 * Sends requests to a CRM web service and returns the raw response text. APIMethod builds the
 * endpoint from the base address, a module name and a method name ending in a question mark, then
 * passes it to AccessCRM, which appends the caller's content as the query string. AccessCRMOld
 * sends the content as a form-encoded POST body instead. Both access methods catch every
 * exception, log it and return a string starting with "Error: ", so callers have to inspect the
 * returned text rather than rely on an exception.
 */
using Selvivik.Common.Logging;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

namespace Selvivik.Controls.Registration
{
    public class InsertToZoho
    {
        /// <summary>
        /// Base address used to build every request URL; because it is a public static field, other
        /// code can replace it at run time.
        /// </summary>
        public static string zohocrmurl = "https://crm.zoho.com/crm/private/xml/";

        /// <summary>
        /// Insert Query Builder
        /// </summary>
        public static string APIMethod(string modulename, string methodname, string recordId, string postContent)
        {
            #region---Building URl----

      

            // postContent is appended by AccessCRM directly after this trailing question mark, so
            // it has to already be in query-string form.
            string strApiURL = zohocrmurl + modulename + "/" + methodname + "?" ;
            #endregion
            string retMeth=AccessCRM(strApiURL,postContent);
            return retMeth;
        }

        public static string AccessCRMOld(string url, string postcontent)
        {
            string ret = string.Empty;
            try
            {
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Requesting Url : " + url);
                WebRequest request = WebRequest.Create(url);
                request.Method = "POST";
                //UTF-8 Encoder
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(postcontent);
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count rather than the character count, so
                // content with non-ASCII characters gets the correct length.
                request.ContentLength = postData.Length;
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Requested Url Post Data Length : " + postData.Length);
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(postData, 0, postData.Length);
                dataStream.Close();

                WebResponse response = request.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                ret = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

            }
            catch (Exception ex)
            {
                ret = "Error: " + ex.Message;
                Logger4Net.WriteException(ex);
            }
            return ret;
        }

        /// <summary>
        /// Get Inserted Result
        /// </summary>
        public static string AccessCRM(string url, string postcontent)
        {
            string ret = string.Empty;
            try
            {
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Requesting Url : " + url);
                // No method is set, so the request uses the WebRequest default of GET and carries
                // all of its data in the URL.
                url = url + postcontent;
                WebRequest request = WebRequest.Create(url);
                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                ret = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                ret = "Error: " + ex.Message;
                Logger4Net.WriteException(ex);
            }
            return ret;
        }
    }
}
