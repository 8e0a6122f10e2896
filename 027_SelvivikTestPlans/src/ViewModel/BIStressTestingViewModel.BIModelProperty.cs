/*
 * Gives the stress-testing view model a public, settable property holding a BIModel instance.
 */
using System;
using System.Data;
using System.Linq;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Selvivik.Controls;
using Selvivik.Lib;
using Selvivik.Entities;
using System.Windows;


using System.Security.Policy;
using Telerik.Windows.Data;
using System.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// As a plain auto-property, assigning a new value raises no property-changed notification
        /// of its own.
        /// </summary>
        public BIModel BIModel { get; set; }

    }
}
