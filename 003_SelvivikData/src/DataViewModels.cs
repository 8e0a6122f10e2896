/*
 * Keeps one prompt's label, type, choices and selections in bindable form, and turns them into a
 * display string. Assigning a dictionary to Prompt_Data rebuilds Prompt_Data_List from it.
 * Assigning Prompt_Data_List recomputes the comma-joined Prompt_Selected_values from the items
 * marked Selected, so the three stay in step only through assignment, not through in-place edits.
 * GetPromptDisplayBoxString reads those values, falls back to Prompt_Data_selected, and prefixes
 * the URL-encoded label. MicroPromptModelCollection is an observable list of these models with
 * bulk-add helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using EE = Selvivik.Controls.EdgeBrowser;
using System.Windows.Threading;
using System.Web;

namespace Selvivik.Data
{
    /// <summary>
    /// Both dictionaries are XmlIgnore, because XmlSerializer cannot write a Dictionary, so the
    /// choices travel as Prompt_Data_List items. XmlInclude names MSPromptTypeItem for that
    /// serializer.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(MSPromptTypeItem))]
    public class MicroPromptModel : SelvivikViewModelBase
    {
        private string _id;
        private string _Prompt_answerxml;
        private string _Prompt_Label;
        private EnumWebPromptType _Prompt_Type;
        private Dictionary<string, string> _Prompt_Data;
        private Dictionary<string, string> _Prompt_Data_selected;
        private MSPromptTypeItemCollection _Prompt_Data_List;
        private string _Prompt_Selected_values;

        /// <summary>
        /// Never returns null: a null or empty backing value is replaced by string.Empty on read.
        /// The other string properties here use the same pattern.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(_id))
                    _id = string.Empty;
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        /// <summary>
        /// Unlike the other setters here, assignment raises no property change notification.
        /// </summary>
        public string Prompt_answerxml
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_answerxml))
                    _Prompt_answerxml = string.Empty;
                return _Prompt_answerxml;
            }
            set
            {
                _Prompt_answerxml = value;
            }
        }

        public string Prompt_Label
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_Label))
                    _Prompt_Label = string.Empty;
                return _Prompt_Label;
            }
            set
            {
                _Prompt_Label = value;
                OnPropertyChanged(() => Prompt_Label);
            }
        }

        public EnumWebPromptType Prompt_Type
        {
            get
            {
                return _Prompt_Type;
            }
            set
            {
                _Prompt_Type = value;
                OnPropertyChanged(() => Prompt_Type);
            }
        }

        [XmlIgnore]
        public Dictionary<string, string> Prompt_Data
        {
            get
            {
                if (_Prompt_Data == null)
                    _Prompt_Data = new Dictionary<string, string>();

                return _Prompt_Data;
            }
            // Only assignment rebuilds the choice list. Adding entries through the getter leaves
            // Prompt_Data_List and Prompt_Selected_values unchanged. The value is enumerated, so
            // it must not be null.
            set
            {
                _Prompt_Data = value;
                MSPromptTypeItemCollection data = new MSPromptTypeItemCollection();
                foreach (KeyValuePair<string,string> kvp in value )
                {
                    data.Add(new MSPromptTypeItem(kvp.Key,kvp.Value,false,kvp.Value));
                }
                // This goes through the Prompt_Data_List setter rather than the field. That setter
                // recomputes Prompt_Selected_values before Prompt_Data's own change notification
                // is raised.
                this.Prompt_Data_List = new MSPromptTypeItemCollection(data);
                OnPropertyChanged(() => Prompt_Data);
            }
        }

        [XmlIgnore]
        public Dictionary<string, string> Prompt_Data_selected
        {
            get
            {
                if (_Prompt_Data_selected == null)
                    _Prompt_Data_selected = new Dictionary<string, string>();

                return _Prompt_Data_selected;
            }
            set
            {
                _Prompt_Data_selected = value;
                OnPropertyChanged(() => Prompt_Data_selected);
            }
        }

        /// <summary>
        /// Builds "label = values" with the label URL-encoded, so "Region Name" becomes
        /// "Region+Name". Prompt_Selected_values wins when it has non-blank text; otherwise the
        /// Prompt_Data_selected values are joined. Any exception is logged and an empty string is
        /// returned.
        /// </summary>
        public string GetPromptDisplayBoxString()
        {
            string ret = string.Empty;
            try
            {
                // Whitespace-only text counts as empty here, so it falls through to the selected
                // dictionary.
                if (!string.IsNullOrEmpty(Prompt_Selected_values.Trim()))
                {
                    ret = HttpUtility.UrlEncode(Prompt_Label) + " = " + Prompt_Selected_values;
                }
                else
                {
                    if (Prompt_Data_selected != null && Prompt_Data_selected.Count() > 0)
                    {
                        // Values are joined in dictionary enumeration order and prefixed with the
                        // numeric prompt type and "#_#". With type value 3 and selected values "A"
                        // and "B", the result is "Label = 3#_#A,B".
                        string tempsel = string.Empty;
                        foreach(var selkey in Prompt_Data_selected)
                        {
                            tempsel = tempsel + selkey.Value + ",";
                        }
                        // The dictionary is non-empty on this path, so the loop has left exactly
                        // one trailing comma to remove.
                        if (tempsel.EndsWith(","))
                        {
                            tempsel = tempsel.Substring(0, tempsel.Length - 1);
                        }
                        tempsel = (int)(Prompt_Type) + "#_#" + tempsel;
                        try
                        {
                            ret = HttpUtility.UrlEncode(Prompt_Label) + " = " + tempsel;
                        }
                        catch
                        {
                            ret = HttpUtility.UrlEncode(Prompt_Label) + " = " + Prompt_Selected_values;
                        }
                    }
                    else
                    {
                        // With nothing selected anywhere, the result is the encoded label followed
                        // by " = " and an empty string.
                        ret = HttpUtility.UrlEncode(Prompt_Label) + " = " + Prompt_Selected_values;
                    }
                    
                }
            }
            catch(Exception E)
            {
                Logger4Net.WriteException(E);
            }
            
            return ret;
        }


        public MSPromptTypeItemCollection Prompt_Data_List
        {
            get
            {
                if (_Prompt_Data_List == null)
                    _Prompt_Data_List = new MSPromptTypeItemCollection();

                return _Prompt_Data_List;
            }
            // Accepts null; the getter later replaces it with a new empty collection. Selected
            // values are rebuilt from scratch: for items with values a, b, c where only the first
            // and last are Selected, the result is "a,c". Each append goes through the property
            // setter, so a change notification fires for the reset, for every selected item and
            // for the final trim.
            set
            {
                _Prompt_Data_List = value;
                Prompt_Selected_values = string.Empty;
                if (_Prompt_Data_List != null && _Prompt_Data_List.Count() > 0)
                {
                    foreach(MSPromptTypeItem hn in _Prompt_Data_List)
                    {
                        if(hn.Selected)
                        {
                            Prompt_Selected_values = Prompt_Selected_values + hn.Value + ",";
                        }
                    }
                }
                if (Prompt_Selected_values.EndsWith(","))
                {
                    Prompt_Selected_values = Prompt_Selected_values.Substring(0, Prompt_Selected_values.Length - 1);
                }
                OnPropertyChanged(() => Prompt_Data_List);
            }
        }

        public string Prompt_Selected_values
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_Selected_values))
                    _Prompt_Selected_values = string.Empty;
                return _Prompt_Selected_values;
            }
            set
            {
                _Prompt_Selected_values = value;
                OnPropertyChanged(() => Prompt_Selected_values);
            }
        }

    }

    /// <summary>
    /// Both extra constructors and Add copy item references, not the models themselves, and
    /// ObservableCollection raises a separate change event for each added item.
    /// </summary>
    public class MicroPromptModelCollection : ObservableCollection<MicroPromptModel>
    {
        public MicroPromptModelCollection() { }
        public MicroPromptModelCollection(MicroPromptModel model) { base.Add(model); }
        public MicroPromptModelCollection(MicroPromptModelCollection collection) 
        { 
            this.Clear(); 
            foreach (MicroPromptModel item in collection)
            {
                base.Add(item); 
            }
        }

        public void Add(MicroPromptModelCollection collection)
        {
            foreach (MicroPromptModel item in collection)
            {
                base.Add(item);
            }
        }

    }
}
