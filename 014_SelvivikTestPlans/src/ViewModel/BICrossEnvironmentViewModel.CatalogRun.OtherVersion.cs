/*
 * Runs the benchmark of one test case and turns any exception into a failed status on that test
 * case.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using ICSharpCode.AvalonEdit;
using Telerik.Windows.Controls;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Text;
using System.Xml;
using System.Data.SqlClient;
using DHA = DiffPlex.DiffBuilder.Model;
using Selvivik.TestPlans.BIDataCompare;
using Telerik.Windows.Controls.GridView;
using Microsoft.Win32;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Returns the same EnvRunModel it was given, changed in place. Exceptions from the run are
        /// caught here rather than passed on.
        /// </summary>
        private EnvRunModel CatalogRun(EnvRunModel runModel)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // The busy indicator is shown and the culture settings are applied before
                // RunBenchmark starts.
                ConfigurationHelper.SetCultureSettings();
                RunBenchmark(runModel);
            }
            catch (Exception e)
            {
                // On failure the status becomes Fail and the exception's message is kept on the
                // model, then the exception is logged.
                runModel.Catalogxml_run_status = EStatus.Fail;
                runModel.Message = e.Message;
                Logger4Net.WriteException(e);
            }
            return runModel;
        }
    }
}
