/*
 * Gives the view model a helper that returns the value of the first key-value entry matching a
 * caller-supplied condition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// With no matching entry, the result is the default of the Value type, and callers get it
        /// back as dynamic.
        /// </summary>
        private static dynamic GetValue(KeyValCollection kvCollection, Func<KeyVal, bool> predicate)
        {
            // Entries are tested in order, stopping at the first match.
            return kvCollection.Where(predicate).Select(kv => kv.Value).FirstOrDefault();
        }

    }
}
