/*
 * Defines a bindable model for one report prompt and an observable collection of such models. Each
 * public property stores its value in a private backing property and raises OnPropertyChanged when
 * set. Most string getters turn a null backing value into an empty string. Two read-only
 * properties build text for a URL: one from the label, and one from the default or previous prompt
 * values, which also rewrites Prompt_Type while it is read. The collection can merge another
 * collection and flatten its models into a DataTable, serializing the value arrays to XML.
 */
using System;
using Selvivik.Entities;
using System.Collections.ObjectModel;
using BusinessObjects.DSWS.ReportEngine;
using Selvivik.Common;
using System.Xml.Serialization;
using Selvivik.Common.Helper;

namespace Selvivik.Data
{
    /// <summary>
    /// Holds one prompt's label, types, default, previous and current values, selectable items and
    /// required flag. XmlInclude lets XML serialization recognise the sappromptitem entries held in
    /// Prompt_Data_List.
    /// </summary>
    [Serializable]
    [XmlInclude (typeof(sappromptitem))]
    public class SAPPromptModel : SelvivikViewModelBase
    {
        /// <summary>
        /// The backing values are auto-properties rather than fields. The getter below replaces
        /// null with String.Empty and stores it, so Id never returns null.
        /// </summary>
        private string _id { get; set; }
        public string Id
        {
            get
            {
                if (String.IsNullOrEmpty(_id))
                    _id = String.Empty;
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        private string _Prompt_Label { get; set; }
        public string Prompt_Label
        {
            get
            {
                if (String.IsNullOrEmpty(_Prompt_Label))
                    _Prompt_Label = String.Empty;
                return _Prompt_Label;
            }
            set
            {
                _Prompt_Label = value;
                OnPropertyChanged(() => Prompt_Label);
            }
        }

        private string _Prompt_Label_URL { get; set; }
        /// <summary>
        /// Rebuilt on every read from Prompt_Label, which has no setter: the label is trimmed, each
        /// space becomes '+', and then one trailing '+' is dropped. For example "  Start Date "
        /// becomes "Start Date" and then "Start+Date". A label "Qty +" becomes "Qty++" and then
        /// "Qty+".
        /// </summary>
        public string Prompt_Label_URL
        {
            get
            {
                if (String.IsNullOrEmpty(_Prompt_Label_URL))
                    _Prompt_Label_URL = String.Empty;

                // Prompt_Label never returns null, so Trim always runs on at least an empty
                // string.
                _Prompt_Label_URL = Prompt_Label.Trim().Replace(" ", "+");

                if (_Prompt_Label_URL.EndsWith("+"))
                    _Prompt_Label_URL = _Prompt_Label_URL.Substring(0, _Prompt_Label_URL.Length - 1);

                return _Prompt_Label_URL;
            }
        }

        private SAPPromptType _Prompt_Type { get; set; }
        /// <summary>
        /// Besides its own setter, this value is changed whenever Prompt_DefaultValues_URL is read,
        /// which may set IsM or IsR.
        /// </summary>
        public SAPPromptType Prompt_Type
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

        private SAPPromptType _CrystalPrompt_Type { get; set; }
        public SAPPromptType CrystalPrompt_Type
        {
            get
            {
                return _CrystalPrompt_Type;
            }
            set
            {
                _CrystalPrompt_Type = value;
                OnPropertyChanged(() => CrystalPrompt_Type);
            }
        }

        private SAPCrystalAttributeType _CrystalPromptValue_Type { get; set; }
        public SAPCrystalAttributeType CrystalPromptValue_Type
        {
            get
            {
                return _CrystalPromptValue_Type;
            }
            set
            {
                _CrystalPromptValue_Type = value;
                OnPropertyChanged(() => CrystalPromptValue_Type);
            }
        }

        private PromptValue[] _Prompt_DefaultValues { get; set; }
        /// <summary>
        /// Prompt_DefaultValues_URL reads these values first and falls back to
        /// Prompt_PreviousValues only when this array is null.
        /// </summary>
        public PromptValue[] Prompt_DefaultValues
        {
            get
            {
                return _Prompt_DefaultValues;
            }
            set
            {
                _Prompt_DefaultValues = value;
                OnPropertyChanged(() => Prompt_DefaultValues);
            }
        }

        private sappromptitemCollection _Prompt_Data_List { get; set; }
        public sappromptitemCollection Prompt_Data_List
        {
            get
            {
                // Created on first read, so callers can add items without a null check. Assigning
                // null makes the next read create a fresh empty collection.
                if (_Prompt_Data_List == null)
                    _Prompt_Data_List = new sappromptitemCollection();

                return _Prompt_Data_List;
            }
            set
            {
                _Prompt_Data_List = value;
                OnPropertyChanged(() => Prompt_Data_List);
            }
        }

        private string _Prompt_DefaultValues_REST { get; set; }
        public string Prompt_DefaultValues_REST
        {
            get
            {
                if (String.IsNullOrEmpty(_Prompt_DefaultValues_REST))
                    _Prompt_DefaultValues_REST = String.Empty;
                return _Prompt_DefaultValues_REST;
            }
            set
            {
                _Prompt_DefaultValues_REST = value;
                OnPropertyChanged(() => Prompt_DefaultValues_REST);
            }
        }

        private bool _Is_Required { get; set; }
        public bool Is_Required
        {
            get
            {
                return _Is_Required;
            }
            set
            {
                _Is_Required = value;
                OnPropertyChanged(() => Is_Required);
            }
        }

        private string _CrystalPrompt_DefaultValues { get; set; }
        public string CrystalPrompt_DefaultValues
        {
            get
            {
                if (String.IsNullOrEmpty(_CrystalPrompt_DefaultValues))
                    _CrystalPrompt_DefaultValues = String.Empty;
                return _CrystalPrompt_DefaultValues;
            }
            set
            {
                _CrystalPrompt_DefaultValues = value;
                OnPropertyChanged(() => CrystalPrompt_DefaultValues);
            }
        }

        private string _CrystalPrompt_CurrentValues { get; set; }
        public string CrystalPrompt_CurrentValues
        {
            get
            {
                if (String.IsNullOrEmpty(_CrystalPrompt_CurrentValues))
                    _CrystalPrompt_CurrentValues = String.Empty;
                return _CrystalPrompt_CurrentValues;
            }
            set
            {
                _CrystalPrompt_CurrentValues = value;
                OnPropertyChanged(() => CrystalPrompt_CurrentValues);
            }
        }

        private string _Prompt_DefaultValues_URL { get; set; }
        /// <summary>
        /// Builds a text list from Prompt_DefaultValues, or from Prompt_PreviousValues when the
        /// defaults are null, and recomputes it on every read. Discrete values are each followed by
        /// " #_# ", while a range is written as "start .. end" with no separator after it. Because
        /// reading this property can change Prompt_Type, a read can also raise a property change
        /// notification.
        /// </summary>
        public string Prompt_DefaultValues_URL
        {
            get
            {
                if (String.IsNullOrEmpty(_Prompt_DefaultValues_URL))
                    _Prompt_DefaultValues_URL = String.Empty;

                // Each read starts from an empty string, so values are never appended to the
                // previous result.
                _Prompt_DefaultValues_URL = String.Empty;

                // && binds tighter than ||, so IsM is set when either array holds more than one
                // value, even if only the defaults are used below. Any range found later overrides
                // it with IsR.
                if(Prompt_DefaultValues != null && Prompt_DefaultValues.Length > 1 || Prompt_PreviousValues != null && Prompt_PreviousValues.Length > 1)
	                Prompt_Type= SAPPromptType.IsM;

                if (Prompt_DefaultValues != null)
                {
                    foreach (PromptValue item in Prompt_DefaultValues)
                    {
                        // Types are compared exactly, so items of any other PromptValue type,
                        // subclasses included, add nothing.
                        if (item.GetType() == typeof(DiscretePromptValue))
                            _Prompt_DefaultValues_URL = _Prompt_DefaultValues_URL + ((DiscretePromptValue)item).Value + " #_# ";
                        else if (item.GetType() == typeof(RangePromptValue))
                        {
                            _Prompt_DefaultValues_URL = _Prompt_DefaultValues_URL + ((RangePromptValue)item).StartValue + " .. " + ((RangePromptValue)item).EndValue;
                            // Any range item sets IsR, replacing an IsM set above.
                            Prompt_Type = SAPPromptType.IsR;
                        }
                    }
                }
                else if (Prompt_PreviousValues != null)
                {
                    // Previous values are used only when Prompt_DefaultValues is null. An empty
                    // defaults array gives an empty result without looking here.
                    foreach (PromptValue item in Prompt_PreviousValues)
                    {
                        if (item.GetType() == typeof(DiscretePromptValue))
                            _Prompt_DefaultValues_URL = _Prompt_DefaultValues_URL + ((DiscretePromptValue)item).Value + " #_# ";
                        else if (item.GetType() == typeof(RangePromptValue))
                        {
                            _Prompt_DefaultValues_URL = _Prompt_DefaultValues_URL + ((RangePromptValue)item).StartValue + " .. " + ((RangePromptValue)item).EndValue;
                            Prompt_Type = SAPPromptType.IsR;
                        }
                    }
                }
                // Trimming removes the trailing space, so the text ends in "#_#", and cutting
                // those three characters leaves the space before them. For discrete values A and
                // B: "A #_# B #_# " becomes "A #_# B #_#" and then "A #_# B ".
                _Prompt_DefaultValues_URL = _Prompt_DefaultValues_URL.Trim();
                if (_Prompt_DefaultValues_URL.EndsWith("#_#"))
                    _Prompt_DefaultValues_URL = _Prompt_DefaultValues_URL.Substring(0, _Prompt_DefaultValues_URL.Length - 3);

                return _Prompt_DefaultValues_URL;
            }
        }

        private PromptValue[] _Prompt_PreviousValues { get; set; }
        public PromptValue[] Prompt_PreviousValues
        {
            get
            {
                return _Prompt_PreviousValues;
            }
            set
            {
                _Prompt_PreviousValues = value;
                OnPropertyChanged(() => Prompt_PreviousValues);
            }
        }

        private PromptValue[] _Prompt_Data { get; set; }
        /// <summary>
        /// Serialized into the Prompt_Data column of the DataTable. It is not read by either URL
        /// builder.
        /// </summary>
        public PromptValue[] Prompt_Data
        {
            get
            {
                return _Prompt_Data;
            }
            set
            {
                _Prompt_Data = value;
                OnPropertyChanged(() => Prompt_Data);
            }
        }

        private string _Prompt_PreviousValues_REST { get; set; }
        public string Prompt_PreviousValues_REST
        {
            get
            {
                if (String.IsNullOrEmpty(_Prompt_PreviousValues_REST))
                    _Prompt_PreviousValues_REST = String.Empty;

                return _Prompt_PreviousValues_REST;
            }
            set
            {
                _Prompt_PreviousValues_REST = value;
                OnPropertyChanged(() => Prompt_PreviousValues_REST);
            }
        }

    }

    /// <summary>
    /// Observable list of prompt models, so bound views are notified of additions and removals.
    /// </summary>
    [Serializable]
    [XmlInclude (typeof(sappromptitem))]
    public class SAPPromptModelCollection : ObservableCollection<SAPPromptModel>
    {
        public SAPPromptModelCollection()
        { }

        /// <summary>
        /// Starts the collection with the single given model.
        /// </summary>
        public SAPPromptModelCollection(SAPPromptModel model)
        {
            Add(model);
        }

        /// <summary>
        /// Appends each model of another collection in order, raising one change notification per
        /// item. Duplicates are kept.
        /// </summary>
        public void Add(SAPPromptModelCollection collection)
        {
            foreach (SAPPromptModel item in collection)
                Add(item);
        }

        /// <summary>
        /// Produces one row per model with six columns; untyped DataColumns hold strings. Id, label
        /// and Prompt_Type are copied directly. Each value array is XML-serialized through
        /// XmlHelper, or stored as an empty string when it is null. Other properties, such as the
        /// URL texts and the Crystal fields, are not included. An empty collection gives a table
        /// with the columns and no rows.
        /// </summary>
        public System.Data.DataTable SAPPromptModelCollectionToDataTable()
        {
            System.Data.DataTable dt_prompts = new System.Data.DataTable();
            dt_prompts.Columns.Add(new System.Data.DataColumn("Id"));
            dt_prompts.Columns.Add(new System.Data.DataColumn("Prompt_Label"));
            dt_prompts.Columns.Add(new System.Data.DataColumn("Prompt_Type"));
            dt_prompts.Columns.Add(new System.Data.DataColumn("Prompt_DefaultValues"));
            dt_prompts.Columns.Add(new System.Data.DataColumn("Prompt_PreviousValues"));
            dt_prompts.Columns.Add(new System.Data.DataColumn("Prompt_Data"));

            System.Data.DataRow dr = null;
            foreach (SAPPromptModel item in this)
            {
                // A failure on one model is logged and that model's row is dropped, because the
                // row is added only after every cell is filled. The loop then continues with the
                // next model.
                try
                {
                    dr = dt_prompts.NewRow();
                    dr["Id"] = item.Id;
                    dr["Prompt_Label"] = item.Prompt_Label;
                    dr["Prompt_Type"] = item.Prompt_Type;
                    if (item.Prompt_DefaultValues != null)
                        dr["Prompt_DefaultValues"] = XmlHelper.Serialize(item.Prompt_DefaultValues);
                    else
                        dr["Prompt_DefaultValues"] = string.Empty;

                    if (item.Prompt_PreviousValues != null)
                        dr["Prompt_PreviousValues"] = XmlHelper.Serialize(item.Prompt_PreviousValues);
                    else
                        dr["Prompt_PreviousValues"] = string.Empty;

                    if (item.Prompt_Data != null)
                        dr["Prompt_Data"] = XmlHelper.Serialize(item.Prompt_Data);
                    else
                        dr["Prompt_Data"] = string.Empty;

                    dt_prompts.Rows.Add(dr);
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }

            return dt_prompts;
        }
    }
}
