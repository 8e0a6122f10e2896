/*
 * Rebuilds the model's list of run settings from its stored run-settings XML, and reconciles that
 * XML with the columns of the pre-run data file when one is loaded. The stored XML is parsed once
 * only to capture its column names, and then the list is cleared. With data but no XML, defaults
 * are derived from the data table. With both, defaults are built into a separate collection, and
 * their XML replaces the stored XML only when it differs and the column lists differ too. Whatever
 * XML remains is then parsed back into the list, and the model is marked dirty on every path.
 */
using Selvivik.Data.Helper;
using Selvivik.Entities;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;

namespace Selvivik.CommonControls.Model.Upgrade
{
    /// <summary>
    /// For upgrade run model
    /// </summary>
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Creates the run settings.
        /// </summary>
        public void CreateRunSettings(UpgradeRunModel runModel = null)
        {
            // Reads from and writes to the supplied model when one is given, otherwise to this
            // instance.
            var _runModel = runModel != null ? runModel : this;
            try
            {
                // Clearing first keeps rows left from an earlier call out of this parse.
                _runModel.Model.Run_Settings.Clear();
                if (!string.IsNullOrEmpty(_runModel.Model.RunSettings_Xml.Trim()))
                {
                    var ds = new DataSet();
                    using (var reader = new StringReader(_runModel.Model.RunSettings_Xml))
                    {
                        ds.ReadXml(reader);
                        if (ds.Tables.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // Id, Is_Integer, Column_Name and Var_Percentage are required
                                // here. A missing column or an unconvertible value throws, so the
                                // outer catch logs it and the rest of the rebuild is skipped.
                                var settingsInfo = new RunSettings()
                                {
                                    Id = Convert.ToInt32(row["Id"].ToString()),
                                    Is_Integer = Convert.ToBoolean(row["Is_Integer"].ToString()),
                                    Column_Name = row["Column_Name"].ToString(),
                                    Var_Percentage = Convert.ToInt32(row["Var_Percentage"].ToString())
            };
                                // Is_Primary, Is_Mapped and SpecialisedColumnName each have their
                                // own empty catch. XML that lacks any of them still loads, and
                                // that property keeps its default.
                                try
                                {
                                    settingsInfo.Is_Primary = Convert.ToBoolean(row["Is_Primary"].ToString());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    settingsInfo.Is_Mapped = Convert.ToBoolean(row["Is_Mapped"].ToString());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    settingsInfo.SpecialisedColumnName = Convert.ToString(row["SpecialisedColumnName"].ToString());
                                }
                                catch
                                {
                                }
                                _runModel.Model.Run_Settings.Add(settingsInfo);
                            }
                        }
                    }
                }
                // Captures the stored column names in order for the comparison below; this is
                // empty when there was no XML. The list is cleared again because it is refilled at
                // the end.
                var columnNames = _runModel.Model.Run_Settings.Select(r => r.Column_Name).ToArray();
                _runModel.Model.Run_Settings.Clear();
                var rowLimit = 0;
                // If the configured value is not a valid integer, TryParse leaves rowLimit at 0.
                int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowLimit);
                if (_runModel.PreRunModel.Data != null && string.IsNullOrEmpty(_runModel.Model.RunSettings_Xml))
                {
                    // The pre-run bytes are read as CSV, with rowLimit passed through.
                    var table = ByteDataHelper.ReadToDataTable(_runModel.PreRunModel.Data, rowLimit, true, false, ".csv");
                    if (table.Columns.Count > 0)
                        Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => _runModel.SetDefaultRunSettings(table));
                }
                else
                {
                    if (_runModel.PreRunModel.Data != null)
                    {
                        var dbRunDataXML = _runModel.Model.RunSettings_Xml;
                        // Defaults go into a separate collection, so the live list stays untouched
                        // while deciding whether the stored XML is replaced.
                        var tempCollection = new RunSettingsCollection();
                        var table = ByteDataHelper.ReadToDataTable(_runModel.PreRunModel.Data, rowLimit, true, false, ".csv");
                        if (table.Columns.Count > 0)
                            Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => _runModel.SetDefaultRunSettings(table, tempCollection));
                        var newRunSettingXML = _runModel.Model.ExtractRunSettings_XML(tempCollection);
                        var newColumnNames = tempCollection.Select(r => r.Column_Name).ToArray();
                        // SequenceEqual is order-sensitive, so stored columns [A,B] compared with
                        // new columns [B,A] count as different.
                        var columnNamesAreSame = columnNames.SequenceEqual(newColumnNames);
                        int isSame = string.Compare(newRunSettingXML, dbRunDataXML);
                        // Both tests must hold. With stored columns [A,B], new columns [A,B,C] and
                        // differing XML, the new XML replaces the stored one. With [A,B] against
                        // [A,B] where the XML differs only in, say, Var_Percentage, the stored XML
                        // and its values are kept.
                        if (isSame != 0 && !columnNamesAreSame)
                        {
                            _runModel.Model.RunSettings_Xml = newRunSettingXML;
                            _runModel.Model.IsDirty = true;
                        }

                    }
                    // Parses the stored XML, or its replacement, into the list by the same field
                    // rules as the first parse.
                    if (!string.IsNullOrEmpty(_runModel.Model.RunSettings_Xml.Trim()))
                    {
                        var ds = new DataSet();
                        using (var reader = new StringReader(_runModel.Model.RunSettings_Xml))
                        {
                            ds.ReadXml(reader);
                            if (ds.Tables.Count > 0)
                            {
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    var settingsInfo = new RunSettings()
                                    {
                                        Id = Convert.ToInt32(row["Id"].ToString()),
                                        Is_Integer = Convert.ToBoolean(row["Is_Integer"].ToString()),
                                        Column_Name = row["Column_Name"].ToString(),
                                        Var_Percentage = Convert.ToInt32(row["Var_Percentage"].ToString())
                                    };
                                    try
                                    {
                                        settingsInfo.Is_Primary = Convert.ToBoolean(row["Is_Primary"].ToString());
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        settingsInfo.Is_Mapped = Convert.ToBoolean(row["Is_Mapped"].ToString());
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        settingsInfo.SpecialisedColumnName = Convert.ToString(row["SpecialisedColumnName"].ToString());
                                    }
                                    catch
                                    {
                                    }
                                    _runModel.Model.Run_Settings.Add(settingsInfo);
                                }
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the list may be left partly filled.
                Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // The model is marked dirty whether the rebuild succeeded or failed.
                _runModel.Model.IsDirty = true;
            }
        }       
    }
}
