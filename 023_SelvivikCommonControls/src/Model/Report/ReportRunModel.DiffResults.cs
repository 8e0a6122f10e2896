/*
 * Builds a text summary of how two filter values differ and holds bindable results of comparing a
 * source table with a target table. The diff method picks a filter kind from a string label, casts
 * both values to that kind, reads the source's public properties by reflection and writes one
 * "was/is" line for each property whose values differ. Every property setter stores its backing
 * field and then raises a change notification through OnPropertyChanged. The total difference
 * count is recomputed from three other counts each time it is read.
 */
using Selvivik.Entities;
using System;
using System.Text;

namespace Selvivik.CommonControls.Model.Report
{
	public partial class ReportRunModel : SelvivikViewModelBase
	{
        /// <summary>
        /// Returns an empty string when filtertype matches none of the four labels or when source
        /// is not of the matching type, because srcValue then stays null. For example, if property
        /// P is 1 on source and 2 on target, the result is "value P was: 1; is: 2" followed by a
        /// newline.
        /// </summary>
        private string ObjectDifferences(IFilterValue source, IFilterValue target, string filtertype)
        {
            StringBuilder sb = new StringBuilder("");
            // Declared dynamic so that member access and GetType resolve against the runtime type
            // of whichever cast succeeds.
            dynamic srcValue = null;
            dynamic targetValue = null;
            // The label match is an exact, case-sensitive string comparison, and any other label
            // leaves both values null.
            switch (filtertype)
            {
                case "categorical":
                    {
                        // The as cast yields null instead of throwing on a type mismatch, so a
                        // null target makes each non-null source property be reported as changed
                        // against "null".
                        srcValue = source as CategoricalFilterValue;
                        targetValue = target as CategoricalFilterValue;
                        break;
                    }
                case "quantitative":
                    {
                        srcValue = source as QuantitativeFilterValue;
                        targetValue = target as QuantitativeFilterValue;
                        break;
                    }
                case "heirarchichal":
                    {
                        srcValue = source as HierarchicalFilterValue;
                        targetValue = target as HierarchicalFilterValue;
                        break;
                    }
                case "relativedate":
                    {
                        srcValue = source as RelativeDateFilterValue;
                        targetValue = target as RelativeDateFilterValue;
                        break;
                    }
            }
            if (srcValue != null)
            {
                // GetType gives the concrete runtime type, so properties declared on subclasses
                // are compared as well.
                foreach (var property in srcValue.GetType().GetProperties())
                {
                    object srcProp = property.GetValue(srcValue, null);
                    // The target is read only when it is an instance of the property's declaring
                    // type, so GetValue is never called on an incompatible object; otherwise the
                    // target side counts as null.
                    object targetProp = (targetValue != null && property.DeclaringType.IsInstanceOfType(targetValue)) ? property.GetValue(targetValue, null) : null;
                    // This compares the property values read above, and the line shows each
                    // property value's ToString.
                    if (!Object.Equals(srcProp, targetProp))
                    {
                        // Null values become the literal text "null", so both sides of the line
                        // always have something to print.
                        dynamic x = srcProp == null ? "null" : srcProp.ToString();

                        dynamic y = targetProp == null ? "null" : targetProp.ToString();
                        sb.AppendLine("value " + property.Name + " was: " + x + "; is: " + y);
                    }

                }

            }
            return sb.ToString();
        }

        #region Properties

        public string Source_Table_Name
        {
            get
            {
                // A null field is replaced by string.Empty and stored, so bindings never receive
                // null; this replacement does not raise OnPropertyChanged.
                if (String.IsNullOrEmpty(_src_table_name)) { _src_table_name = string.Empty; }
                return _src_table_name;
            }
            set
            {
                _src_table_name = value;
                OnPropertyChanged(() => Source_Table_Name);
            }
        }
        public string Target_Table_Name
        {
            get
            {
                if (String.IsNullOrEmpty(_trg_table_name)) { _trg_table_name = string.Empty; }
                return _trg_table_name;
            }
            set
            {
                _trg_table_name = value;
                OnPropertyChanged(() => Target_Table_Name);
            }
        }

        /// <summary>
        /// The source-only, target-only and key-difference categories each have a status, a count
        /// and a text data property, all following the same store-then-notify pattern.
        /// </summary>
        public EStatus ONLY_IN_SRC_STATUS
        {
            get
            {
                return _ONLY_IN_SRC_STATUS;
            }
            set
            {
                _ONLY_IN_SRC_STATUS = value;
                OnPropertyChanged(() => ONLY_IN_SRC_STATUS);
            }
        }

        public int ONLY_IN_SRC_Count
        {
            get
            {
                return _ONLY_IN_SRC_Count;
            }
            set
            {
                _ONLY_IN_SRC_Count = value;
                OnPropertyChanged(() => ONLY_IN_SRC_Count);
            }
        }

        public string ONLY_IN_SRC_Data
        {
            get
            {
                return _ONLY_IN_SRC_Data;
            }
            set
            {
                _ONLY_IN_SRC_Data = value;
                OnPropertyChanged(() => ONLY_IN_SRC_Data);
            }
        }

        public EStatus ONLY_IN_TGT_STATUS
        {
            get
            {
                return _ONLY_IN_TGT_STATUS;
            }
            set
            {
                _ONLY_IN_TGT_STATUS = value;
                OnPropertyChanged(() => ONLY_IN_TGT_STATUS);
            }
        }

        public int ONLY_IN_TGT_Count
        {
            get
            {
                return _ONLY_IN_TGT_Count;
            }
            set
            {
                _ONLY_IN_TGT_Count = value;
                OnPropertyChanged(() => ONLY_IN_TGT_Count);
            }
        }

        public string ONLY_IN_TGT_Data
        {
            get
            {
                return _ONLY_IN_TGT_Data;
            }
            set
            {
                _ONLY_IN_TGT_Data = value;
                OnPropertyChanged(() => ONLY_IN_TGT_Data);
            }
        }

        public int DATA_DIFF_Count
        {
            get
            {
                // Derived on each read, so a value set through the setter is lost on the next get;
                // for example, counts 3, 2 and 5 give 10. Changes to the three summands do not
                // raise a notification for this property.
                _DATA_DIFF_Count = ONLY_IN_SRC_Count + ONLY_IN_TGT_Count + KEY_DATA_DIFF_Count;
                return _DATA_DIFF_Count;
            }
            set
            {
                _DATA_DIFF_Count = value;
                OnPropertyChanged(() => DATA_DIFF_Count);
            }
        }

        public EStatus KEY_DATA_DIFF_STATUS
        {
            get
            {
                return _KEY_DATA_DIFF_STATUS;
            }
            set
            {
                _KEY_DATA_DIFF_STATUS = value;
                OnPropertyChanged(() => KEY_DATA_DIFF_STATUS);
            }
        }

        /// <summary>
        /// One of the three summands in DATA_DIFF_Count.
        /// </summary>
        public int KEY_DATA_DIFF_Count
        {
            get
            {
                return _KEY_DATA_DIFF_Count;
            }
            set
            {
                _KEY_DATA_DIFF_Count = value;
                OnPropertyChanged(() => KEY_DATA_DIFF_Count);
            }
        }

        public string KEY_DATA_DIFF_Data
        {
            get
            {
                return _KEY_DATA_DIFF_Data;
            }
            set
            {
                _KEY_DATA_DIFF_Data = value;
                OnPropertyChanged(() => KEY_DATA_DIFF_Data);
            }
        }


        public EStatus MATCHED_VAL_STATUS
        {
            get
            {
                return _MATCHED_VAL_STATUS;
            }
            set
            {
                _MATCHED_VAL_STATUS = value;
                OnPropertyChanged(() => MATCHED_VAL_STATUS);

            }
        }

        /// <summary>
        /// This count is not part of DATA_DIFF_Count, and the matched category has no text data
        /// property here.
        /// </summary>
        public int MATCHED_VAL_Count
        {
            get
            {
                return _MATCHED_VAL_Count;
            }
            set
            {
                _MATCHED_VAL_Count = value;
                OnPropertyChanged(() => MATCHED_VAL_Count);
            }
        }
        #endregion
    }
}
