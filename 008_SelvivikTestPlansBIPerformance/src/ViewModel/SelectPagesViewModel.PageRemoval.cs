/*
 * Removes the pages the user has selected from the on-screen collection and from the database, and
 * holds small helpers for alerts, the busy indicator and selection tests. RemoveSelectedPages
 * drives the flow: it takes a snapshot of the selected pages, warns and stops if there are none,
 * asks for confirmation, and shows the busy state. It then removes each page in parallel and, on
 * every exit path, clears the busy state. UI work (dialogs, collection edits, the busy indicator)
 * goes through ApplicationDispatcher, while database drops run on the calling or worker thread.
 * The helpers share PerformanceModel_Collection, Is_BusyModel, BIModel and TestPlan_Details with
 * the rest of the class.
 */
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Controls;
    using Selvivik.Common.Events;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.CommonControls.ViewModel;
    using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.Windows.Controls;

    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Casting the key to dynamic makes the == bind at run time to the key's actual type, so a
        /// string key is compared by its characters rather than by object reference.
        /// </summary>
        private static bool IsSapItemCuidKey(KeyVal k)
        {
            return ((dynamic)k.Key) == "SAP_ITEM_CUID";
        }

        /// <summary>
        /// Returns the pair's value unchanged, as the companion of IsSapItemCuidKey when reading
        /// the matched entry.
        /// </summary>
        private static object GetSapItemCuidValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Shows the 0xBIV368 message in a dialog owned by the main window and logs it at Warn
        /// level. It also switches the busy indicator off, so an operation that ends here does not
        /// leave the UI busy. It builds WPF controls directly, so it must run on the UI thread.
        /// </summary>
        private void ShowNoPagesFoundAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString(),
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow,
            });
            Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Puts the model back to the Waiting status.
        /// </summary>
        private static void SetPendingStatus(PerformanceModel model)
        {
            model.Status = EStatus.Waiting;
        }

        /// <summary>
        /// Returns SaveTestCases' task rather than awaiting it, so the caller decides whether to
        /// await the save.
        /// </summary>
        private Task SaveSelectedTestCases()
        {
            return SaveTestCases();
        }

        /// <summary>
        /// Same delegation as SaveSelectedTestCases; both paths end in one save routine.
        /// </summary>
        private Task SaveTestCasesAfterClose()
        {
            return SaveTestCases();
        }

        /// <summary>
        /// Runs off the UI thread and marshals every dialog and collection edit through the
        /// dispatcher. Any exception ends in the generic 0xBIV045 alert, and the finally block
        /// always clears the busy state.
        /// </summary>
        private void RemoveSelectedPages()
        {
            List<PerformanceModel> pages = null;
            try
            {
                // ToList copies the selection, so removing items from the collection later does
                // not disturb this enumeration.
                pages = PerformanceModel_Collection.Where(r => r.IsSelected).ToList();

                // With nothing selected it warns and returns. The finally block still clears the
                // busy indicator and raises the not-busy event, even though neither was set.
                if (pages == null || pages.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new System.Windows.Controls.TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString(),
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow,
                        });
                        Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                    }));
                    return;
                }

                // The confirmation dialog writes its answer into this captured local, which is
                // then tested once Dispatch returns.
                bool is_confirmed = false;
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    is_confirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                }));
                if (!is_confirmed)
                    return;

                Is_BusyModel.SetBusyIndicator(true, string.Format("Removing selected pages.."));
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });

                Logger4Net.Write(Common.Logging.LogLevel.Info, string.Format("Removing selected pages.."));

                int num_of_records;
                // TryParse leaves 0 when the setting is missing or not numeric, and 0 is then
                // mapped to 1. For example, "4" allows up to four pages to be processed at once,
                // and "abc" gives 0, then 1, so pages are removed one at a time. A value of "-1"
                // passes through and means no limit.
                Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out num_of_records);

                var options = new ParallelOptions
                {
                    MaxDegreeOfParallelism = num_of_records == 0 ? 1 : num_of_records
                };
                // Each iteration queues the collection removal on the UI thread and drops the
                // page's rows on the worker thread. A failure in any iteration surfaces as an
                // AggregateException and is handled by the catch block. Pages already removed by
                // then stay removed.
                Parallel.ForEach(pages, options, page =>
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        PerformanceModel_Collection.Remove(page);
                    }));
                    Selvivik.TestPlans.BIPerformance.Data.DBHelper.DropPages(page.TestCaseId, BIModel);
                    Logger4Net.Write(Common.Logging.LogLevel.Info, page.PageName + " removed ");
                });

                // A single notification for the whole collection after the loop, so bindings
                // refresh once all the removals are queued.
                OnPropertyChanged(() => PerformanceModel_Collection);
            }
            catch
            {
                // A bare catch, so any failure (parsing, dispatch, database) produces the same
                // 0xBIV045 alert, with nothing about which page failed.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new System.Windows.Controls.TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString(),
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow,
                    });
                    Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
                }));
            }
            finally
            {
                // The busy indicator is cleared on the UI thread, while the busy-cursor event is
                // raised on the current thread with the same TestPlan_Details as sender and data.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }));
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }

        /// <summary>
        /// Shows and logs the 0xBIV271 message and leaves the busy indicator untouched.
        /// </summary>
        private static void ShowBIV271Alert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString(),
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow,
            });
            Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString());
        }

        /// <summary>
        /// Selection predicate; IsRecordSelected below is identical.
        /// </summary>
        private static bool IsPageSelected(PerformanceModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Same 0xBIV028 message as the empty-selection path in RemoveSelectedPages, but it must be
        /// called on the UI thread and does not touch the busy state.
        /// </summary>
        private static void ShowNoPagesSelectedAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString(),
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow,
            });
            Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
        }

        /// <summary>
        /// Single-page form of the loop body in RemoveSelectedPages. The UI removal is queued
        /// through the dispatcher and the database drop runs on the calling thread, so the two are
        /// not ordered against each other.
        /// </summary>
        private void RemovePage(PerformanceModel page)
        {
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                PerformanceModel_Collection.Remove(page);
            }));
            Selvivik.TestPlans.BIPerformance.Data.DBHelper.DropPages(page.TestCaseId, BIModel);
            Logger4Net.Write(Common.Logging.LogLevel.Info, page.PageName + " removed ");
        }

        /// <summary>
        /// Shows and logs the 0xBIV045 failure message; ShowSaveFailedAlert shows the same text.
        /// </summary>
        private static void ShowOperationFailedAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString(),
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow,
            });
            Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
        }

        /// <summary>
        /// Clears the busy indicator directly, without the dispatcher used in RemoveSelectedPages,
        /// so the caller must already be on the right thread.
        /// </summary>
        private void HideBusyIndicator()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private static bool IsRecordSelected(PerformanceModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Combines the 0xBIV028 alert with clearing the busy indicator, for paths that turned the
        /// indicator on before finding no selection.
        /// </summary>
        private void ShowNoPagesSelectedAlertAndHideBusy()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString(),
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow,
            });
            Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Same 0xBIV045 dialog and log entry as ShowOperationFailedAlert.
        /// </summary>
        private static void ShowSaveFailedAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString(),
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow,
            });
            Logger4Net.Write(Common.Logging.LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
        }

        /// <summary>
        /// Same action as HideBusyIndicator: it switches the indicator off without going through
        /// the dispatcher.
        /// </summary>
        private void ResetBusyIndicator()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }
    }
}
