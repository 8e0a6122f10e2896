/*
 * Handles a click that edits or captures marks for either the source or the target report. It
 * first checks that the chosen side has a report path, then decodes that side's stored marks bytes
 * from UTF-8 JSON into TableauMark objects and shows them in a modal marks window. Confirming the
 * window writes the edited marks back to the same side as JSON bytes. Otherwise, if the window's
 * tag asks for a capture, it awaits a capture for that side, may close the source browser, and on
 * success reads the response into the model. Busy indicator and busy cursor are reset on every
 * exit path.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Converter;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Being async void, any exception from this handler would go to the dispatcher, so all
        /// work is inside one try whose catch logs and whose finally clears the busy state,
        /// including after the early returns.
        /// </summary>
        private async void Capture_Marks_Filters_ElementClicked(object category)
        {
            try
            {
                byte[] tempMarksData = this.DataCompare_Model.SourceFiltersData;
                // A side with no report path shows an alert and stops before any dialog opens;
                // categories other than Source or Target skip both checks.
                if (category.ToString() == "Source")
                {
                    string source_path = DataCompare_Model.Source_Path;
                    if (string.IsNullOrEmpty(source_path))
                    {
                        // select a dashboard to capture
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Please Drag Drop a report."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                }
                if (category.ToString() == "Target")
                {
                    string target_path = DataCompare_Model.Target_Path;
                    if (string.IsNullOrEmpty(target_path))
                    {
                        // select a dashboard to capture
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new System.Windows.Controls.TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Please Drag Drop a report."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                }
                // Picks the stored marks bytes for the chosen side; any other category ends the
                // handler here without opening a window.
                if (category.ToString() == "Source")
                    tempMarksData = this.DataCompare_Model.SourceMarksData;
                else if (category.ToString() == "Target")
                    tempMarksData = this.DataCompare_Model.TargetMarksData;
                else
                {
                    return;
                }



                // Starts empty so the window still opens with no marks when the side has no stored
                // bytes or the JSON fails to parse.
                ObservableCollection<TableauMark> filters = new ObservableCollection<TableauMark>();

                if (tempMarksData != null && tempMarksData.Length > 0)
                {
                    string marksData_String = Encoding.UTF8.GetString(tempMarksData);
                    if (!string.IsNullOrEmpty(marksData_String))
                    {
                        try
                        {
                            string data = marksData_String;

                            // MarkValueConverter is supplied only when reading; a parse exception
                            // is logged and leaves the empty collection in place.
                            filters = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(data, new MarkValueConverter());
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }
                }

                var win = new Selvivik.CommonControls.Views.TableauMarksWindow(filters);
                win.ShowDialog();

                // The tag is read after ShowDialog returns, once the window has closed, and is
                // later compared with "InitiateCapture".
                object resultTag = win.Tag;

                var dlgResult = win.DialogResult;
                // do nothing on cancel
                if (dlgResult.HasValue && dlgResult.HasValue && dlgResult.Value)
                {
                    ObservableCollection<TableauMark> filterList = win.GetMarksCollection();
                    // A null collection from the window leaves the side's stored marks unchanged.
                    if (filterList == null)
                        return;
                    // Serialized without the converter, then stored as UTF-8 bytes, the same
                    // encoding the read path above decodes.
                    string marksData = Newtonsoft.Json.JsonConvert.SerializeObject(filterList);
                    tempMarksData = Encoding.UTF8.GetBytes(marksData);

                    if (category.ToString() == "Source")
                        this.DataCompare_Model.SourceMarksData = tempMarksData;
                    else if (category.ToString() == "Target")
                        this.DataCompare_Model.TargetMarksData = tempMarksData;

                }
                else
                {
                    //initiate capture content
                    if (string.IsNullOrEmpty(resultTag.ToString()) || !resultTag.ToString().Equals("InitiateCapture"))
                        return;

                    // Runs only when the tag is exactly "InitiateCapture"; any other tag, closed
                    // without confirming, just returns.
                    var response = await CaptureTableau_Marks_Filters(category.ToString(), DataCompare_Model, true, true, false, "", "");

                    // A new PreviewClosed handler is added to _window on every capture, each one
                    // setting Cancel to false and logging.
                    if (_window != null)
                    {
                        //stopping logic to stop from disposing while capturing. (when with some seconds delay).
                        _window.PreviewClosed += (s, e) =>
                        {
                            e.Cancel = false;
                            Logger4Net.Write(LogLevel.Debug, "preview closing browser.");
                        };
                    }

                    bool isCloseBrowser = false;
                    // If the setting is not parseable as a boolean, TryParse leaves the flag false
                    // and no browser is closed; when true, the source browser control is closed
                    // whichever side was captured.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out isCloseBrowser);
                    if (isCloseBrowser)
                    {
                        if (DataCompare_Model.Source_BrowserControl != null)
                        {
                            DataCompare_Model.Source_BrowserControl.Close();
                        }
                    }

                    // Item1 is the success flag and Item2 the payload handed to
                    // Read_CaptureResponse; a failed capture reads nothing.
                    bool captureSuccess = response.Item1;
                    if (captureSuccess)
                    {
                        // The response is read with the captured side and that side's connection browser.
                        if (category.ToString() == "Target")
                            Read_CaptureResponse("target", DataCompare_Model, DataCompare_Model.BICONN_ID_TWO.SelectedBrowser, response.Item2, true, true, true, false);
                        else
                            Read_CaptureResponse("source", DataCompare_Model, DataCompare_Model.BICONN_ID_ONE.SelectedBrowser, response.Item2, true, true, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs after every return and after a logged exception, so the busy indicator and
                // the busy cursor for this test plan are always cleared.
                Is_BusyModel.SetBusyIndicator(false, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
            }
        }
    }
}
