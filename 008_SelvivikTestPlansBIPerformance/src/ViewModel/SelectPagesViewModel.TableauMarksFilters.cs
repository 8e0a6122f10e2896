/*
 * Lets the user review or edit the stored Tableau mark selections of a performance model in a
 * modal dialog. Stored marks are UTF-8 JSON bytes, which are decoded into a collection for the
 * dialog. On OK, the edited collection is written back as JSON bytes, and an empty list is stored
 * as empty bytes. If the dialog closes with its Tag set to "InitiateCapture", a capture runs on
 * the model, and a successful response is read back into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using System.Web;
using System.Windows;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Data;

using Newtonsoft.Json;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Converter;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        private async void CaptureTableauMarksFilters(PerformanceModel _model)
        {
            try {
                // will show mark selection always
                ObservableCollection<TableauMark> collections = new ObservableCollection<TableauMark>();
                if (_model.MarksData != null && _model.MarksData.Length > 0) {
                    string selectedMarks = Encoding.UTF8.GetString(_model.MarksData);
                    try {
                        // Malformed JSON is only logged, so the dialog still opens with an empty
                        // collection.
                        collections = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(selectedMarks, new MarkValueConverter());
                    } catch (Exception e) {
                        Logger4Net.WriteException(e);
                    }
                }

                TableauMarksWindow marksWindow = new TableauMarksWindow(collections);
                // ShowDialog blocks until the window closes, so Tag and DialogResult are read only
                // after the user is done.
                marksWindow.ShowDialog();
                object data = marksWindow.Tag;
                if (marksWindow.DialogResult == true) {
                    var obsCollection = marksWindow.GetMarksCollection();
                    if (obsCollection != null) {
                        string _selectedData = JsonConvert.SerializeObject(obsCollection);
                        // Storing "[]" as empty bytes makes an empty selection look like no stored
                        // marks, which matches the null or zero-length check used when reading.
                        if (_selectedData.Trim() == "[]")
                            _selectedData = string.Empty;

                        _model.MarksData = Encoding.UTF8.GetBytes(_selectedData);
                    }
                } else if (!string.IsNullOrEmpty(data.ToString()) && data.ToString().Equals("InitiateCapture")) {
                    Tuple<bool, Dictionary<string, dynamic>> captureResponse = await CaptureTableau_Marks_Filters(_model, false, true);

                    bool closeBrowser = false;
                    // If the setting's text is not a valid boolean, TryParse leaves closeBrowser
                    // false and the browser stays open.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out closeBrowser);
                    if (closeBrowser) {
                        // Close the browser
                        if (_model.BrowserControl != null)
                            _model.BrowserControl.Close();
                    }

                    bool status = captureResponse.Item1;
                    if (status) {
                        ReadCaptureResponse(_model, false, true, captureResponse.Item2 ,true);
                    }
                }
            }  catch (Exception e) {
                // Because the method is async void, no caller can observe its failures, so this
                // catch logs them, including failures from the awaited capture.
                Logger4Net.WriteException(e);
            }
        }


    }
}
