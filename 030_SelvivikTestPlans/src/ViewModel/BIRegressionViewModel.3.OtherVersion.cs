using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            if (e.TypeId == EventArgType.DragDrop)
            {
                if (string.IsNullOrEmpty(e.Name))
                {
                    return;
                }

                // Drop events go to every open plan, so only the plan whose name matches (ignoring
                // case) takes one.
                if (!TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                if (e.Data != null)
                {
                    if (e.Data is BIModel)
                    {
                        // Items dropped while the basic settings step is shown are ignored. Only
                        // the dashboard settings step takes a dragged model.
                        if (SelectedProgressItem.Id == (int)BIRunTypes.BasicSettings)
                        {
                            return;
                        }
                        else if (SelectedProgressItem.Id == (int)BIRunTypes.DashboardSetting)
                        {

                            var model = e.Data as BIModel;

                            // For now, we are validating the connections before drag & drop
                            if (BIModel.Mapping != model.Mapping)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026") + " " + this.BIModel.Mapping,
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });

                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + this.BIModel.Mapping);
                                });

                                return;
                            }
                            
                            // Create new cancel token
                            Task_Canceller = new CancellationTokenSource();

                            OnBIModelDragged(model);

                            return;
                        }
                    }
                }
            }
            else
            {
                // Any event other than drag and drop just clears the busy indicator.
                Is_BusyModel.SetBusyIndicator(false);
            }
            
        }
    }
}
