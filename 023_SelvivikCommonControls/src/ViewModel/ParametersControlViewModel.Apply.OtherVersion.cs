/*
 * Runs the parameter apply as one busy operation. The busy indicator is raised and Message is
 * cleared, then ApplyParametersTask runs on the thread pool, and RefreshAfterApply starts only
 * after it has finished. An exception from either step is logged and not rethrown, which matters
 * in an async void method, and the indicator is lowered in finally whatever the outcome.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.CommonControls.Model;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Functional;
using System.Windows.Controls;
using System.Data.SQLite;
using static Selvivik.Common.DelegateFactory;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using System.Runtime.CompilerServices;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        private async void Apply()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Applying...");
                Message = string.Empty;

                // Both steps run off the calling thread, and an exception in the first skips the
                // second.
                await Task.Run(() => ApplyParametersTask());
                await Task.Run(() => RefreshAfterApply());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
