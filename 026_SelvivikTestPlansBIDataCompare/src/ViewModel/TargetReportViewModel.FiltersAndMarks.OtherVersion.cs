/*
 * Gets filter and mark data from an embedded report browser and stores it as UTF-8 byte arrays on
 * DataCompare_Model, split by a "Source" or "Target" category. LoadFilters runs a script in the
 * target browser control and saves the returned "Filters" value into SourceFiltersData or
 * TargetFiltersData. ReadMarks loads the saved marks JSON for a category and shows it in
 * TableauMarksWindow for editing. Accepted edits are written back to SourceMarksData or
 * TargetMarksData. If the window instead asks for a capture, ReadMarks runs
 * CaptureTableau_Marks_Filters and hands the findings to Read_Capture_Response.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Net.Mime;
using System.Windows;
using System.Threading.Tasks;
using System.Text;
using Selvivik.Entities;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Logging;
using Selvivik.Common;
using System.Xml.Serialization;
using Selvivik.Common.Events;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Selvivik.TestPlans.BIDataCompare.Views;



namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// The category string picks which model property gets the filter bytes; any value other
        /// than "Source" or "Target" leaves both properties unchanged.
        /// </summary>
        private async void LoadFilters(string category)
        {
            try
            {
                var row_count = this.Settings.DisplayRowsCount;
                // When the setting is zero or negative, the config value is used; if that cannot
                // be parsed, TryParse sets row_count to 0.
                if (row_count <= 0)
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);

                // The browser script call and the model update run on a thread-pool thread, and
                // the method continues only after that work finishes.
                await Task.Run(() =>
                {

                    dynamic reportData = null;

                    // The connection type is matched as an exact, case-sensitive string, so
                    // "Excel" and "SSAS" set no data here and any unlisted type falls to the
                    // default branch.
                    switch (DataCompare_Model.BICONN_ID_ONE.Type)
                    {
                        case "POWER BI":
                            {
                                // The result of getFilters() is only stored in reportData and is
                                // not copied to the model in this branch.
                                reportData = this.DataCompare_Model.Target_BrowserControl.CallScriptAndReturnValue(@"getFilters()");
              
                                break;
                            }
                        case "Excel":
                            {
                                reportData = null;
                                break;
                            }
                        case "SSAS":
                            {
                                reportData = null;
                                break;
                            }
                        default:
                            // Only connections that report native marks run the script; for other
                            // unlisted types reportData stays null and nothing is stored.
                            if (DataCompare_Model.BICONN_ID_ONE.HasBINativeMarks())
                            {
                                // The script reads the filters of the embedded workbook's active
                                // sheet and returns them as the async function's result.
                                reportData = this.DataCompare_Model.Target_BrowserControl.CallScriptAndReturnValue(@"(async function get_filters() 
                                        {
                                            var activeSheet = tableau_instance_source.workbook.activeSheet;
                                            var filters = await asyncGetFilters(activeSheet);
                                            return filters;
                                        })()");
                               
                                // If the script result is not a Dictionary<string, object>, the
                                // cast gives null and the rest of the branch is skipped.
                                reportData = reportData as Dictionary<string, object>;
                                if (reportData != null)
                                {
                                    if (reportData.ContainsKey("Error"))
                                    {
                                        // An "Error" entry is copied to the model message, but a
                                        // "Filters" entry in the same result is still processed.
                                        this.DataCompare_Model.Message = reportData["Error"].ToString();
                                    }

                                    if (reportData.ContainsKey("Filters"))
                                    {
                                        var base64String = reportData["Filters"];

                                        if (base64String != null)
                                        {
                                            // The value is resolved at runtime because reportData
                                            // is dynamic, and its text is stored as UTF-8 bytes
                                            // without being decoded.
                                            byte[] base64Bytes = System.Text.Encoding.UTF8.GetBytes(base64String);
                                            if(category.ToString() == "Source")
                                            {
                                                this.DataCompare_Model.SourceFiltersData = base64Bytes;
                                            }
                                            else if (category.ToString() == "Target")
                                            {
                                                this.DataCompare_Model.TargetFiltersData= base64Bytes;
                                            }

                                        }
                                    }

                                }

                            }
                            break;

                    }

                });


            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The method is async void, so the outer catch logs failures instead of passing them to
        /// the caller. The finally block clears the busy indicator on every exit, including the
        /// early returns.
        /// </summary>
        private async void ReadMarks(object category)
        {
            try
            {


                byte[] jsonData = this.DataCompare_Model.SourceFiltersData;
                if (category.ToString() == "Source")
                {
                   
                    // A category with no report path shows an alert and stops before any marks
                    // window opens.
                    if (string.IsNullOrEmpty(this.DataCompare_Model.Source_Path))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please Drag Drop a report.".ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    // For "Source" and "Target" this replaces the starting SourceFiltersData
                    // value, so only the matching marks bytes reach the window.
                    jsonData = this.DataCompare_Model.SourceMarksData;
                }
                else if (category.ToString() == "Target")
                {
                    if (string.IsNullOrEmpty(this.DataCompare_Model.Target_Path))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please Drag Drop a report.".ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    jsonData = this.DataCompare_Model.TargetMarksData;
                }
                else
                {
                    // Any other category ends the method here; the finally block still runs.
                    return;
                }

             

                // The window always receives a collection; it stays empty when no bytes are stored
                // or the JSON cannot be read.
                ObservableCollection<Selvivik.Entities.TableauMark> markCollection = new ObservableCollection<Selvivik.Entities.TableauMark>();

                if (jsonData != null && jsonData.Length>0)
                {

                    string jsonString = Encoding.UTF8.GetString(jsonData);
                    try
                    {
                        // MarkValueConverter controls how mark values are read from JSON; on
                        // failure the exception is logged and the empty collection is kept.
                        markCollection = JsonConvert.DeserializeObject<ObservableCollection<Selvivik.Entities.TableauMark>>(jsonString, new Selvivik.CommonControls.Converter.MarkValueConverter());

                    }
                    catch(Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                   
                }


                TableauMarksWindow mark_selection_window = new TableauMarksWindow(markCollection);

                // ShowDialog blocks until the window closes, so the Tag and DialogResult read next
                // are final.
                mark_selection_window.ShowDialog();

                var value = mark_selection_window.Tag;
                var result = mark_selection_window.DialogResult;

                // A true DialogResult means the edited marks should be saved; otherwise the Tag
                // may ask for a fresh capture.
                if (result.HasValue && result.Value == true)
                {

                   ObservableCollection<Selvivik.Entities.TableauMark> mark_collection_modified= mark_selection_window.GetMarksCollection();
                    // A null collection from the window stores nothing and leaves the previous
                    // marks bytes unchanged.
                    if (mark_collection_modified == null)
                        return;

                    // The edited marks are saved as UTF-8 JSON bytes, which is the form ReadMarks
                    // decodes the next time it runs.
                    string JsonSerialized = JsonConvert.SerializeObject(mark_collection_modified);
                    byte[] base64Bytes = System.Text.Encoding.UTF8.GetBytes(JsonSerialized);

                    if (category.ToString() == "Source")
                    {
                        this.DataCompare_Model.SourceMarksData = base64Bytes;
                    }
                    else if (category.ToString() == "Target")
                    {
                        this.DataCompare_Model.TargetMarksData = base64Bytes;
                    }
                }

                else if (!string.IsNullOrEmpty(value.ToString()) && value.ToString().Equals("InitiateCapture"))
                {
                    
                    // The capture uses the second connection. Item1 of the result reports success
                    // and Item2 holds the findings dictionary used below.
                    Tuple<bool, Dictionary<string, object>> findings =  await this.CaptureTableau_Marks_Filters(category.ToString(), this.DataCompare_Model ,this.DataCompare_Model.BICONN_ID_TWO, true,true, false);

                    if (this._window != null)
                    {
                        // The handler sets Cancel to false, so the window is allowed to close when
                        // a preview-close event fires.
                        this._window.PreviewClosed += (dynamic s, WindowPreviewClosedEventArgs f) =>
                        {
                            f.Cancel = false;
                            Logger4Net.Write(LogLevel.Debug, "preview closing browser.");
                        };
                    }

                    bool close_after_capture = false;

                    // If the setting is missing text or cannot be parsed, close_after_capture
                    // stays false and the browser remains open.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out close_after_capture);
                
                    if (close_after_capture)
                    {
                        if (this.DataCompare_Model.Target_BrowserControl != null)
                        {
                            this.DataCompare_Model.Target_BrowserControl.Close();
                        }
                    }

                    if (findings.Item1)
                    {
                        // The findings are read only after a successful capture, and they are
                        // always passed with the "target" label and the second connection's
                        // selected browser.
                        this.Read_Capture_Response("target", this.DataCompare_Model, this.DataCompare_Model.BICONN_ID_TWO.SelectedBrowser, findings.Item2, true, true, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false, "Loading ...");
                // This raises the busy-cursor event with IsBusy false, so listeners are told the
                // work has ended even when an exception was logged.
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = false
                });
            }
        }
    }
}
