/*
 * Exposes the view model's navigation, save and benchmark-update commands as Telerik delegate
 * commands, and handles the event raised when a test case is removed. Each command property
 * creates its command the first time it is read and returns that same instance on every later
 * read, so every binding shares one command. The remove handler resets the progress step and label
 * editing and waits one second before refreshing the labels. It then raises events that close open
 * interfaces and reopen the plan's folder, and, when the event carries a record, the folder of
 * that record.
 */
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Lib;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Telerik.Windows.Controls.Charting;
using Selvivik.Common.Events;
using Selvivik.Controls.Service.Network;
using Selvivik.CommonControls.Views;
using System.IO;
using Telerik.Windows.Controls;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Selvivik.Common.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The command is created on the first read, bound to NavigationAction, and the same
        /// instance is returned after that.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new Telerik.Windows.Controls.DelegateCommand(NavigationAction);
                }
                return _navigationCommand;
            }
        }
    
        /// <summary>
        /// The order matters: interfaces are closed first, then the plan's folder is opened, and
        /// the record's folder is opened last, so it is the final selection. As an async void
        /// handler, an exception thrown after the await does not reach the code that raised the
        /// event.
        /// </summary>
        private async void EventsHandler_OnRemoveTestCase(object sender, Selvivik.Common.Events.CommonEventArgs e)
        {
            IsNext = true;
            SetProgressStep();
            LabelControl.IsUserAddingLabel_newArtifact = false;
            await System.Threading.Tasks.Task.Delay(1000);
            LabelControl.Refresh();
            Selvivik.Common.Events.EventsHandler.RaiseOnMenuSelectionChanged(this, new Selvivik.Common.Events.CommonEventArgs() { Tag = "CLOSE_INTERFACES" });
            Selvivik.Common.Events.EventsHandler.RaiseOnChangeOfSelectedObject(new FolderModel { ID = TestPlan.FolderId }, new Common.Events.CommonEventArgs() { Tag = "Open Folder" });
            if (e.Records != null)
            {
                // This is a direct cast, so a Records value that is not an ITask throws
                // InvalidCastException here.
                var selectedRecord = (Selvivik.Task.ITask)e.Records;
                var folderModel = WebServiceHelper.GetFolderObjectById(selectedRecord.FolderId);
                Selvivik.Common.Events.EventsHandler.RaiseOnChangeOfSelectedObject(folderModel, new Selvivik.Common.Events.CommonEventArgs() { Tag = "Open Folder" });
            }
        }

        /// <summary>
        /// Save command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _saveDataCommand = null;
        /// <summary>
        /// The command is created on the first read and the same instance is returned after that;
        /// executing it runs SaveScreenTwo.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SaveDataCommand
        {
            get
            {
                if (_saveDataCommand == null)
                {
                    _saveDataCommand = new Telerik.Windows.Controls.DelegateCommand(SaveScreenTwo);
                }
                return _saveDataCommand;
            }
        }
        /// <summary>
        /// update Benchmark Data Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _updateBenchmarkCommand = null;
        /// <summary>
        /// The command is created on the first read and the same instance is returned after that;
        /// executing it runs UpdateBenchmark.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand UpdateBenchmarkCommand
        {
            get
            {
                if (_updateBenchmarkCommand == null)
                {
                    _updateBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(UpdateBenchmark);
                }
                return _updateBenchmarkCommand;
            }
        }
}
}
