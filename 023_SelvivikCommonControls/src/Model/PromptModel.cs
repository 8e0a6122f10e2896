using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// The kind of a dashboard prompt (the xsi:type of its saw:prompt element, lower case).
    /// </summary>
    public enum PromptType
    {
        columnfilterprompt,
        variableprompt,
        currencyprompt,
        imageprompt
    }

    /// <summary>The control a prompt shows (xsi:type of saw:promptUIControl, lower case).</summary>
    public enum PromptUIControl
    {
        none,
        dropdown,
        choicelist,
        checkboxes,
        radiobuttons,
        listbox,
        edit,
        textfield,
        slider,
        calendar
    }

    /// <summary>Where a prompt's choices come from (xsi:type of saw:promptSource, lower case).</summary>
    public enum PromptSourceType
    {
        none,
        sqlpromptsource,
        imagemap,
        specificchoices,
        allchoices
    }

    /// <summary>The operator of a prompt (op of saw:promptOperator, upper case).</summary>
    public enum PromptOperator
    {
        NONE,
        IN,
        NOTIN,
        EQUAL,
        NOTEQUAL,
        BETWEEN,
        LESS,
        GREATER,
        LESSOREQUAL,
        GREATEROREQUAL,
        LIKE,
        CONTAINS,
        BEGINSWITH,
        ENDSWITH
    }

    /// <summary>How a prompt's default values are given (type of saw:promptDefaultValues, lower case).</summary>
    public enum PromptDefaultValueType
    {
        none,
        specificvalue,
        sqlexpression,
        variable,
        allchoices
    }

    /// <summary>
    /// A prompt of a dashboard page as read from the page's XML, with the query that lists its
    /// values and, once that query ran, the values (Prompt_Data).
    /// </summary>
    [Serializable]
    public class PromptModel : SelvivikViewModelBase
    {
        private string _prompt_SubjectArea = string.Empty;
        private string _prompt_Expression_Code = string.Empty;
        private string _prompt_Expression_Display = string.Empty;
        private string _prompt_Source = string.Empty;
        private string _prompt_DefaultValues = string.Empty;
        private string _prompt_Query = string.Empty;
        private DataSet _prompt_Data;

        public string Prompt_PageName { get; set; }
        public string Prompt_Label { get; set; }
        public string Prompt_For { get; set; }
        public string Prompt_Description { get; set; }
        public string Prompt_Scope { get; set; }
        public bool Prompt_Required { get; set; }
        public PromptType Prompt_Type { get; set; }
        public PromptOperator Prompt_Operator { get; set; }
        public PromptUIControl Prompt_UIControl { get; set; }
        public string Prompt_UIControl_Label { get; set; }
        public PromptSourceType Prompt_Source_Type { get; set; }
        public PromptDefaultValueType Prompt_DefaultValue_Type { get; set; }
        public bool Generate_Prompt_Data { get; set; }

        public string Prompt_SubjectArea
        {
            get { return _prompt_SubjectArea; }
            set { _prompt_SubjectArea = value ?? string.Empty; }
        }
        public string Prompt_Expression_Code
        {
            get { return _prompt_Expression_Code; }
            set { _prompt_Expression_Code = value ?? string.Empty; }
        }
        public string Prompt_Expression_Display
        {
            get { return _prompt_Expression_Display; }
            set { _prompt_Expression_Display = value ?? string.Empty; }
        }
        /// <summary>The source formula or image URL, or the listed choices joined by commas.</summary>
        public string Prompt_Source
        {
            get { return _prompt_Source; }
            set { _prompt_Source = value ?? string.Empty; }
        }
        /// <summary>The default values joined by commas.</summary>
        public string Prompt_DefaultValues
        {
            get { return _prompt_DefaultValues; }
            set { _prompt_DefaultValues = value ?? string.Empty; }
        }
        public string Prompt_Query
        {
            get { return _prompt_Query; }
            set { _prompt_Query = value ?? string.Empty; }
        }
        public DataSet Prompt_Data
        {
            get { return _prompt_Data ?? (_prompt_Data = new DataSet()); }
            set { _prompt_Data = value; OnPropertyChanged(() => Prompt_Data); }
        }

        /// <summary>The connection the prompt's query runs on; not saved with the prompt.</summary>
        [XmlIgnore]
        public BIModel BIModel { get; set; }

        /// <summary>Runs Prompt_Query and keeps up to rowsCount of its rows in Prompt_Data.</summary>
        public void ExecutePromptQuery(int rowsCount)
        {
            ExecutePromptQuery(Prompt_Query, rowsCount);
        }

        /// <summary>
        /// Runs a logical query on the prompt's connection and reads the returned rowset into
        /// Prompt_Data; errors of the server go to the caller.
        /// </summary>
        public void ExecutePromptQuery(string query, int rowsCount)
        {
            string rowset = BIServiceContext.Instance.ExecutePromptLogicalQuery(BIModel, query, rowsCount);
            DataSet data = new DataSet();
            if (!string.IsNullOrEmpty(rowset))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(rowset)))
                {
                    data.ReadXml(reader);
                }
            }
            Prompt_Data = data;
        }
    }

    /// <summary>The prompts of a dashboard page, saved with the page's benchmark as XML.</summary>
    public class PromptModelCollection : ObservableCollection<PromptModel>
    {
        public PromptModelCollection()
        {
        }

        public PromptModelCollection(PromptModel model)
        {
            Add(model);
        }

        public void Add(PromptModelCollection collection)
        {
            foreach (PromptModel model in collection)
            {
                Add(model);
            }
        }

        /// <summary>
        /// One row per prompt; the prompt's values go in as their XML, the other fields as text.
        /// A prompt that cannot be written is logged and left out.
        /// </summary>
        public DataTable PromptModelCollectionToDataTable()
        {
            DataTable table = new DataTable();
            string[] columns = { "Prompt_PageName", "Prompt_Label", "Prompt_Type", "Prompt_SubjectArea", "Prompt_Expression_Display", "Prompt_Expression_Code", "Prompt_Operator", "Prompt_UIControl", "Prompt_Source_Type", "Prompt_Source", "Prompt_DefaultValues", "Prompt_Required", "Prompt_Query", "Prompt_Data" };
            foreach (string column in columns)
            {
                table.Columns.Add(new DataColumn(column));
            }
            foreach (PromptModel model in this)
            {
                try
                {
                    table.Rows.Add(model.Prompt_PageName, model.Prompt_Label, model.Prompt_Type, model.Prompt_SubjectArea, model.Prompt_Expression_Display, model.Prompt_Expression_Code,
                        model.Prompt_Operator, model.Prompt_UIControl, model.Prompt_Source_Type, model.Prompt_Source, model.Prompt_DefaultValues, model.Prompt_Required, model.Prompt_Query,
                        model.Prompt_Data.Tables.Count > 0 ? XmlHelper.Serialize(model.Prompt_Data) : string.Empty);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return table;
        }
    }
}
