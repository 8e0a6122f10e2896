/*
 * Provides the target report's save commands and a teardown that disposes the shared Selenium
 * driver pools, then kills every running chromedriver process tree.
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
public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
{
    #region Public Properties
    #endregion
    #region Commands
    #region Business Objects Command
    /// <summary>
    /// Each access to these expression-bodied properties builds a new command; the first two pass
    /// an empty string to SaveAction, the third passes "Validation".
    /// </summary>
    public RelayCommand BusinessObjects_SaveTargetModel_Action => new(arg => SaveAction(""));
    public RelayCommand BusinessObjects_SaveBIValidation_Action => new(arg => SaveAction(""));
    public RelayCommand BusinessObjects_ValidationTestCase_Action => new(arg => SaveAction("Validation"));
    #endregion
    #endregion
    #region Methods
    #region Change_Connections_Tree
    public async Task ClearDispose()
    {
        SeleniumDriverPoolManager.Instance.DisposeAllPools();
        GC.SuppressFinalize(SeleniumDriverPoolManager.Instance);
        try
        {
            // Matching is by process name, so chromedriver processes not started by the pools are
            // ended too.
            foreach (Process PROCESS in Process.GetProcessesByName("chromedriver"))
            {
                try
                {
                    ProcessUtilities.KillProcessTree(PROCESS);
                }
                catch
                {
                    // If killing through the Process object throws, this falls back to ending the
                    // tree by name; the outer catch keeps any failure in the sweep from
                    // propagating.
                    ProcessUtilities.EndProcessTree(PROCESS.ProcessName);
                }
            }
        }
        catch { }
    }
    #endregion
    #endregion
}
