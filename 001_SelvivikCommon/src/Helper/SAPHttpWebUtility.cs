/*
 * Two static helpers turn a query string into a KeyValCollection and turn a KeyVal list back into
 * an encoded query string. One helper handles SAP report parameters and the other handles Tableau
 * parameters. ParseUrl decodes the text with HttpUtility.ParseQueryString and can first add a
 * "Url" entry. Keys that contain a known name, ignoring case, are stored under that name's fixed
 * spelling. All other keys are URL-encoded again. ConstructQueryString does the reverse: it
 * escapes only the values and joins the pairs with "&".
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Represents the query string parser utility.
    /// </summary>
    public class SAPHttpWebUtility
    {
        /// <summary>
        /// Method which converts URL into object
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static KeyValCollection ParseUrl(string url, bool isUrl = true)
        {
            // An empty or null url returns this collection with no entries, so callers never
            // receive null.
            KeyValCollection parameters = new KeyValCollection();

            if (!string.IsNullOrEmpty(url))
            {
                // ParseQueryString URL-decodes keys and values and merges repeated keys into one
                // comma-joined value, so each distinct key is seen once below.
                var urlParameters = System.Web.HttpUtility.ParseQueryString(url);
                if (isUrl)
                    parameters.Add(new KeyVal { Key = "Url", Value = urlParameters[0] });
                foreach (var item in urlParameters)
                {
                    // A segment without "=" gets a null key in ParseQueryString and is skipped
                    // here, together with empty keys.
                    if (item != null && !string.IsNullOrEmpty(item.ToString()))
                    {
                        // The match is a substring test on the upper-cased key, so "mySidType"
                        // also becomes "sIDType". The first matching branch wins, and a key that
                        // matches none is URL-encoded again because ParseQueryString decoded it.
                        if (item.ToString().ToUpper().Contains("SIDTYPE"))
                            parameters.Add(new KeyVal { Key = "sIDType", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("IDOCID"))
                            parameters.Add(new KeyVal { Key = "iDocID", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("REPORTTYPE"))
                            parameters.Add(new KeyVal { Key = "ReportType", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("REPORTPATH"))
                            parameters.Add(new KeyVal { Key = "ReportPath", Value = urlParameters[item.ToString()] });
                        else
                            parameters.Add(new KeyVal { Key = HttpUtility.UrlEncode(item.ToString()), Value = urlParameters[item.ToString()] });
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Constructs from the KeyValPair list.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns>Returns the URL-encoded string.</returns>
        public static string ConstructQueryString(List<KeyVal> parameters)
        {
            // Keys are written exactly as given, because ParseUrl has already encoded the
            // unmatched ones. A null Value makes Uri.EscapeDataString throw.
            List<string> items = new List<String>();

            foreach (KeyVal pair in parameters)
            {
                // Pairs with a null or empty key are dropped without an error.
                if (!String.IsNullOrEmpty(pair.Key))
                    items.Add(String.Concat(pair.Key, "=", Uri.EscapeDataString(pair.Value)));
            }
            // For [{a, "x y"}, {"", "z"}] this returns "a=x%20y". An empty list returns "".
            return String.Join("&", items.ToArray());
        }
    }

    /// <summary>
    /// Represents the query string parser utility.
    /// </summary>
    public class TableauHttpWebUtility
    {
        
        /// <summary>
        /// Method which converts URL into object
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static KeyValCollection ParseUrl(string url, bool isUrl = true)
        {
            // Same flow as the SAP parser, but with Tableau parameter names. An empty url gives an
            // empty collection.
            KeyValCollection parameters = new KeyValCollection();

            if (!string.IsNullOrEmpty(url))
            {
                var urlParameters = System.Web.HttpUtility.ParseQueryString(url);
                // As in the SAP parser, "Url" holds the value of the first parsed key.
                if (isUrl)
                    parameters.Add(new KeyVal { Key = "Url", Value = urlParameters[0] });
                foreach (var item in urlParameters)
                {
                    if (item != null && !string.IsNullOrEmpty(item.ToString()))
                    {
                        // Order matters because matching uses Contains. For example, "MY_VIEW_ID"
                        // matches VIEW_ID only if no earlier name such as PROJECT_ID or
                        // WORKBOOK_ID is also in the key.
                        if (item.ToString().ToUpper().Contains("PAGEPATH"))
                            parameters.Add(new KeyVal { Key = "PagePath", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("SAP_ITEM_CUID"))
                            parameters.Add(new KeyVal { Key = "SAP_ITEM_CUID", Value = urlParameters[item.ToString()] });                        
                        else if (item.ToString().ToUpper().Contains("PAGENAME"))
                            parameters.Add(new KeyVal { Key = "PageName", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("MODEL_TYPE"))
                            parameters.Add(new KeyVal { Key = "model_type", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("TABLEAU_CONTENT_URL"))
                            parameters.Add(new KeyVal { Key = "tableau_content_url", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("PROJECT_ID"))
                            parameters.Add(new KeyVal { Key = "Project_Id", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("WORKBOOK_ID"))
                            parameters.Add(new KeyVal { Key = "Workbook_id", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("TAB_USER_ID"))
                            parameters.Add(new KeyVal { Key = "Tab_User_id", Value = urlParameters[item.ToString()] });
                        else if (item.ToString().ToUpper().Contains("VIEW_ID"))
                            parameters.Add(new KeyVal { Key = "View_id", Value = urlParameters[item.ToString()] });                        
                        else if (item.ToString().ToUpper().Contains("SITEID"))
                            parameters.Add(new KeyVal { Key = "SiteId", Value = urlParameters[item.ToString()] });
                        else
                            parameters.Add(new KeyVal { Key = HttpUtility.UrlEncode(item.ToString()), Value = urlParameters[item.ToString()] });
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Constructs from the KeyValPair list.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns>Returns the URL-encoded string.</returns>
        public static string ConstructQueryString(List<KeyVal> parameters)
        {
            // Identical to the SAP ConstructQueryString: keys are kept as given, values are
            // escaped, and pairs with an empty key are skipped.
            List<string> items = new List<String>();

            foreach (KeyVal pair in parameters)
            {
                if (!String.IsNullOrEmpty(pair.Key))
                    items.Add(String.Concat(pair.Key, "=", Uri.EscapeDataString(pair.Value)));
            }
            return String.Join("&", items.ToArray());
        }
    }
}
