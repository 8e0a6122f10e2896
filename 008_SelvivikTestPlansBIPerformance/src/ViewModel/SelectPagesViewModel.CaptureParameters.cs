/*
 * Opens the Tableau parameters dialog for a page, or for the page behind a run, and stores the
 * edited parameters back on that page's model when the dialog is confirmed. The dialog works on a
 * new ObservableCollection built from the current list, with a cloned connection from
 * GetBiModelForCapture and the page path. The model's list is replaced only after confirmation.
 * The busy indicator is raised at the start, and it and the busy cursor are cleared in every
 * outcome.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Web;

using Selvivik.Common;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;

using Selvivik.Entities;

using Selvivik.Common.Logging;

using OBJ = System.Collections.Generic.Dictionary<string, object>;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Lib;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls.Charting;
using System.Windows.Interop;
using System.Windows.Input.StylusPlugIns;
#endregion

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Contains no await, so despite being async it runs synchronously on the caller's thread
        /// and blocks at ShowDialog until the dialog closes.
        /// </summary>
        private async void LoadCaptureParameters(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // A null param shows no dialog, but the finally block still clears the busy state.
                if (param != null)
                {
                    PerformanceModel _model = new PerformanceModel();
                    // If param is neither model type, a fresh empty PerformanceModel is edited and
                    // the result is discarded.
                    if( param is PerformanceModel)
                    {
                        _model = param as PerformanceModel;
                    }
                    else if( param is PerformanceRunModel)
                    {
                        PerformanceRunModel runModel = param as PerformanceRunModel;
                        // The run's own page model is edited, so the new parameters land on that
                        // shared object rather than on a copy.
                        _model = runModel.Model;
                    }
                    // A null collection is replaced with an empty list, so the dialog always gets
                    // a collection to edit.
                    if (_model.ParametersCollection == null)
                    {
                        _model.ParametersCollection = new List<TableauParameter>();
                    }
                    string path = _model.PagePath + "/";
                    // The connection is a clone, so settings changed for the dialog leave the
                    // page's BIModel unchanged.
                    BIModel biModel = GetBiModelForCapture(_model);
                    // The page path gets a trailing "/" before it is passed to the dialog.
                    TableauParametersWindow tableauParameters = new TableauParametersWindow(new ObservableCollection<TableauParameter>(_model.ParametersCollection), biModel, path);
                    tableauParameters.ShowDialog();
                    // The collection is replaced only when the dialog returns true; cancel or
                    // close keeps the previous parameters.
                    if (tableauParameters.DialogResult != null && tableauParameters.DialogResult.HasValue && tableauParameters.DialogResult.Value)
                    {
                        var parameters = tableauParameters.GetParametersCollection();
                        // A confirmed dialog that returns null keeps the old list.
                        if (parameters != null)
                        {
                            _model.ParametersCollection = parameters.ToList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including those from the dialog, are logged and not rethrown, because an
                // async void method has no caller to receive them.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                // This event is sent in every outcome, including a null param, so listeners see
                // the plan as no longer busy.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }

    }
}
