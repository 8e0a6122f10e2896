/*
 * Exposes named action-detail settings of the current BI stress test as bindable string
 * properties, backed by the key/value list CurrentBIStressTesting.ActionDetailsValue rather than
 * by fields. Each getter looks up one fixed key and returns its value, or an empty string when the
 * key is absent. Each setter overwrites the first entry with that key or appends a new pair built
 * by CreateKeyVal, then raises change notification so bound controls refresh.
 * CurrentBIStressTesting must be assigned before any of these properties is read or written, since
 * every accessor dereferences it.
 */
#region NameSpaces

using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Lib;
using Selvivik.TestPlans.ViewModel;
using System;
using Selvivik.Entities;
using Selvivik.Data;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
#endregion NameSpaces

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    { 
        
        /// <summary>
        /// Stored under the key "SAP_ITEM_CUID"; the empty-string fallback means a binding shows a
        /// blank field rather than null for a test that never set it.
        /// </summary>
        public String SapItemCUID
        {
            get
            {
                // Unlike the other getters, this one compares the key as stored, without
                // uppercasing, so only an entry whose key is exactly "SAP_ITEM_CUID" is found
                // here.
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key == "SAP_ITEM_CUID"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key == "SAP_ITEM_CUID").Value;
                else
                    return "";
            }
            set
            {
                // The setter uppercases before comparing, so an entry keyed "sap_item_cuid" is
                // updated in place instead of gaining a second entry.
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "SAP_ITEM_CUID"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "SAP_ITEM_CUID").Value = value;
                else
                {
                    // Appending keeps the key in upper case, so later lookups through either the
                    // exact or the uppercased comparison will find it.
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("SAP_ITEM_CUID", value));
                }
                // Raised after every assignment, including when the new value equals the old one.
                OnPropertyChanged("SapItemCUID");
            }
        }
        /// <summary>
        /// Stored under "PAGENAME"; the same lookup-or-append pattern is repeated for every
        /// property below, differing only in key and notified name.
        /// </summary>
        public String PageName
        {
            get
            {
                // Keys are uppercased before comparing, so a stored key "PageName" becomes
                // "PAGENAME" and matches; when several entries share a key in any casing, only the
                // first in list order is read.
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "PAGENAME"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "PAGENAME").Value;
                else
                    return "";
            }
            set
            {
                // Exists and FirstOrDefault scan the list separately, but both use the same
                // predicate, so FirstOrDefault cannot return null here.
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "PAGENAME"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "PAGENAME").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("PAGENAME", value));
                }
                OnPropertyChanged("PageName");
            }
        }
        /// <summary>
        /// Stored under "VIEW_ID".
        /// </summary>
        public String ViewId
        {
            get
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "VIEW_ID"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "VIEW_ID").Value;
                else
                    return "";
            }
            set
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "VIEW_ID"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "VIEW_ID").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("VIEW_ID", value));
                }
                OnPropertyChanged("ViewId");
            }
        }
        /// <summary>
        /// Stored under "RUNFORMAT".
        /// </summary>
        public String RunFormat
        {
            get
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "RUNFORMAT"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "RUNFORMAT").Value;
                else
                    return "";
            }
            set
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "RUNFORMAT"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "RUNFORMAT").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("RUNFORMAT", value));
                }
                OnPropertyChanged("RunFormat");
            }
        }
        /// <summary>
        /// Reads and writes the entry keyed "SITEID"; the property name and the key differ, so
        /// anything reading the list directly must use "SITEID".
        /// </summary>
        public String ProxyUrl
        {
            get
            {
                // Returns the raw stored text with no parsing or validation.
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "SITEID"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "SITEID").Value;
                else
                    return "";
            }
            set
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "SITEID"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "SITEID").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("SITEID", value));
                }
                // The notification uses the property name "ProxyUrl", not the key, because
                // bindings listen on property names.
                OnPropertyChanged("ProxyUrl");
            }
        }
        /// <summary>
        /// Stored under "MODEL_TYPE".
        /// </summary>
        public String ModelType
        {
            get
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "MODEL_TYPE"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "MODEL_TYPE").Value;
                else
                    return "";
            }
            set
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "MODEL_TYPE"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "MODEL_TYPE").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("MODEL_TYPE", value));
                }
                OnPropertyChanged("ModelType");
            }
        }
        /// <summary>
        /// Stored under "PAGEPATH".
        /// </summary>
        public String PagePath
        {
            get
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "PAGEPATH"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "PAGEPATH").Value;
                else
                    return "";
            }
            set
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "PAGEPATH"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "PAGEPATH").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("PAGEPATH", value));
                }
                OnPropertyChanged("PagePath");
            }
        }
        /// <summary>
        /// Stored under "TABLEAU_CONTENT_URL".
        /// </summary>
        public String TableauContentUrl
        {
            get
            {
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "TABLEAU_CONTENT_URL"))
                    return CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "TABLEAU_CONTENT_URL").Value;
                else
                    return "";
            }
            set
            {
                // As in the other setters, only the first matching entry is overwritten; any later
                // duplicates remain in the list unchanged.
                if (CurrentBIStressTesting.ActionDetailsValue.Exists(k => k.Key.ToUpper() == "TABLEAU_CONTENT_URL"))
                    CurrentBIStressTesting.ActionDetailsValue.FirstOrDefault(k => k.Key.ToUpper() == "TABLEAU_CONTENT_URL").Value = value;
                else
                {
                    CurrentBIStressTesting.ActionDetailsValue.Add(CreateKeyVal("TABLEAU_CONTENT_URL", value));
                }
                // The name passed must match the property name exactly, or bound controls will not
                // refresh.
                OnPropertyChanged("TableauContentUrl");
            }
        }
    }
}
