/*
 * Turns a byte payload holding CSV or JSON into a DataTable. The bytes are decoded as UTF-8 and
 * written to a uniquely named file in the application's TEMP folder. JSON is deserialized in
 * memory. CSV is parsed from that file with CSVToDATATABLE.genericParse when UseCSVParser is true,
 * or with CSVReader otherwise. The file is deleted afterwards unless KeepFileAfterReading is set.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using GenericParsing;
using System.Linq;
using Newtonsoft.Json;
using System.IO;

namespace Selvivik.Data.Helper
{
    public class ByteDataHelper
    {

        #region Agent-1
        /// <summary>
        /// Null data returns an empty table and touches no file. readRowCount reaches both CSV
        /// parsers, but firstRowIsColumn reaches only CSVReader.
        /// </summary>
        public static DataTable ReadToDataTable(byte[] data, int readRowCount, bool firstRowIsColumn = true, bool KeepFileAfterReading = false, String fileExt = ".csv")
        {
            DataTable dtData = new DataTable();
            bool UseCSVParser = false;
            // A value that does not parse as a bool leaves this false, selecting the CSVReader
            // path.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseCSVParser"].ToString(), out UseCSVParser);
            if (data != null)
            {
                string fileContent = System.Text.Encoding.UTF8.GetString(data);
                // Content counts as JSON only when [{ or { is the very first character. A leading
                // space or a byte-order mark, which GetString keeps, makes it CSV.
                if (fileContent.StartsWith("[{")|| fileContent.StartsWith("{"))
                {
                    fileExt = ".json";
                }

                string directoryName = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                string fileName = Path.Combine(directoryName, System.Guid.NewGuid().ToString() + fileExt);
                if (!System.IO.File.Exists(fileName))
                {
                    if(!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    // Write errors are swallowed. The JSON branches use fileContent, but both CSV
                    // branches read the file back from disk.
                    try
                    {
                        using (FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            fileStream.Write(data, 0, data.Length);
                            fileStream.Close();
                        }
                    }
                    catch
                    {
                    }
                }

                if (UseCSVParser)
                {
                    if (fileContent.StartsWith("[{") || fileContent.StartsWith("{"))
                    {
                        // Column names are cleaned with the GenericParserExcludeChars setting,
                        // which is lowercased, trimmed and split on commas. Each entry is removed
                        // wherever it occurs in a name, matching case. Example: sum(,) gives
                        // entries sum( and ), turning sum(Sales) into Sales.
                        dtData = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(fileContent);
                        string[] splitChars = new string[] { "," };
                        string replaceChars = ConfigSharedData.Instance.ConfigSettings["GenericParserExcludeChars"].ToString().ToLower().Trim();
                        string[] arrValues = replaceChars.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                        if (dtData.Columns.Count > 0)
                        {
                            foreach (string rep in arrValues)
                            {
                                dtData.Columns.Cast<DataColumn>().ToList().ForEach(r => r.ColumnName = r.ColumnName.Replace(rep, ""));
                            }
                        }
                    }
                    else
                    {
                        dtData = CSVToDATATABLE.genericParse(fileName, readRowCount);
                    }
                }
                else
                {
                    if (fileContent.StartsWith("[{") || fileContent.StartsWith("{"))
                    {
                        dtData = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(fileContent);
                        string[] splitChars = new string[] { "," };
                        string replaceChars = ConfigSharedData.Instance.ConfigSettings["GenericParserExcludeChars"].ToString().ToLower().Trim();
                        string[] arrValues = replaceChars.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                        if (dtData.Columns.Count > 0)
                        {
                            foreach (string rep in arrValues)
                            {
                                dtData.Columns.Cast<DataColumn>().ToList().ForEach(r => r.ColumnName = r.ColumnName.Replace(rep, ""));
                            }
                        }
                    }
                    else
                    {
                        // Reads the file back instead of reusing fileContent, and trims
                        // surrounding whitespace.
                        string fileCont = System.IO.File.ReadAllText(fileName);
                        if (!string.IsNullOrEmpty(fileCont))
                        {
                            fileCont = fileCont.Trim();
                        }
                        bool MSR_ExcludeslashT = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroStrategyExcludeslash0indataformat"].ToString(), out MSR_ExcludeslashT);
                        // When MicroStrategyExcludeslash0indataformat is true, NUL characters are
                        // removed and tabs become commas, so tab-separated text reaches CSVReader
                        // comma-separated.
                        if (MSR_ExcludeslashT)
                        {
                            fileCont = fileCont.Replace("\0", "");
                            fileCont = fileCont.Replace("\t", ",");
                        }

                        byte[] trimmedfileContent = System.Text.Encoding.UTF8.GetBytes(fileCont);
                        CSVReader csvReader = new CSVReader(trimmedfileContent, readRowCount);
                        dtData = csvReader.CreateDataTable(firstRowIsColumn);
                    }
                }

                // Deletion runs only after parsing succeeds; an exception from a parser leaves the
                // file in TEMP.
                if (System.IO.File.Exists(fileName) && !KeepFileAfterReading)
                    System.IO.File.Delete(fileName);
            }

            return dtData;
        }
        #endregion
    }
}
