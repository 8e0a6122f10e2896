/*
 * Turns column descriptions into load-statement fragments and compares two CSV sources line by
 * line. ReadCsvAndCompareData opens both files and hands the readers to CompareCsvData.
 * CompareCsvData splits each line with FormatString and builds three result columns per header
 * field from the first Pre line. It then passes each later line pair to CompareRows, which
 * normalizes numbers, case and links through RemoveLink before marking every field. Only rows with
 * a difference are kept. GetTableDifference and ConvertDataTableToCsv work on DataTables apart
 * from that path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Selvivik.Data
{
    public class Csv
    {

        /// <summary>
        /// Returns two comma-joined strings in the same column order: [0] is a column definition
        /// list and [1] the matching value expressions. Delimited input uses the positional
        /// placeholders ?1, ?2 and so on. Fixed-width input binds the whole line once as ?1 and
        /// slices it with SUBSTR. Example, not FF and fixed width, with A varchar2 at 1 length 5
        /// and B date with Format YYYY-MM-DD at 6 length 10: [0] is A varchar2(4000),B date and [1]
        /// is SUBSTR(?1,1,5),TO_DATE(SUBSTR(?1,6,10),'YYYY-MM-DD').
        /// </summary>
        public string[] GetColumnsInTwoFormatsForCsv(List<ColDesc> ColumnsList, bool FFTable, bool IsFixedWidth)
        {
            string[] ReturnStrings = new string[2];
            string ColumnsString1 = "", ColumnsString2 = "";
            try
            {
                for (int index = 0; index < ColumnsList.Count; index++)
                {
                    string ColumnName = ColumnsList[index].ColumnName;
                    string DataType = ColumnsList[index].Datatype;
                    // The index is passed so a name equal to a type name gets a position-based
                    // suffix. Only the definition list uses names; the expression list is purely
                    // positional.
                    ColumnName = RemoveSpecialCharectersInColumnName(ColumnName, index);
                    if (!FFTable)
                    {
                        if (DataType.ToLower() == "varchar2")
                        {
                            ColumnsString1 += "," + ColumnName + " " + DataType + "(" + 4000 + ")";
                        }
                        else
                        {
                            ColumnsString1 += "," + ColumnName + " " + DataType;
                        }
                    }
                    else
                    {
                        // For an FF table every column is declared varchar2(4000) whatever its
                        // Datatype, which is why the date branch below skips TO_DATE when FFTable
                        // is set.
                        ColumnsString1 += "," + ColumnName + " varchar2" + "(" + 4000 + ")";
                    }

                }


                // Every entry was prefixed with a comma, so dropping the first character removes
                // the leading one. An empty column list leaves an empty string.
                if (ColumnsString1.StartsWith(","))
                {
                    ColumnsString1 = ColumnsString1.Substring(1);
                }

                for (int index = 0; index < ColumnsList.Count; index++)
                {
                    string DataType = ColumnsList[index].Datatype;
                    // This test is exact, unlike the case-insensitive varchar2 test above, so DATE
                    // takes the non-date branch. A date with no Format falls to the last branch
                    // and gets a plain placeholder or slice.
                    if (DataType != "date")
                    {
                        if (!IsFixedWidth)
                        {
                            ColumnsString2 += ",?" + (index + 1);
                        }
                        else
                        {
                            ColumnsString2 += ",SUBSTR(?1," + ColumnsList[index].StartAt + "," + ColumnsList[index].Column_Length + ")";
                        }
                    }
                    else if (ColumnsList[index].Format != "")
                    {
                        if (!FFTable)
                        {
                            if (!IsFixedWidth)
                            {
                                ColumnsString2 += ",?" + (index + 1);
                            }
                            else
                            {
                                // Single quotes in the format are doubled so it stays one SQL
                                // string literal. A null Format counts as empty here.
                                ColumnsString2 += ",TO_DATE(SUBSTR(?1," + ColumnsList[index].StartAt + "," + ColumnsList[index].Column_Length + "),'" + (ColumnsList[index].Format ?? "").Replace("'", "''") + "')";
                            }

                        }
                        else
                        {
                            if (!IsFixedWidth)
                            {
                                ColumnsString2 += ",?" + (index + 1);
                            }
                            else
                            {
                                ColumnsString2 += ",SUBSTR(?1," + ColumnsList[index].StartAt + "," + ColumnsList[index].Column_Length + ")";
                            }
                        }
                    }
                    else
                    {
                        if (!IsFixedWidth)
                        {
                            ColumnsString2 += ",?" + (index + 1);
                        }
                        else
                        {
                            ColumnsString2 += ",SUBSTR(?1," + ColumnsList[index].StartAt + "," + ColumnsList[index].Column_Length + ")";
                        }
                    }
                }

                if (ColumnsString2.StartsWith(","))
                {
                    ColumnsString2 = ColumnsString2.Substring(1);
                }


                ReturnStrings[0] = ColumnsString1;
                ReturnStrings[1] = ColumnsString2;

            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so callers see any failure, such as a null
                // Datatype failing at ToLower.
                throw;
            }
            return ReturnStrings;
        }

        /// <summary>
        /// Derives a column identifier. When a dot is present it keeps only the text between the
        /// first and second dot. It then removes double quotes, turns each listed mark and every
        /// Unicode separator into an underscore, and collapses underscore runs. Names over 23
        /// characters are cut to 23. Example: t."Order Date" becomes Order_Date.
        /// </summary>
        public string RemoveSpecialCharectersInColumnName(string ColumnName, int ColumnIndex)
        {
            if (ColumnName.Contains("."))
            {
                ColumnName = ColumnName.Split(new string[] { "." }, StringSplitOptions.None)[1];
            }
            ColumnName = ColumnName.Replace("\"", "");
            string[] SpecialCharectersArray = new string[] { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", @"/", "?", "+", "=", " ", @"""", "-" };
            for (int i = 0; i < SpecialCharectersArray.Length; i++)
            {
                ColumnName = ColumnName.Replace(SpecialCharectersArray[i], "_");
            }
            ColumnName = Regex.Replace(ColumnName, @"\p{Z}", "_");
            ColumnName = Regex.Replace(ColumnName, "_+", "_");
            // Edge underscores are trimmed only on truncated names, so a short name such as (x)
            // becomes _x_.
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim(new char[] { '_' });
            }
            // Contains here is a substring test on the comma-joined string below, not a list
            // lookup. So Date at index 4 becomes Date_4, and a fragment such as num is suffixed
            // too.
            if (OracleDataTypes.Contains(ColumnName.ToLower()))
            {
                ColumnName = ColumnName + "_" + ColumnIndex;
            }
            return ColumnName;
        }

        public string OracleDataTypes = "char,nchar,nvarchar2,varchar2,long,raw,long raw,number,numeric,float,dec,decimal,integer,int,smallint,real,double precision,date,timestamp,interval year,interval day,bfile,blob,clob,nclob,rowid,urowid";


        /// <summary>
        /// Returns the rows of First that have no equal row in Second, comparing every column by
        /// position. Each unmatched row, duplicates included, is loaded into a new table with
        /// First's column names and types. Both inputs need the same column count with matching
        /// types, or building the relation throws.
        /// </summary>
        public static DataTable GetTableDifference(DataTable First, DataTable Second)
        {
            // Both tables are renamed in place, and the caller sees the new names. The two copies
            // then have distinct names, since tables sharing a name could not both be added to the
            // DataSet.
            First.TableName = "Pre";
            Second.TableName = "Post";
            DataTable difference = new DataTable("Difference");
            using (DataSet differences = new DataSet())
            {
                // Create a DataSet with two tables and one relation.
                differences.Tables.AddRange(new DataTable[] { First.Copy(), Second.Copy() });

                // Define the columns to match on.
                DataColumn[] parentColumns = new DataColumn[differences.Tables[0].Columns.Count];
                for (int i = 0; i < parentColumns.Length; i++)
                {
                    parentColumns[i] = differences.Tables[0].Columns[i];
                }

                // Define the columns to match from.
                DataColumn[] childColumns = new DataColumn[differences.Tables[1].Columns.Count];
                for (int i = 0; i < childColumns.Length; i++)
                {
                    childColumns[i] = differences.Tables[1].Columns[i];
                }

                // Create DataRelation.
                DataRelation relation = new DataRelation(string.Empty,
                   parentColumns, childColumns, false);
                // Because createConstraints is false, the parent columns need not be unique and no
                // foreign key rejects unmatched child rows.
                differences.Relations.Add(relation);

                // Create columns for return table.
                for (int i = 0; i < First.Columns.Count; i++)
                {
                    difference.Columns.Add(First.Columns[i].ColumnName, First.Columns[i].DataType);
                }

                // Using BeginLoadData and EndLoadData will maintain constraint
                // information when loading a row with LoadDataRow.
                difference.BeginLoadData();
                foreach (DataRow parentRow in differences.Tables[0].Rows)
                {
                    DataRow[] childRows = parentRow.GetChildRows(relation);
                    // No child rows means no row of Second equals this row in every column.
                    if (childRows == null || childRows.Length == 0)
                        difference.LoadDataRow(parentRow.ItemArray, true);
                }
                difference.EndLoadData();

            }

            return difference;
        }

        /// <summary>
        /// method to read two csv files and compare
        /// </summary>
        /// <param name="PreFileName"></param>
        /// <param name="PostFileName"></param>
        /// <returns></returns>
        public CompareResults ReadCsvAndCompareData(string PreFileName, string PostFileName, bool IsdataCaseSensitive, bool isUpgrade)
        {
            // A failure to open or read either file is returned rather than thrown: ErrMsg holds
            // the exception message and both flags are false.
            CompareResults cResults = new CompareResults();
            try
            {
                using (FileStream FS1 = new FileStream(PreFileName, FileMode.Open, FileAccess.Read))
                using (StreamReader SR1 = new StreamReader(FS1))
                using (FileStream FS2 = new FileStream(PostFileName, FileMode.Open, FileAccess.Read))
                using (StreamReader SR2 = new StreamReader(FS2))
                {
                    // CompareCsvData catches its own exceptions, so the catch below receives
                    // errors from opening the files.
                    cResults = CompareCsvData(SR1, SR2, IsdataCaseSensitive, isUpgrade);
                }
            }
            catch (Exception ex)
            {
                cResults.ErrMsg = ex.Message;
                cResults.IsDataEqual = false;
                cResults.SuccessfullyCompared = false;
            }
            return cResults;
        }

        /// <summary>
        /// Reads both readers one line at a time in lockstep. The first Pre line names the columns;
        /// every later pair goes to CompareRows, and only pairs with a difference are added to
        /// dtUnMatched. Example: header Id,Name plus two data lines, one with a different Name,
        /// gives six columns, one unmatched row and ComparedRows 2.
        /// </summary>
        public CompareResults CompareCsvData(StreamReader PreSR, StreamReader PostSR, bool IsdataCaseSensitive, bool isUpgrade)
        {
            CompareResults ResultValues = new CompareResults();
            bool IsDataEqual = true;
            DataTable ResultDataTable = new DataTable("DIFF_DATA");
            int rowcount = 0;
            try
            {
                string PreSRLine = "", PostSRLine = "";

                PreSRLine = PreSR.ReadLine();
                PostSRLine = PostSR.ReadLine();

                // The loop runs until both sources end, so extra lines in the longer file are
                // still compared.
                while (PreSRLine != null || PostSRLine != null)
                {
                    // An empty line still splits into one empty field, so an empty array here only
                    // means that source has ended.
                    string[] PreArray = PreSRLine != null ? FormatString(PreSRLine) : new string[] { };
                    string[] PostArray = PostSRLine != null ? FormatString(PostSRLine) : new string[] { };


                    if ((PreArray.Length == 0 || (PostArray.Length == 0 && ((PreArray.Length != 0 || PostArray.Length != 0)))))
                    {
                        if (PreArray.Length == 0)
                        {
                            PreArray = new string[PostArray.Length];
                            for (int i = 0; i < PostArray.Length; i++)
                            {
                                PreArray[i] = "";
                            }
                        }

                        if (PostArray.Length == 0)
                        {
                            PostArray = new string[PreArray.Length];
                            for (int i = 0; i < PreArray.Length; i++)
                            {
                                PostArray[i] = "";
                            }
                        }
                    }


                    // Only the Pre header supplies names; the Post header line is read but not
                    // compared. Each cleaned field becomes three string columns: Pre_, Post_ and
                    // Diff_ when isUpgrade, otherwise Bm_, Result_ and Diff_.
                    if (rowcount == 0)
                    {
                        for (int i = 0; i < PreArray.Length; i++)
                        {
                            string colName = ReplaceSpecialCharecters(PreArray[i]);
                            string colName1 = isUpgrade ? "Pre_" + colName : "Bm_" + colName;
                            string colName2 = isUpgrade ? "Post_" + colName : "Result_" + colName;
                            string colName3 = "Diff_" + colName;
                            // Cleaning can make headers collide. For example, Qty 1 and Qty 2 both
                            // become Qty, so the one at index 1 gets Pre_Qty_1, Post_Qty_1 and
                            // Diff_Qty_1.
                            if (ResultDataTable.Columns.Contains(colName1))
                            {
                                colName1 = colName1 + "_" + i;
                                colName2 = colName2 + "_" + i;
                                colName3 = colName3 + "_" + i;
                            }
                            ResultDataTable.Columns.Add(colName1, typeof(string));
                            ResultDataTable.Columns.Add(colName2, typeof(string));
                            ResultDataTable.Columns.Add(colName3, typeof(string));
                        }

                    }
                    else
                    {

                        // The new row has the header's column layout, and it joins the table only
                        // when CompareRows reports a difference.
                        DataRow ResultDRow = ResultDataTable.NewRow();
                        KeyValuePair<bool, DataRow> CompareArrayValues = CompareRows(PreArray, PostArray, ResultDRow, IsdataCaseSensitive);
                        if (!CompareArrayValues.Key)
                        {
                            IsDataEqual = false;
                            ResultDataTable.Rows.Add(CompareArrayValues.Value);
                        }
                    }

                    rowcount += 1;
                    PreSRLine = PreSR.ReadLine();
                    PostSRLine = PostSR.ReadLine();
                }

                // rowcount includes the header, so ComparedRows counts data lines; two empty
                // sources give -1.
                ResultValues = new CompareResults() { ComparedRows = rowcount - 1, ErrMsg = "COMPLETED", IsDataEqual = IsDataEqual, SuccessfullyCompared = true, dtUnMatched = ResultDataTable };

            }
            catch (Exception)
            {
                // On any exception the partial table is returned with SuccessfullyCompared false
                // and an empty ErrMsg.
                ResultValues = new CompareResults() { ComparedRows = rowcount - 1, ErrMsg = "", IsDataEqual = false, SuccessfullyCompared = false, dtUnMatched = ResultDataTable };
            }

            return ResultValues;
        }

        /// <summary>
        /// Splits a line on commas and handles quoted fields. A piece that opens a quote without
        /// closing it is joined with the following pieces until one holds an odd number of quote
        /// characters. Every resulting field loses one leading and one trailing quote, and doubled
        /// quotes collapse to one.
        /// </summary>
        private string[] FormatString(string stringValue)
        {
            List<string> refinedList = new List<string>();
            string[] stringArray = stringValue.Split(',');
            for (int i = 0; i < stringArray.Length; i++)
            {
                string temp_string = "";
                string quoteString = "\"";
                if (stringArray[i].StartsWith(quoteString) && !stringArray[i].EndsWith(quoteString))
                {
                    temp_string += stringArray[i];
                    int j = i + 1;
                    while (!stringArray[j].Contains(quoteString) || stringArray[j].Count(f => f == '"') % 2 == 0)
                    {
                        temp_string += stringArray[j];
                        j++;
                    }
                    temp_string += stringArray[j];
                    if (temp_string.StartsWith(quoteString))
                    {
                        temp_string = temp_string.Substring(1);
                    }
                    if (temp_string.EndsWith(quoteString))
                    {
                        temp_string = temp_string.Substring(0, temp_string.Length - 1);
                    }
                    temp_string = temp_string.Replace("\"\"", "\"");
                    temp_string = temp_string.Replace("\"\"\"", "\"");
                    refinedList.Add(temp_string);
                    // Skips the pieces already merged into this field; the loop increment then
                    // moves to the next unread piece.
                    i = j;
                }
                else
                {
                    temp_string = stringArray[i];
                    if (temp_string.StartsWith(quoteString))
                    {
                        temp_string = temp_string.Substring(1);
                    }
                    if (temp_string.EndsWith(quoteString))
                    {
                        temp_string = temp_string.Substring(0, temp_string.Length - 1);
                    }
                    temp_string = temp_string.Replace("\"\"", "\"");
                    temp_string = temp_string.Replace("\"\"\"", "\"");
                    refinedList.Add(temp_string);
                }
            }
            return refinedList.ToArray();
        }

        /// <summary>
        /// Builds a name part from a header field. Every run of characters other than ASCII
        /// letters, digits included, becomes one underscore, then one leading and one trailing
        /// underscore are removed. Example: Unit Price ($) becomes Unit_Price.
        /// </summary>
        private string ReplaceSpecialCharecters(string ColumnName)
        {

            string regexValue = Regex.Replace(ColumnName, "[^a-zA-Z]+", "_");
            regexValue = regexValue.Replace("---", "--");
            regexValue = regexValue.Replace("--", "-");
            // remove _ from first position of string
            if (regexValue.StartsWith("_"))
            {
                regexValue = regexValue.Substring(1);
            }

            // remove _ from last position of string
            if (regexValue.EndsWith("_"))
            {
                regexValue = regexValue.Substring(0, regexValue.Length - 1);
            }

            return regexValue;
        }

        /// <summary>
        /// Returns whether two field arrays match, paired with ResultDRow. An exact sequence match
        /// returns true without filling the row. With equal lengths, field i is written to column
        /// i*3 (Pre value), i*3+1 (Post value) and i*3+2 (S for same, D for different). The key is
        /// false if any field is D.
        /// </summary>
        public KeyValuePair<bool, DataRow> CompareRows(string[] array1, string[] array2, DataRow ResultDRow, bool IsDataCaseSensitive)
        {
            KeyValuePair<bool, DataRow> ValuePair = new KeyValuePair<bool, DataRow>();
            bool IsEqual = true;

            if (array1.SequenceEqual(array2))
            {
                ValuePair = new KeyValuePair<bool, DataRow>(true, ResultDRow);
            }
            else
            {
                if (array1.Length != array2.Length)
                {
                    IsEqual = true;
                }
                else
                {
                    for (int i = 0; i < array1.Length; i++)
                    {
                        // Nulls become empty strings. The caller's arrays are changed in place,
                        // here and by the normalization below.
                        array1[i] = array1[i] == null ? "" : array1[i];
                        array2[i] = array2[i] == null ? "" : array2[i];

                        // With three columns per header field, this leaves out any field beyond
                        // the header's field count.
                        if (ResultDRow.ItemArray.Length >= ((i * 3) + 2))
                        {
                            if (array1[i].Equals(array2[i]))
                            {
                                ResultDRow[(i * 3)] = array1[i];
                                ResultDRow[(i * 3) + 1] = array2[i];
                                ResultDRow[(i * 3) + 2] = "S";
                            }
                            else
                            {
                                double val1, val2;
                                // When both values parse as numbers in the current culture, they
                                // are rounded to two decimals first, so 1.004 and 1.0 both become
                                // 1 and are marked S.
                                if (double.TryParse(array1[i], out val1) && double.TryParse(array2[i], out val2))
                                {
                                    array1[i] = Math.Round(val1, 2).ToString();
                                    array2[i] = Math.Round(val2, 2).ToString();
                                }
                                // Case is ignored by lowercasing both values. The row stores these
                                // normalized values, not the original text.
                                if (!IsDataCaseSensitive)
                                {
                                    array1[i] = array1[i].ToLower();
                                    array2[i] = array2[i].ToLower();
                                }
                                if (array1[i].ToLower().Contains("http"))
                                {
                                    array1[i] = RemoveLink(array1[i]);
                                }
                                if (array2[i].ToLower().Contains("http"))
                                {
                                    array2[i] = RemoveLink(array2[i]);
                                }
                                ResultDRow[(i * 3)] = array1[i];
                                ResultDRow[(i * 3) + 1] = array2[i];
                                if (array1[i].Equals(array2[i]))
                                {
                                    ResultDRow[(i * 3) + 2] = "S";
                                }
                                else
                                {
                                    ResultDRow[(i * 3) + 2] = "D";
                                    IsEqual = false;
                                }
                            }
                        }

                    }
                }
                ValuePair = new KeyValuePair<bool, DataRow>(IsEqual, ResultDRow);
            }

            return ValuePair;
        }

        /// <summary>
        /// Searches case-insensitively for the first http and the first saw.dll. Without saw.dll
        /// the value returns unchanged. Otherwise a substring starting at the http position is
        /// replaced with URL everywhere it occurs.
        /// </summary>
        public string RemoveLink(string Val)
        {
            int startIndex = Val.ToLower().IndexOf("http");
            int endIndex = Val.ToLower().IndexOf("saw.dll");
            if (endIndex != -1)
            {
                endIndex = endIndex + 6;
                string sample = Val.Substring(startIndex, endIndex);
                Val = Val.Replace(sample, "URL");
            }
            return Val;
        }

        /// <summary>
        /// Writes a line of column names and then one line per row, joining each value's text with
        /// commas and no quoting. The header line appears only when there is at least one row and
        /// one column. An empty table gives an empty string, and DBNull values give empty fields.
        /// </summary>
        public string ConvertDataTableToCsv(DataTable dt)
        {
            StringBuilder sb = new StringBuilder("");
            if (dt.Rows.Count > 0 && dt.Columns.Count > 0)
            {
                StringBuilder sb1 = new StringBuilder("");
                sb1.Append(dt.Columns[0].ColumnName);
                for (int k = 1; k < dt.Columns.Count; k++)
                    sb1.Append("," + dt.Columns[k].ColumnName);
                sb.AppendLine(sb1.ToString());
            }
            foreach (DataRow dr in dt.Rows)
            {
                StringBuilder sb2 = new StringBuilder("");
                sb2.Append(dr[0]);
                for (int k = 1; k < dt.Columns.Count; k++)
                    sb2.Append("," + dr[k]);
                sb.AppendLine(sb2.ToString());
            }
            return sb.ToString();
        }
    }
}
