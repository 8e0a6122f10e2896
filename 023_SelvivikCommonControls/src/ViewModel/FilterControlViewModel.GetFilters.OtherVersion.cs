/*
 * Fetches the filter definitions of a BI report connection from a backend service and returns them
 * as a list of TableauFilter objects. GetFilters reads a JSON template from
 * HttpRepository.InputDataPath, replaces its SourceConfiguration with the connection's details,
 * and posts it to the Utility/ExecuteQuery endpoint. On a worker thread, the reply's responseData
 * entry is turned into a dictionary, its CompleteLog entry is written to the log, and entries
 * whose keys hold "_Filters" are deserialized with FilterValueConverter. When worksheets are
 * selected on the model collection, only their entries are read; otherwise every filter entry is.
 * Filters are kept once per name, and a failure is logged and shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.ArchitectedInterfaces;
using System.Windows.Controls;
using System.Windows;
using System.Data.SqlClient;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Data;
using WinInterop = System.Windows.Interop;
using Selvivik.CommonControls.Converter;
using Selvivik.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel: ViewModelBase, IViewModel
    {
        #region Public methods

        /// <summary>
        /// Returns the gathered filters, or null when something throws outside the per-worksheet
        /// handler. Connection supplies the worksheet selection and TableauConnection the server,
        /// tool and credentials; connList only decides which region below runs.
        /// </summary>
        public async Task<List<TableauFilter>> GetFilters(BIModelCollection Connection, BIModel TableauConnection, List<BIModel> connList)
        {
            List<TableauFilter> filtersList = null;
            try
            {
                string url = string.Empty;
                string ipadd = TableauConnection.IPAddress.Contains("http")? TableauConnection.IPAddress:"http://" + TableauConnection.IPAddress;
                url = ipadd;
                Dictionary<string, object> responseData;
                // Taken when no connections are listed yet or TableauConnection's id is not among
                // them.
                if (connList.Count == 0 || connList.Any(s => s.ConnectionId == TableauConnection.ConnectionId) == false)
                {
                    #region [Execute Query for added connections]
                    // The template file is re-read on every call; only its SourceConfiguration
                    // property is replaced, so every other property is posted as the file holds
                    // it.
                    var inputData = JObject.Parse(File.ReadAllText(HttpRepository.InputDataPath));
                    // BIToolVersion takes the last entry of BIToolVersionList, so the list needs
                    // at least one item or the indexer throws into the outer catch.
                    inputData["SourceConfiguration"] = new JObject(new JProperty("SourceType", "BI"),
                      new JProperty("ConnectionId", TableauConnection.ConnectionId),
                      new JProperty("Browser", "CHROME"),
                      new JProperty("BIType", TableauConnection.ModelType.ToString()),
                      new JProperty("BIToolVersion", TableauConnection.BIToolVersionList[TableauConnection.BIToolVersionList.Count - 1]),
                      new JProperty("IPAddress", TableauConnection.IPAddress),
                      new JProperty("ApiKey", TableauConnection.APIKey),
                      new JProperty("UserName", TableauConnection.UserName),
                      new JProperty("Password", TableauConnection.Password));
                    // The reply needs a responseData key; without it the lookups inside the worker
                    // throw.
                    responseData = await HttpRepository.HttpPostAsyncQD("Utility/ExecuteQuery", HttpRepository.BaseUrl, inputData);
                    #endregion
                }
                else
                {
                    #region [Execute Query for already added connections or selected model connection]
                    // Builds and posts the same SourceConfiguration as the branch above, for a
                    // connection already present in connList.
                    var inputData = JObject.Parse(File.ReadAllText(HttpRepository.InputDataPath));
                    inputData["SourceConfiguration"] = new JObject(new JProperty("SourceType", "BI"),
                      new JProperty("ConnectionId", TableauConnection.ConnectionId),
                      new JProperty("Browser", "CHROME"),
                      new JProperty("BIType", TableauConnection.ModelType.ToString()),
                      new JProperty("BIToolVersion", TableauConnection.BIToolVersionList[TableauConnection.BIToolVersionList.Count - 1]),
                      new JProperty("IPAddress", TableauConnection.IPAddress),
                      new JProperty("ApiKey", TableauConnection.APIKey),
                      new JProperty("UserName", TableauConnection.UserName),
                      new JProperty("Password", TableauConnection.Password));
                    responseData = await HttpRepository.HttpPostAsyncQD("Utility/ExecuteQuery", HttpRepository.BaseUrl, inputData);
                    #endregion
                }
                // Parsing runs on a thread-pool thread; the result reaches the caller through the
                // captured filtersList, and an exception thrown inside surfaces at this await and
                // goes to the outer catch.
                await Task.Run(() =>
                {
                    Dictionary<string, object> responseDictionary = null;
                    // For Power BI, responseData is first read as a JSON string; if that fails it
                    // is read as a key/value collection, and if that fails too responseDictionary
                    // stays null.
                    if (TableauConnection.SelectedBrowser == Browser.POWERBI)
                    {
                        try
                        {
                            responseDictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["responseData"].ToString());
                        }
                        catch
                        {
                            try
                            {
                                var data1 = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                responseDictionary = data1.ToDictionary(e => e.Key, e => e.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // For other tools the value must already be a key/value collection;
                        // otherwise the as cast gives null and ToDictionary throws into the outer
                        // catch.
                        var data1 = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                        responseDictionary = data1.ToDictionary(e => e.Key, e => e.Value);
                    }

                    #region [Log successful operation in to log file if logging is enabled]
                    // Logging errors, including a null responseDictionary here, are swallowed so
                    // logging cannot stop filter extraction.
                    try
                    {
                        if (responseDictionary.ContainsKey("CompleteLog"))
                        {
                            var CompleteLogData = responseDictionary["CompleteLog"];
                            if (CompleteLogData != null)
                                LoggerWrapper.Instance.Logger.Write(typeof(Logger4Net),LogLevel.Info, CompleteLogData);
                        }
                    }
                    catch { }
                    #endregion

                    // The first filter seen with a given name is kept and later ones with that
                    // name are dropped.
                    List<TableauFilter> tableauFilters = new List<TableauFilter>();
                    // With no worksheets, or none selected, filters from every "_Filters" entry of
                    // the reply are gathered.
                    if (Connection.WorksheetsCollection.Count == 0 || Connection.WorksheetsCollection.Where(s => s.Selected == true).Count() == 0)
                    {
                        List<TableauFilter> dashboardFilterList = new List<TableauFilter>();
                        foreach (var keyValuePair in responseDictionary)
                        {
                            // Contains matches the marker anywhere in the key, so both
                            // "Sales_Filters" and "Sales_Filters_Old" are taken.
                            if (keyValuePair.Key.Contains("_Filters"))
                            {
                                dynamic jsonData = keyValuePair.Value;
                                if (TableauConnection.SelectedBrowser == Browser.POWERBI)
                                {
                                    // For Power BI the value is parsed and written back out as a
                                    // JSON string before deserializing.
                                    var parsedObject = JToken.Parse(jsonData);
                                    jsonData = parsedObject.ToString();
                                }
                                // A deserialization error here is not caught locally, so one bad
                                // entry ends the whole call in the outer catch, unlike the
                                // selected-worksheet path.
                                List<TableauFilter> filters = JsonConvert.DeserializeObject<List<TableauFilter>>(jsonData, new FilterValueConverter());
                                foreach (TableauFilter filter in filters)
                                {
                                    // Names are compared with ==, which is case-sensitive, so
                                    // "Region" and "region" are both kept.
                                    if (tableauFilters.Where(f=> f.Name == filter.Name).Count() == 0)
                                    {
                                        tableauFilters.Add(filter);
                                    }
                                }
                            }
                        }
                    }
                    
                    else
                    {
                        // Names are URL-decoded before the key is built, so a worksheet named
                        // "Sales%20Q1" is looked up as "Sales Q1_Filters".
                        foreach (VizObject dataSource in Connection.WorksheetsCollection.Where(s => s.Selected == true))
                        {
                            if (responseDictionary.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(dataSource.Name))))
                            {
                                dynamic jsonData = responseDictionary[string.Format("{0}_Filters", HttpUtility.UrlDecode(dataSource.Name))];
                                // A present but null entry is skipped.
                                if (jsonData != null)
                                {
                                    // An error for one worksheet is logged and the loop goes on,
                                    // so the result can hold filters from only some worksheets.
                                    try
                                    {
                                        if (TableauConnection.SelectedBrowser == Browser.POWERBI)
                                        {
                                            var parsedObject = JToken.Parse(jsonData);
                                            jsonData = parsedObject.ToString();
                                        }
                                        List<TableauFilter> filters = JsonConvert.DeserializeObject<List<TableauFilter>>(jsonData, new FilterValueConverter());
                                        foreach (TableauFilter filter in filters)
                                        {
                                            if (tableauFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                            {
                                                tableauFilters.Add(filter); 
                                            }
                                             
                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        LoggerWrapper.Instance.Logger.WriteException(ex1);
                                    }
                                }

                            }
                        }
                    }

                    // Reached only when the worker finishes without throwing; otherwise
                    // filtersList keeps its null.
                    filtersList = tableauFilters;
                });
            }
            catch (Exception ex)
            {
                LoggerWrapper.Instance.Logger.WriteException(ex);
                // Shows the exception message in a modal alert owned by the main window, wrapping
                // text at 350 pixels.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = ex.Message.ToString(),
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                });
            }
            // Null after any failure outside the per-worksheet handler, so callers must check
            // before use.
            return filtersList;
        }

        #endregion
    }
}
