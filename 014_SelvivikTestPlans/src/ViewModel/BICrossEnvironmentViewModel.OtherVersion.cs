/*
 * Exposes the view model's bindable commands: one passes a string parameter to TestPlanStepAction,
 * and six pass an object parameter to create-or-view and update actions for catalog XML,
 * permissions and audit data benchmarks. Each getter builds its DelegateCommand on first read and
 * stores it in its backing field. Later reads, and every binding, therefore get that same
 * instance.
 */
namespace Selvivik.TestPlans.ViewModel
{
    using Selvivik.CommonControls;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Catalog;
    using Selvivik.CommonControls.Views;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The bound command parameter is handed to TestPlanStepAction typed as string, unlike the
        /// benchmark commands below, which take object.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<string> TestPlanCommand
        {
            get
            {
                // The null check alone decides creation, and the getter never replaces a command
                // once stored. Handlers that subscribed to the first instance therefore stay
                // attached to the one the view keeps using.
                if (_testPlanCommand == null)
                {
                    _testPlanCommand = new Selvivik.Common.Command.DelegateCommand<string>(TestPlanStepAction);
                }
                return _testPlanCommand;
            }
        }

        /// <summary>
        /// Benchmark commands come in create-or-view and update pairs per data kind; this pair,
        /// with the next property, covers catalog XML. Each forwards its object parameter unchanged
        /// to its action.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> CreateOrViewCatalogXMLBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewCatalogXMLBenchmarkCommand == null)
                {
                    _CreateOrViewCatalogXMLBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(CreateOrViewCatalogXMLBenchmarkAction);
                }
                return _CreateOrViewCatalogXMLBenchmarkCommand;
            }
        }

        public Selvivik.Common.Command.DelegateCommand<object> UpdateCatalogXMLBenchmarkCommand
        {
            get
            {
                if (_updateCatalogXMLBenchmarkCommand == null)
                {
                    _updateCatalogXMLBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(UpdateCatalogXMLBenchmarkAction);
                }
                return _updateCatalogXMLBenchmarkCommand;
            }
        }

        /// <summary>
        /// Permissions benchmark pair, built lazily in the same way as the catalog XML pair.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> CreateOrViewPermissionsBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewPermissionsBenchmarkCommand == null)
                {
                    _CreateOrViewPermissionsBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(CreateOrViewPermissionsBenchmarkAction);
                }
                return _CreateOrViewPermissionsBenchmarkCommand;
            }
        }

        public Selvivik.Common.Command.DelegateCommand<object> UpdatePermissionsBenchmarkCommand
        {
            get
            {
                if (_UpdatePermissionsBenchmarkCommand == null)
                {
                    _UpdatePermissionsBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(UpdatePermissionsBenchmarkAction);
                }
                return _UpdatePermissionsBenchmarkCommand;
            }
        }

        /// <summary>
        /// Audit data benchmark pair. Like every command here, it is constructed with only an
        /// execute delegate, so no can-execute check is supplied in this code.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> CreateOrViewAuditDataBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewAuditDataBenchmarkCommand == null)
                {
                    _CreateOrViewAuditDataBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(CreateOrViewAuditDataBenchmarkAction);
                }
                return _CreateOrViewAuditDataBenchmarkCommand;
            }
        }

        public Selvivik.Common.Command.DelegateCommand<object> UpdateAuditDataBenchmarkCommand
        {
            get
            {
                if (_UpdateAuditDataBenchmarkCommand == null)
                {
                    _UpdateAuditDataBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(UpdateAuditDataBenchmarkAction);
                }
                return _UpdateAuditDataBenchmarkCommand;
            }
        }
    }
}
