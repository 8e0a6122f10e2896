/*
 * Refreshes the view model's trees after a change. Each method loads the database list on the
 * thread pool first, then starts a background thread for its own tree update while
 * Change_Connections_Tree runs alongside it on the caller's context.
 */
#region

using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Logging;
using RelayCommand = Selvivik.Common.JSONConverter.RelayCommand<object>;
using Selvivik.Entities;
using DataCompareModel = Selvivik.CommonControls.Model.DataCompare.DataCompareModel;
using DataCompareSettings = Selvivik.CommonControls.Model.DataCompare.DataCompareSettings;
#endregion
namespace Selvivik.TestPlans.BIDataCompare.ViewModel;
public partial class TargetReportViewModel
{
    /// <summary>
    /// Being async void, callers cannot await it or observe its exceptions.
    /// </summary>
    private async void Change_ConnectionTree(Thread thread)
    {
        Logger4Net.Write(LogLevel.Trace, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
        await Task.Run(() => DataBase_List_Get());
        thread = new Thread(() => Change_Connections_ConnectionTree())
        {
            IsBackground = true
        };
        // The thread is stored only in the parameter, so the caller's reference stays unchanged
        // and nothing here joins it.
        thread.Start();
        Change_Connections_Tree();
        Logger4Net.Write(LogLevel.Trace, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");
    }
    private async void Change_ReportTree(Thread thread)
    {
        Logger4Net.Write(LogLevel.Trace, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
        await Task.Run(() => DataBase_List_Get());
        thread = new Thread(() => Change_Filters_ReportTree())
        {
            IsBackground = true
        };
        thread.Start();
        Change_Connections_Tree();
        Logger4Net.Write(LogLevel.Trace, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");
    }
}
