using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.ArchitectedInterfaces;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls.TreeView;
using Selvivik.Common;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using System.ComponentModel;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Common.Events;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Data;
using BusinessObjects.DSWS.Session;
using static Selvivik.TestPlans.Data.DBHelper;
using Telerik.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        private async void Edit_Description(object param)
        {
            try
            {
                // An EnvironmentObject opens the description editor keyed by TestCaseId. Anything
                // else is treated as an EnvRunModel and opens the disposition editor.
                if (param is EnvironmentObject)
                {
                    EnvironmentObject env_object = param as EnvironmentObject;
                    Action dispatchAction = () =>
                    {
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            RunCollection.ToList().ForEach(c => c.IsDirty = false);
                        });
                    };
                    await Task.Run(dispatchAction);
                    // Objects with no positive TestCaseId get no editor.
                    if(env_object.TestCaseId > 0)
                    {
                        ScrollViewer viewer = new ScrollViewer();
                        RadWindow window_1 = new RadWindow();
                        window_1.Header = "Edit Description";
                        window_1.Owner = Application.Current.MainWindow;
                        window_1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window_1.ResizeMode = ResizeMode.CanResizeWithGrip;
                        TextViewer reader_1 = new TextViewer() { DataText = env_object.Description.ToString(), Is_Description = true, Id = env_object.TestCaseId,Plan = TestPlan };
                        viewer.Content = reader_1;
                        window_1.Content = reader_1;
                        window_1.ShowDialog();
                    }
                }
                else
                {
                    EnvRunModel env_data = param as EnvRunModel;
                    Action dispatchAction = () =>
                    {
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            RunCollection.ToList().ForEach(c => c.IsDirty = false);
                        });
                    };
                    await Task.Run(dispatchAction);
                    // A run's own Id is preferred. tc_run_id is used only when Id is not positive,
                    // and the comment handler looks items up in the same order.
                    if (env_data.Id > 0)
                    {
                        ScrollViewer viewer = new ScrollViewer();
                        RadWindow window_1 = new RadWindow();
                        window_1.Header = "Edit Disposition";
                        window_1.Owner = Application.Current.MainWindow;
                        window_1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window_1.ResizeMode = ResizeMode.CanResizeWithGrip;
                        TextViewer reader_1 = new TextViewer() { DataText = env_data.Disposition.ToString(), Is_Description = false, Id = env_data.Id, Plan = TestPlan };
                        viewer.Content = reader_1;
                        window_1.Content = reader_1;
                        window_1.ShowDialog();
                    }
                    else if (env_data.tc_run_id > 0)
                    {
                        ScrollViewer viewer = new ScrollViewer();
                        RadWindow window_1 = new RadWindow();
                        window_1.Header = "Edit Disposition";
                        window_1.Owner = Application.Current.MainWindow;
                        window_1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window_1.ResizeMode = ResizeMode.CanResizeWithGrip;
                        TextViewer reader_1 = new TextViewer() { DataText = env_data.Disposition.ToString(), Is_Description = false, Id = env_data.tc_run_id, Plan = TestPlan };
                        viewer.Content = reader_1;
                        window_1.Content = reader_1;
                        window_1.ShowDialog();
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
