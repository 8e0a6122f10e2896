/*
 * Reshapes a pair of source and target DataTables so they can be compared side by side, and
 * defines a small summary record and a change-notifying collection of run models. The table work
 * runs in a fixed order: columns not on each side's insert list are dropped, surviving mapped
 * columns are rewritten as strings according to each mapping's data type and format, and then
 * every column is renamed through a lookup dictionary. Renaming comes last because the type
 * mappings address columns by the names they had when the tables were loaded. The collection type
 * only adds convenience constructors and a bulk Add on top of ObservableCollection.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {

        /// <summary>
        /// Mutates both tables in place and returns nothing; the same four steps (prune, convert,
        /// rename) are applied to the source side with the first mapping and first dictionary, and
        /// to the target side with the second ones, so the two halves never read each other's data.
        /// </summary>
        private void validateColumns(DataTable src_data_Table, DataTable trg_data_Table, MappingColumnCollection ColumnMapping_One , MappingColumnCollection ColumnMapping_Two, Dictionary<string,string> src_col_strings, Dictionary<string, string> trg_col_strings, string[] src_col_Insert_List, string[] trg_col_Insert_List, List<string> src_col_names, List<string> trg_col_names)
        {

           
            
            // Iterates the separately supplied name list rather than the table's own Columns
            // collection, so removing a column here does not disturb the enumeration; matching
            // ignores surrounding spaces on both sides, so " Amount" and "Amount " count as the
            // same name.
            foreach (string s in src_col_names) {
                if (!src_col_Insert_List.Select(r => r.Trim()).ToArray().Contains(s.Trim())) {
                    src_data_Table.Columns.Remove(s);
                }
            }

            // Same pruning rule for the target table, driven by the target name list and target
            // insert list.
            foreach (string s in trg_col_names) {
                if (!trg_col_Insert_List.Select(r => r.Trim()).ToArray().Contains(s.Trim())) {
                    trg_data_Table.Columns.Remove(s);
                }          
            }

            // Each mapping entry names one source column and says how its cells should be
            // rewritten; entries are handled in collection order, and a later entry for the same
            // column works on the already rewritten values.
            foreach (MappingColumn mc in ColumnMapping_One) {
                string col = mc.Column_Name;
                string t = mc.DataType;
                string formatr = mc.Column_Format;

                // The type is matched by exact, case-sensitive string, so a mapping type spelled
                // in any other way falls through to the default branch and leaves that column
                // untouched.
                switch (t)
                {
                    case "STRING":    
                        // The row list is materialised with ToList so ForEach can be used; each
                        // row is rewritten in place.
                        src_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                            if (a[col] != null)
                            {
                                try
                                {
                                    // Any exception while reading or storing the converted value
                                    // is swallowed, which leaves that cell as it was and lets the
                                    // remaining rows continue.
                                    a[col] = a[col].ToString();
                                }
                                catch { }
                            }
                            else {
                                try
                                {
                                    a[col] = "";
                                }
                                catch { }
                            }
                        });
                        break;
                    case "NUMBER":
                        // Numeric cells are parsed to double and written back as text, so
                        // comparisons later work on the formatted strings rather than on raw
                        // numbers.
                        src_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                            if (a[col] != null)
                            {
                                try
                                {
                                    double num = Convert.ToDouble(a[col]);
                                    // The literal NONE, in any letter case and with any
                                    // surrounding spaces, means "no custom format" and selects the
                                    // parameterless ToString instead.
                                    if (formatr.ToUpper().Trim() != "NONE")
                                    {
                                        a[col] = num.ToString(formatr.ToString()); 

                                    }
                                    else {
                                        a[col] = num.ToString();
                                    }
                                }
                                catch {
                                }
                            }
                        });
                        break;
                    // Handled exactly like NUMBER: parse to double, then format with the mapping's
                    // format string or the default text form.
                    case "DOUBLE":
                        src_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                            if (a[col] != null)
                            {
                                try
                                {
                                    double num = Convert.ToDouble(a[col]);
                                    if (formatr.ToUpper().Trim() != "NONE")
                                    {
                                        a[col] = num.ToString(formatr.ToString());

                                    }
                                    else
                                    {
                                        a[col] = num.ToString();
                                    }
                                }
                                catch { 
                                }
                            }
                        });
                        break;
                    case "DATETIME":
                        // Date cells are parsed with Convert.ToDateTime, so text input is read
                        // using the current culture's date rules before being re-emitted.
                        src_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                            if (a[col] != null)
                            {
                                try
                                {
                                  DateTime dt = Convert.ToDateTime(a[col]);
                                    if (formatr.ToUpper().Trim() != "NONE")
                                    {
                                        // With a format such as "yyyy-MM-dd" the cell becomes a
                                        // four-digit year, month and day joined by hyphens,
                                        // dropping any time part; unparseable values throw and the
                                        // cell is left unchanged.
                                        a[col] = dt.ToString(formatr.ToString());

                                    }
                                    else
                                    {
                                        a[col] = dt.ToString();
                                    }
                                }
                                catch { }
                                }
                        });
                        break;
                    // Unrecognised types iterate the rows but change nothing, so such columns keep
                    // whatever values and types they were loaded with.
                    default:
                        src_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => { });
                        break;
                }

            }
            // Applies the second mapping to the target table with the same type names, NONE
            // keyword and per-cell exception swallowing as the source pass.
            foreach (MappingColumn mc in ColumnMapping_Two)
            {
                string col = mc.Column_Name;
                string t = mc.DataType;
                string formatr = mc.Column_Format;


                switch (t)
                {
                    case "STRING":
                        trg_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                            if (a[col] != null)
                            {
                                try
                                {
                                    a[col] = a[col].ToString();
                                }
                                catch { }
                            }
                            else
                            {
                                try
                                {
                                    a[col] = "";
                                }
                                catch { }
                            }
                        });
                        break;
                    case "NUMBER":
                        if (formatr.ToUpper().Trim() != "NONE")
                        {
                            trg_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                                if (a[col] != null)
                                {
                                    try
                                    {
                                        double num = Convert.ToDouble(a[col]);
                                        if (formatr.ToUpper().Trim() != "NONE")
                                        {
                                            a[col] = num.ToString(formatr.ToString());

                                        }
                                        else
                                        {
                                            a[col] = num.ToString();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            });
                            break;
                        }
                        break;
                    case "DOUBLE":
                        if (formatr.ToUpper().Trim() != "NONE")
                        {
                            trg_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                                if (a[col] != null)
                                {
                                    try
                                    {
                                        double num = Convert.ToDouble(a[col]);
                                        if (formatr.ToUpper().Trim() != "NONE")
                                        {
                                            a[col] = num.ToString(formatr.ToString());

                                        }
                                        else
                                        {
                                            a[col] = num.ToString();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            });
                            break;
                        }
                        break;
                    case "DATETIME":
                        if (formatr.ToUpper().Trim() != "NONE")
                        {
                            trg_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => {
                                if (a[col] != null)
                                {
                                    try
                                    {
                                        DateTime dt = Convert.ToDateTime(a[col]);
                                        if (formatr.ToUpper().Trim() != "NONE")
                                        {
                                            a[col] = dt.ToString(formatr.ToString());

                                        }
                                        else
                                        {
                                            a[col] = dt.ToString();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            });
                            break;
                        }
                        break;
                    default:
                        trg_data_Table.Rows.Cast<DataRow>().ToList().ForEach(a => { });
                        break;
                }
            }

            // Renaming runs only after all conversions, because the mapping loops above look cells
            // up by the pre-rename column names.
            foreach (DataColumn dc in src_data_Table.Columns) {
                string t = dc.ColumnName.Trim();
                try
                {
                    // If no key matches, FirstOrDefault returns a default KeyValuePair whose Value
                    // is null. In that case the trimmed name is kept.
                    t = src_col_strings.Where(r => r.Key.Trim() == dc.ColumnName.Trim()).FirstOrDefault().Value ?? t;
                }
                catch { }
                
                // The trimmed name is assigned even when no mapping entry matches, so every
                // surviving column loses leading and trailing spaces.
                dc.ColumnName = t;
            }

            // Target columns are renamed from the target dictionary using the same trimmed-key
            // lookup and trimmed fallback as the source side.
            foreach (DataColumn dc in trg_data_Table.Columns)
            {
                string t = dc.ColumnName.Trim();
                try
                {
                    t = trg_col_strings.Where(r => r.Key.Trim() == dc.ColumnName.Trim()).FirstOrDefault().Value ?? t;
                }
                catch { }
                
                dc.ColumnName = t;
            }
        }

      
    }

    /// <summary>
    /// Plain data holder pairing an integer count or measure with the workspace it belongs to; it
    /// has no behaviour of its own.
    /// </summary>
    public class SummaryInfo
    {
        public int Value { get; set; }
        public string WorkSpaceName { get; set; }

    }

      /// <summary>
      /// Because it derives from ObservableCollection, every item added through these helpers
      /// raises its own collection-changed notification, so a bound view updates once per model.
      /// </summary>
      public class PBITestCaseRunModelCollection : ObservableCollection<PBITestCaseBaseRunModel>
    {
        public PBITestCaseRunModelCollection()
        {
        }
        /// <summary>
        /// Creates a collection that starts with exactly the one given model.
        /// </summary>
        public PBITestCaseRunModelCollection(PBITestCaseBaseRunModel model)
        {
            base.Add(model);
        }

        /// <summary>
        /// Appends every model from another collection in its enumeration order; duplicates are not
        /// filtered, so adding the same collection twice stores each model twice.
        /// </summary>
        public void Add(PBITestCaseRunModelCollection collection)
        {
            foreach (PBITestCaseBaseRunModel model in collection)
            {
                base.Add(model);
            }
        }
        /// <summary>
        /// Copies the sequence item by item through base.Add, preserving order and raising one
        /// change notification per model.
        /// </summary>
        public PBITestCaseRunModelCollection(IEnumerable<PBITestCaseBaseRunModel> collection)
        {
            foreach (PBITestCaseBaseRunModel model in collection)
            {
                base.Add(model);
            }
        }        
    }
}
