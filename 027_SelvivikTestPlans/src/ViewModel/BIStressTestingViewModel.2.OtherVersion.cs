using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using Selvivik.Lib.PromptSelection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using PageParameters = Selvivik.Entities.PageParameters;
using Selvivik.Data;
using System.Windows.Media;
using Selvivik.Common.Helper;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.TextFormatting;
using Telerik.Charting;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using System.Web;
using System.Data;
using Selvivik.CommonControls.Views.Stress;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        public Selvivik.Common.Command.DelegateCommand VerifyCommand
        {
            get
            {
                if (_VerifyCommand == null)
                {
                    _VerifyCommand = new Selvivik.Common.Command.DelegateCommand(VerifyAction);
                }
                return _VerifyCommand;
            }
        }

        /// <summary>
        /// Stress plans await the load check against MonitorCollection. Every other test type calls
        /// VerifyStress without waiting for it.
        /// </summary>
        private async void VerifyAction()
        {
            if (TestPlan.Test_Type.Type == StressTestingType.Stress)
                await Base_Service_Helper.Instance.Base_Service_Instance.VerifyLoad(MonitorCollection);
            else
                Base_Service_Helper.Instance.Base_Service_Instance.VerifyStress();
        }

        public DelegateCommand<Object> EditParameters
        {
            get
            {
                if (_EditParameters == null)
                {
                    _EditParameters = new DelegateCommand<object>(EditParametersAction);
                }
                return _EditParameters;
            }
        }

        /// <summary>
        /// The command parameter must be the Button itself, with a PageParameters item as its
        /// DataContext. Anything else is ignored.
        /// </summary>
        private async void EditParametersAction(object item)
        {
            if (item != null && item is System.Windows.Controls.Button)

            {
                try
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading list of values...");
                    System.Windows.Controls.Button btn = item as System.Windows.Controls.Button;
                    PageParameters param = btn.DataContext as PageParameters;
                    if (param != null)
                    {
                        // The prompt window works on the plan's own BIModel and the chosen
                        // parameter, inside the QualityStudio application context.
                        var promptselection = new PromptSelectionViewModel(this.TestPlan.BIModel, TestPlan, param, ConfigSharedData.Instance.ConfigSettings, eApplication.QualityStudio);
                        await promptselection.Initalize();
                        var window = PromptSelectionHelper.GetPromptWindow(promptselection);
                        var result = window.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
    }
}
