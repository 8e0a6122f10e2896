/*
 * Holds one report prompt's definition and the user's choices as a model, plus a collection of
 * such models that can be turned into a DataTable. Data flows one way: assigning Prompt_Data
 * rebuilds Prompt_Data_List (display value to selected flag), and assigning that list rebuilds
 * Prompt_Selected_values, the chosen display values joined by "#_#". GetPromptDisplayBoxString and
 * GetPromptValueString both read that joined string, one to build a caption line and the other to
 * build a "&p_" parameter fragment of selectOption elements. Most string and array getters replace
 * null with an empty value, so callers seldom see null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cognosdotnet_10_2;
using System.Web.Services.Protocols;
using Selvivik.Entities;
using System.Collections.ObjectModel;
using System.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;


namespace Selvivik.Data
{
    /// <summary>
    /// XmlInclude lets XML serialization of the parmValueItem arrays below handle elements of the
    /// simpleParmValueItem subtype.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(simpleParmValueItem))]
    public class CognosPromptModel : SelvivikViewModelBase
    {
        #region Private Fields

        private string _id;
        private string _Prompt_Label;
        private string _Prompt_Label_URL;
        private promptTypeEnum _Prompt_Type;
        private parmValueItem[] _Prompt_DefaultValues;
        private parameterDataTypeEnum _Type;
        private bool _Type_Specified;          
        private bool _Prompt_Type_FieldSpecified;
        private parmValueItem[] _Prompt_Data;
        /// <summary>
        /// Maps each distinct display value from Prompt_Data to whether it is currently selected.
        /// </summary>
        private Dictionary<string, bool> _Prompt_Data_List;
        private parameterCapabilityEnum[] _Prompt_Capabilities;
        private multilingualString[] _Prompt_Caption;
        private string _Prompt_Query;
        private metadataModelExpression _Prompt_useValueExpression;
        /// <summary>
        /// Display values of the selected entries, separated by "#_#", for example "North#_#South".
        /// </summary>
        private string _Prompt_Selected_values;

        #endregion

        #region Public Properties

        public string Id
        {
            // A null or empty field is replaced by string.Empty and stored, so this getter never
            // returns null; the other string getters follow the same pattern.
            get
            {
                if (string.IsNullOrEmpty(_id))
                {
                    _id = string.Empty;
                }
                return _id;
            }
            set 
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        public string Prompt_Label
        {
            get 
            {
                if (string.IsNullOrEmpty(_Prompt_Label))
                {
                    _Prompt_Label = string.Empty;
                }
                return _Prompt_Label; 
            }
            set 
            { 
                _Prompt_Label = value;
                OnPropertyChanged(() => Prompt_Label);
            }
        }

        public string Prompt_Label_URL
        {
            get 
            {
                if (string.IsNullOrEmpty(_Prompt_Label_URL))
                {
                    _Prompt_Label_URL = string.Empty;
                }
                return _Prompt_Label_URL; 
            }
        }

        public promptTypeEnum Prompt_Type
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

        public parmValueItem[] Prompt_DefaultValues
        {
            get    
            {
                // An empty array is substituted and kept, so GetPromptDisplayBoxString and the
                // DataTable conversion never get null here.
                if (_Prompt_DefaultValues == null)
                {
                    _Prompt_DefaultValues = new parmValueItem[] { };
                }
                return _Prompt_DefaultValues; 
            }
            set 
            { 
                _Prompt_DefaultValues = value;
                OnPropertyChanged(() => Prompt_DefaultValues);
            }
        }

        public parameterDataTypeEnum Type
        {
            get { return _Type; }
            set 
            { 
                _Type = value;
                OnPropertyChanged(() => Type);
            }
        }

        public bool Type_Specified
        {
            get 
            { 
                return _Type_Specified; 
            }
            set 
            { 
                _Type_Specified = value;
                OnPropertyChanged(() => Type_Specified);
            }
        }

        public bool Prompt_Type_FieldSpecified
        {
            get 
            {
                return _Prompt_Type_FieldSpecified;
            }
            set 
            { 
                _Prompt_Type_FieldSpecified = value;
                OnPropertyChanged(() => Prompt_Type_FieldSpecified);
            }
        }

        public parmValueItem[] Prompt_Data
        {
            get 
            {
                if (_Prompt_Data == null)
                {
                    _Prompt_Data = new parmValueItem[] { };
                }
                return _Prompt_Data; 
            }
            // Example: items with displays A, B, A give the list {A: true, B: false} and then
            // Prompt_Selected_values "A". Assigning null or an empty array leaves Prompt_Data_List
            // and Prompt_Selected_values as they were.
            set 
            { 
                _Prompt_Data = value;

                if (_Prompt_Data != null && _Prompt_Data.Count() > 0)
                {
                    // The first display value is marked selected and the rest unselected.
                    // Items that are not a simpleParmValueItem or have no display value, and repeated display values,
                    // are skipped.
                    var tempDict = new Dictionary<string, bool>();
                    foreach (var item in _Prompt_Data)
                    {
                        var tempItem = item as simpleParmValueItem;
                        if (tempItem == null || tempItem.display == null || tempDict.ContainsKey(tempItem.display))
                        {
                            continue;
                        }
                        // The count only includes accepted items, so if the first item has no
                        // display value, the first valid item after it is the one marked true.
                        if (tempDict.Count() == 0)
                        {
                            tempDict.Add(tempItem.display, true);
                        }
                        else
                        {
                            tempDict.Add(tempItem.display, false);
                        }
                    }
                    // Assigned through the property rather than the field, so that its setter
                    // recomputes Prompt_Selected_values.
                    Prompt_Data_List = tempDict;
                }
                OnPropertyChanged(() => Prompt_Data);
            }
        }

        /// <summary>
        /// Excluded from XML serialization of the model; the DataTable conversion serializes it
        /// separately.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<string, bool> Prompt_Data_List
        {
            get 
            {
                if (_Prompt_Data_List == null)
                {
                    _Prompt_Data_List = new Dictionary<string, bool>();
                }
                return _Prompt_Data_List; 
            }
            // Example: {A: true, B: false, C: true} builds "A#_#C#_#", and the trailing separator
            // is then cut to give "A#_#C". The order follows the dictionary's enumeration.
            set 
            { 
                _Prompt_Data_List = value;
                // Cleared first so that selections from an earlier list do not survive; a null
                // list therefore leaves the selection empty.
                Prompt_Selected_values = string.Empty;
                if (_Prompt_Data_List != null && _Prompt_Data_List.Count() > 0)
                {
                    foreach (KeyValuePair<string, bool> pair in _Prompt_Data_List)
                    {
                        if (pair.Value)
                        {
                            Prompt_Selected_values = Prompt_Selected_values + pair.Key + "#_#";
                        }
                    }
                }
                // Only trims when something was appended; with nothing selected the string stays
                // empty and Substring is not reached.
                if (Prompt_Selected_values.EndsWith("#_#"))
                {
                    Prompt_Selected_values = Prompt_Selected_values.Substring(0, Prompt_Selected_values.Length - 3);
                }
                OnPropertyChanged(() => Prompt_Data_List);
            }
        }

        public parameterCapabilityEnum[] Prompt_Capabilities
        {
            get 
            {
                if (_Prompt_Capabilities == null)
                {
                    _Prompt_Capabilities = new parameterCapabilityEnum[] { };
                }
                return _Prompt_Capabilities; 
            }
            set 
            { 
                _Prompt_Capabilities = value;
                OnPropertyChanged(() => Prompt_Capabilities);
            }
        }

        public multilingualString[] Prompt_Caption
        {
            get 
            {
                if (_Prompt_Caption == null)
                {
                    _Prompt_Caption = new multilingualString[] { };
                }
                return _Prompt_Caption; 
            }
            set 
            { 
                _Prompt_Caption = value;
                OnPropertyChanged(() => Prompt_Caption);
            }
        }

        public string Prompt_Query
        {
            get 
            {
                if (string.IsNullOrEmpty(_Prompt_Query))
                {
                    _Prompt_Query = string.Empty;
                }
                return _Prompt_Query; 
            }
            set 
            { 
                _Prompt_Query = value;
                OnPropertyChanged(() => Prompt_Query);
            }
        }

        public metadataModelExpression Prompt_useValueExpression
        {
            get 
            {
                if (_Prompt_useValueExpression == null)
                {
                    _Prompt_useValueExpression = new metadataModelExpression();
                }
                return _Prompt_useValueExpression; 
            }
            set 
            { 
                _Prompt_useValueExpression = value;
                OnPropertyChanged(() => Prompt_useValueExpression);
            }
        }

        public string Prompt_Selected_values
        {
            get 
            {
                if (string.IsNullOrEmpty(_Prompt_Selected_values))
                {
                    _Prompt_Selected_values = string.Empty;
                }
                return _Prompt_Selected_values; 
            }
            // Callers are expected to use "#_#" as the separator, because GetPromptValueString
            // splits on it.
            set 
            { 
                _Prompt_Selected_values = value;
                OnPropertyChanged(() => Prompt_Selected_values);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Picks the first source that has values, in this order: current selections, default
        /// values, the first data item, and otherwise nothing. The result has the form Label + " =
        /// (#0#)" + values, for example "Region = (#0#)North#_#South". Errors are logged, and the
        /// string built up to that point (empty if nothing was built) is returned.
        /// </summary>
        public string GetPromptDisplayBoxString()
        {
            string display_box = string.Empty;
            try
            {
                // Trim makes a whitespace-only selection count as no selection.
                if (!string.IsNullOrEmpty(this.Prompt_Selected_values.Trim()))
                {
                    display_box = this.Prompt_Label + " = (#0#)" + this.Prompt_Selected_values;
                }
                else if (this.Prompt_DefaultValues != null && this.Prompt_DefaultValues.Count() > 0)
                {
                    // This branch writes the defaults into Prompt_Selected_values, so later calls,
                    // and GetPromptValueString, treat them as the user's selection. An item that
                    // is not a simpleParmValueItem throws, and the outer catch handles it.
                    foreach (var mycol in this.Prompt_DefaultValues)
                    {
                        Prompt_Selected_values = Prompt_Selected_values + ((simpleParmValueItem)mycol).display + "#_#";
                    }
                    if (Prompt_Selected_values.EndsWith("#_#"))
                    {
                        Prompt_Selected_values = Prompt_Selected_values.Substring(0, Prompt_Selected_values.Length - 3);
                    }
                    display_box = this.Prompt_Label + " = (#0#)" + this.Prompt_Selected_values;
                }
                else
                {
                    if (this.Prompt_Data != null && this.Prompt_Data.Count() > 0)
                    {
                        try
                        {
                            // A first item that is null or not a simpleParmValueItem throws, and
                            // the inner catch falls back to the selection string, which is blank
                            // here. Unlike the defaults branch, this one does not change
                            // Prompt_Selected_values.
                            display_box = this.Prompt_Label + " = (#0#)" + ((simpleParmValueItem)this.Prompt_Data.FirstOrDefault()).display;
                        }
                        catch
                        {
                            display_box = this.Prompt_Label + " = (#0#)" + this.Prompt_Selected_values;
                        }
                    }
                    else
                    {
                        display_box = this.Prompt_Label + " = (#0#)" + this.Prompt_Selected_values;
                    }
                }
            }
            catch (SoapException SoapEx)
            {
                // Each log write has its own try, so a failure while logging cannot escape and the
                // method still returns display_box.
                var mysoapexception = new SoapExceptionHelper(SoapEx);
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(SoapEx));
                }
                catch
                {
                }
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Fatal, mysoapexception.ToString());
                }
                catch
                {
                }
            }
            catch (Exception Ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(Ex);
            }
            return display_box;
        }

        /// <summary>
        /// Builds "&amp;p_" + label + "&lt;selectChoices&gt;" with one selectOption per Prompt_Data
        /// item whose display value is selected, then closes the element. Example: label "Region",
        /// an item with use "N" and display "North", and selection "North" give
        /// "&amp;p_Region&lt;selectChoices&gt;&lt;selectOption useValue=\"N\"
        /// displayValue=\"North\"/&gt;&lt;/selectChoices&gt;". With no selection, the result is the
        /// empty string.
        /// </summary>
        public string GetPromptValueString()
        {
            string value_string = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(this.Prompt_Selected_values.Trim()))
                {
                    // RemoveEmptyEntries drops the empty piece that a leading or doubled separator
                    // would produce.
                    string[] _Prompt_Selected_values = this.Prompt_Selected_values.Split(new string[] { "#_#" }, StringSplitOptions.RemoveEmptyEntries);
                    value_string = "&p_" + this.Prompt_Label + "<selectChoices>";
                    // The loop runs over Prompt_Data, not over the selection, so output order
                    // follows Prompt_Data and selected values missing from it produce nothing. A
                    // display value that appears twice in Prompt_Data produces two options.
                    foreach (var mycol in this.Prompt_Data)
                    {
                        // The match is exact and case-sensitive against the trimmed display value;
                        // the split selection strings are not trimmed. A null display value or a
                        // non-simple item throws and is logged below.
                        if (_Prompt_Selected_values.Contains(((simpleParmValueItem)mycol).display.ToString().Trim()))
                        {

                            // Values are XML-escaped first and then URL-encoded, so "A&B" becomes
                            // "A&amp;B" and then "A%26amp%3bB".
                            value_string = value_string + "<selectOption useValue=\"" + System.Web.HttpUtility.UrlEncode(System.Security.SecurityElement.Escape(((simpleParmValueItem)mycol).use.ToString())) + "\" displayValue=\"" + System.Web.HttpUtility.UrlEncode(System.Security.SecurityElement.Escape(((simpleParmValueItem)mycol).display.ToString())) + "\"/>";

                        }
                    }
                    value_string = value_string + "</selectChoices>";
                }
            }
            catch (SoapException SoapEx)
            {
                var mysoapexception = new SoapExceptionHelper(SoapEx);
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(SoapEx));
                }
                catch
                {
                }
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Fatal, mysoapexception.ToString());
                }
                catch
                {
                }
            }
            catch (Exception Ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(Ex);
            }
            return value_string;
        }

        #endregion

    }

    /// <summary>
    /// An observable list of prompt models that can be serialized the same way as a single model.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(simpleParmValueItem))]
    public class CognosPromptModelCollection : ObservableCollection<CognosPromptModel>
    {
        #region Public Constructors
        public CognosPromptModelCollection()
        {
        }

        /// <summary>
        /// Starts the collection with the given model as its only element.
        /// </summary>
        public CognosPromptModelCollection(CognosPromptModel model)
        {
            this.Add(model);
        }
        #endregion

        /// <summary>
        /// Appends the models of another collection in their order. Passing this same collection
        /// throws, because adding to an ObservableCollection while enumerating it is not allowed.
        /// </summary>
        public void Add(CognosPromptModelCollection collection)
        {
            foreach (CognosPromptModel model in collection)
            {
                this.Add(model);
            }
        }

        ///<summary>
        ///This Function is to convert CognosPromptModelCollection to DataTable Object.
        ///</summary>
        public DataTable CognosPromptModelCollectionToDataTable()
        {
            #region Define Variables
            // Columns created this way hold strings, so the enum and bool values set below are
            // stored as their text. Prompt_Label_URL and Prompt_Selected_values get no column.
            DataTable PromptModelDataTable = new DataTable();
            PromptModelDataTable.Columns.Add(new DataColumn("Id"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Label"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Type"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_DefaultValues"));
            PromptModelDataTable.Columns.Add(new DataColumn("Type"));
            PromptModelDataTable.Columns.Add(new DataColumn("Type_Specified"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Type_FieldSpecified"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Data"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Data_List"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Caption"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Capabilities"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_Query"));
            PromptModelDataTable.Columns.Add(new DataColumn("Prompt_useValueExpression"));
            // A single variable is reused for each model's row.
            DataRow dr = null;
            #endregion

            #region Insert Data into Datatable Object
            // Each model gets its own try, so one failure only drops that model's row and the loop
            // moves on to the next one.
            foreach (CognosPromptModel pmodel in this)
            {
                try
                {
                    dr = PromptModelDataTable.NewRow();
                    dr["Id"] = pmodel.Id;
                    dr["Prompt_Label"] = pmodel.Prompt_Label;
                    dr["Prompt_Type"] = pmodel.Prompt_Type;
                    dr["Type"] = pmodel.Type;
                    dr["Prompt_Query"] = pmodel.Prompt_Query;
                    dr["Type_Specified"] = pmodel.Type_Specified;
                    dr["Prompt_Type_FieldSpecified"] = pmodel.Prompt_Type_FieldSpecified;
                    if (pmodel.Prompt_DefaultValues != null)
                    {
                        // Array and object properties are stored as the string that
                        // XmlHelper.Serialize returns for them.
                        dr["Prompt_DefaultValues"] = XmlHelper.Serialize(pmodel.Prompt_DefaultValues);
                    }
                    else
                    {
                        dr["Prompt_DefaultValues"] = string.Empty;
                    }

                    if (pmodel.Prompt_Data != null)
                    {
                        dr["Prompt_Data"] = XmlHelper.Serialize(pmodel.Prompt_Data);
                    }
                    else
                    {
                        dr["Prompt_Data"] = string.Empty;

                    }

                    if (pmodel.Prompt_Data_List != null)
                    {
                        // The list is serialized here even though the model's own XML
                        // serialization ignores it.
                        dr["Prompt_Data_List"] = XmlHelper.Serialize(pmodel.Prompt_Data_List);
                    }
                    else
                    {
                        dr["Prompt_Data_List"] = string.Empty;
                    }

                    if (pmodel.Prompt_Caption != null)
                    {
                        dr["Prompt_Caption"] = XmlHelper.Serialize(pmodel.Prompt_Caption);
                    }
                    else
                    {
                        dr["Prompt_Caption"] = string.Empty;
                    }
                    if (pmodel.Prompt_Capabilities != null)
                    {
                        dr["Prompt_Capabilities"] = XmlHelper.Serialize(pmodel.Prompt_Capabilities);
                    }
                    else
                    {
                        dr["Prompt_Capabilities"] = string.Empty;
                    }
                    if (pmodel.Prompt_useValueExpression != null)
                    {
                        dr["Prompt_useValueExpression"] = XmlHelper.Serialize(pmodel.Prompt_useValueExpression);
                    }
                    else
                    {
                        dr["Prompt_useValueExpression"] = string.Empty;
                    }
                    // A row is only added after every column was filled, so an exception above
                    // leaves this model out of the table.
                    PromptModelDataTable.Rows.Add(dr);
                    #endregion
                }
                catch (SoapException SoapEx)
                {
                    // Logging failures are swallowed, so the loop always continues with the next
                    // model.
                    var mysoapexception = new SoapExceptionHelper(SoapEx);
                    try
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(SoapEx));
                    }
                    catch
                    {
                    }
                    try
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Fatal, mysoapexception.ToString());
                    }
                    catch
                    {
                    }
                }
                catch (Exception Ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(Ex);
                }
            }
            // The table can have fewer rows than the collection has models when some rows failed.
            return PromptModelDataTable;
        }
    }
}
