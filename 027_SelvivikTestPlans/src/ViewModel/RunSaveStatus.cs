/*
 * Defines three save states for a run, None, Insert and Update, with fixed integer values 0, 1 and
 * 2.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.TestPlans.ViewModel;
using System.Windows;
using Telerik.Charting;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public enum RunSaveStatus
    {
        None=0,
        Insert= 1,
        Update = 2 
    }
}
