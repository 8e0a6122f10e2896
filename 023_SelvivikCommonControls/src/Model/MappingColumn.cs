using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// One column of a compare mapping: its name in the data, the work-table name it gets
    /// (Column_Name_Mod), its data type, whether it joins the two sides and the variance allowed.
    /// </summary>
    public class MappingColumn : ViewModelBase
    {
        private bool _is_Join;
        private bool _is_Mapped;
        private bool _isMapped;
        private bool _isMappedApplyJoin;
        private int _var_Percentage;

        public string Column_Name { get; set; }
        public string Column_Name_Mod { get; set; }
        public string DataType { get; set; }
        public string Column_Format { get; set; }
        public MAPPING_TYPE Column_DataTypes { get; set; }
        public int Col_Index { get; set; }
        public bool Has_Rule { get; set; }

        /// <summary>The name lists show; the column's own name.</summary>
        public string DisplayName { get { return Column_Name; } }

        /// <summary>A column compared with a variance allowance rather than exactly.</summary>
        public bool Variant { get { return Var_Percentage != 0; } }

        /// <summary>The repository's data-type mappings the column's type is looked up in.</summary>
        public MAPPING_TYPECollection Column_DataTypeCollection { get { return TreeModelData.Instance.Mapping_collection; } }

        public bool Is_Join
        {
            get { return _is_Join; }
            set { _is_Join = value; OnPropertyChanged(() => Is_Join); }
        }

        public bool Is_Mapped
        {
            get { return _is_Mapped; }
            set { _is_Mapped = value; OnPropertyChanged(() => Is_Mapped); }
        }

        public bool IsMapped
        {
            get { return _isMapped; }
            set { _isMapped = value; OnPropertyChanged(() => IsMapped); }
        }

        public bool IsMappedApplyJoin
        {
            get { return _isMappedApplyJoin; }
            set { _isMappedApplyJoin = value; OnPropertyChanged(() => IsMappedApplyJoin); }
        }

        public int Var_Percentage
        {
            get { return _var_Percentage; }
            set { _var_Percentage = value; OnPropertyChanged(() => Var_Percentage); OnPropertyChanged(() => Variant); }
        }

        public MappingColumn Clone()
        {
            return (MappingColumn)MemberwiseClone();
        }

        /// <summary>Same column: same name, type, format, join flag and variance.</summary>
        public bool CompareTo(MappingColumn other)
        {
            return other != null && Column_Name == other.Column_Name && DataType == other.DataType
                && Column_Format == other.Column_Format && Is_Join == other.Is_Join && Var_Percentage == other.Var_Percentage;
        }

        /// <summary>
        /// A work-table name for ColumnName unique within ColumnsList: special characters become
        /// "_", a keyword gets the list size plus one appended, the name gets "C_" in front and is
        /// capped at 23 characters; while it clashes, "C_" gives way to "CR_".
        /// </summary>
        public string GetUpdatedColumn(string ColumnName, List<string> ColumnsList)
        {
            int count = ColumnsList.Count + 1;
            ColumnName = ColumnName.Replace("\"", "");
            foreach (string c in new[] { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", "/", "?", "-", "+", "=", " ", "{", "}", "[", "]", "," })
                ColumnName = ColumnName.Replace(c, "_");
            ColumnName = Regex.Replace(Regex.Replace(ColumnName, @"\p{Z}", "_"), @"_+", "_");
            if (TreeModelData.Instance.Keywords_collection.Select(r => r.Keyword_Value.ToString().Trim()).Contains(ColumnName))
                ColumnName += "_" + count;
            ColumnName = Cap("C_" + ColumnName.Trim('_'));
            while (ColumnsList.Contains(ColumnName))
            {
                ColumnName = ColumnName.Trim('_');
                if (ColumnName.Trim().StartsWith("C_"))
                    ColumnName = ColumnName.Substring(2);
                ColumnName = Cap("CR_" + ColumnName);
            }
            return ColumnName;
        }

        private static string Cap(string name)
        {
            return name.Length > 23 ? name.Substring(0, 23).Trim('_') : name;
        }
    }
}
