/*
 * Turns a query string into a KeyValCollection, renaming recognised parameter names to fixed
 * spellings, and builds a query string back from a list of KeyVal pairs. ParseUrl and
 * ConstructQueryString share no state, and the instance properties are plain holders that neither
 * method reads or writes.
 */
using System;
using System.Collections.Generic;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Helper class for http related quires.
    /// </summary>
    public class MicroHttpWebUtility
    {
        /// <summary>
        /// The parts of one imported page link, as read by ParseUrl.
        /// </summary>
        public string pagePath { get; set; }
        public string tabuserid { get; set; }
        public string viewid { get; set; }
        public string report_type { get; set; }
        public string tableauContenturl { get; set; }
        public string projectid { get; set; }
        public string siteid { get; set; }
        public string sap_item_cuid { get; set; }
        public string workbookid { get; set; }
        public string pageName { get; set; }
        public string Selected_format { get; set; }

        /// <summary>
        /// Extracts the query string parameters into the generic KeyValue pairs collection.
        /// </summary>
        /// <param name="url">Input URL</param>
        /// <returns>List{KeyVal}</returns>
        public static KeyValCollection ParseUrl(string url, bool isUrl = true)
        {
            // A null or empty url skips all parsing and yields an empty collection.
            KeyValCollection keyValues = new KeyValCollection();
            if (!string.IsNullOrEmpty(url))
            {
                // ParseQueryString splits on '&' and '=' and URL-decodes both keys and values, so
                // the checks below compare decoded names.
                var keyValColl2 = System.Web.HttpUtility.ParseQueryString(url);

                if (isUrl)
                {
                    // keyValColl2[0] is the value of the first parsed pair, stored under "Url";
                    // that pair is also visited by the loop below, so its value is added a second
                    // time under its own or its renamed key.
                    keyValues.Add(new KeyVal() { Key = "Url", Value = keyValColl2[0] });
                }

                //special logic for page path in IE as .NET encodes uncodable characters in uriquery and appends them 
                foreach (var key in keyValColl2)
                {
                    // A segment with no '=' is kept under a null key, so such values are dropped
                    // here.
                    if (key != null && !String.IsNullOrEmpty(key.ToString()))
                    {
                        // Matching is a case-insensitive substring test and the first branch that
                        // matches wins, so order matters: "my_pagepath2" becomes "PagePath", and
                        // "tab_view_id" fails TAB_USER_ID and falls through to "View_id".
                        if (key.ToString().ToUpper().Contains("PAGEPATH"))
                        {
                            keyValues.Add(new KeyVal() { Key = "PagePath", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("SAP_ITEM_CUID"))
                        {
                            keyValues.Add(new KeyVal() { Key = "SAP_ITEM_CUID", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("PAGENAME"))
                        {
                            keyValues.Add(new KeyVal() { Key = "PageName", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("MODEL_TYPE"))
                        {
                            keyValues.Add(new KeyVal() { Key = "model_type", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("TABLEAU_CONTENT_URL"))
                        {
                            keyValues.Add(new KeyVal() { Key = "tableau_content_url", Value = keyValColl2[key.ToString()] });
                        }
                        else if(key.ToString().ToUpper().Contains("PROJECT_ID"))
                        {
                            keyValues.Add(new KeyVal() { Key = "Project_Id", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("WORKBOOK_ID"))
                        {
                            keyValues.Add(new KeyVal() { Key = "Workbook_id", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("TAB_USER_ID"))
                        {
                            keyValues.Add(new KeyVal() { Key = "Tab_User_id", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("VIEW_ID"))
                        {
                            keyValues.Add(new KeyVal() { Key = "View_id", Value = keyValColl2[key.ToString()] });
                        }
                        else if (key.ToString().ToUpper().Contains("SITEID"))
                        {
                            keyValues.Add(new KeyVal() { Key = "SiteId", Value = keyValColl2[key.ToString()] });
                        }
                        else
                        {
                            // Unmatched keys are re-encoded because ParseQueryString decoded them,
                            // so characters such as '&' or spaces in a name do not break a query
                            // string rebuilt from this collection.
                            keyValues.Add(new KeyVal() { Key = System.Web.HttpUtility.UrlEncode(key.ToString()), Value = keyValColl2[key.ToString()] });
                        }
                    }
                }
            }
            return keyValues;
        }

        /// <summary>
        /// Constructs a URL query string based on a varible list of entries.
        /// </summary>
        /// <param name="parameters">List{KeyVal}</param>
        /// <returns></returns>
        public static string ConstructQueryString(List<KeyVal> parameters)
        {
            // Keys are joined unescaped while only values pass through Uri.EscapeDataString, so
            // keys must already be safe for a URL.
            List<string> items = new List<string>();

            foreach (KeyVal kv in parameters)
            {
                // Entries with a null or empty key are dropped; a null value with a non-empty key
                // makes Uri.EscapeDataString throw ArgumentNullException.
                if (!string.IsNullOrEmpty(kv.Key))
                    items.Add(string.Concat(kv.Key, "=", Uri.EscapeDataString(kv.Value)));
            
            }
            // For example {a, "x y"} and {b, "1"} give "a=x%20y&b=1"; an empty list gives an empty
            // string.
            return string.Join("&", items.ToArray());
        }
    }
}
