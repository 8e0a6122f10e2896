/*
 * Handles the connection-name checks, one per side of the comparison. Each first sets its side's
 * identifier on a worker thread and waits for it. It then starts a background thread that fills a
 * data-table lookup control and refreshes the connection trees without waiting for that thread, so
 * the tree refresh runs while the lookup is still being filled.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Views.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Practices.Prism;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        private async void ConnNameNotEmpty_CheckBtn()
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
            // The identifier is set before the thread starts, so the lookup fill always sees it.
            await System.Threading.Tasks.Task.Run(() => Set_Identifier1());
            // After the first identifier, the second side's lookup control is filled; as a
            // background thread it does not keep the process alive on exit.
            Thread CommonWorkThread = new System.Threading.Thread(new System.Threading.ThreadStart(Set_DataTable_List_In_Entities_LookUp_Control_Two)) { IsBackground = true };
            CommonWorkThread.Start();
            Change_Connections_Tree();
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");
        }
        private async void ConnNameNotEmpty_CheckBtn1()
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
            await System.Threading.Tasks.Task.Run(() => Set_Identifier2());
            // Mirrors the first check: the second identifier is set, then the first side's lookup
            // is filled.
            Thread CommonWorkThread = new System.Threading.Thread(new System.Threading.ThreadStart(Set_DataTable_List_In_Entities_LookUp_Control_One)) { IsBackground = true };
            CommonWorkThread.Start();
            Change_Connections_Tree();
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");

        }
    }
}
