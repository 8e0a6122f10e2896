using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Events;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// The work area's view model: the open plans are the shared tabs (TreeData.TabsData), the current
    /// wizard is the plan of the selected tab, connections dropped on it are handed to that plan, and
    /// the DB connection actions of its tree are those of the DB connections screen.
    /// </summary>
    public class WorkAreaViewModel : SelvivikViewModelBase, IViewModel
    {
        private readonly WorkAreaView _view;
        private readonly DBConnectionsViewModel _dbConnections = new DBConnectionsViewModel();
        private ProgressBarItem _current_Parameters;

        public WorkAreaViewModel(WorkAreaView view)
        {
            _view = view;
        }

        public TreeModelData TreeData
        {
            get { return TreeModelData.Instance; }
        }

        /// <summary>The plan of the selected tab, or null when no tab is selected.</summary>
        public TestPlan CurrentWizard
        {
            get
            {
                var tab = TreeData.TabsData.Where(t => t.IsSelected).FirstOrDefault();
                return tab == null ? null : tab.TestPlan;
            }
        }

        /// <summary>Whether the item being dragged may be dropped on the current wizard.</summary>
        public bool canDrag { get; set; }

        public ProgressBarItem Current_Parameters
        {
            get { return _current_Parameters; }
            set
            {
                _current_Parameters = value;
                OnPropertyChanged(() => Current_Parameters);
            }
        }

        /// <summary>
        /// Hands a dropped connection to the open plan's wizard: a change event named after the plan, under
        /// each type the plans take a dropped connection by (Drop, DragDrop, BIModel). A connection whose
        /// mapping the plan's saved connection refuses is not handed on as a Drop, which its plans add
        /// unchecked; the plans that take DragDrop or BIModel check it against their current connection.
        /// </summary>
        public void AddDataToControl(object item, bool mappingAccepted = true)
        {
            TestPlan plan = CurrentWizard;
            if (plan == null)
                return;
            foreach (EventArgType type in new[] { EventArgType.Drop, EventArgType.DragDrop, EventArgType.BIModel })
                if (mappingAccepted || type != EventArgType.Drop)
                    EventsHandler.RaiseOnChange(_view, new CommonEventArgs() { Data = item, TypeId = type, Name = plan.Name });
        }

        public void RefreshDBConnections()
        {
            _dbConnections.RefreshModelLoaded();
        }

        public Task RemoveDBConnectionFromDatabase(DBModel model)
        {
            return _dbConnections.RemoveDBConnectionFromDatabase(model);
        }

        public void Dispose()
        {
            _dbConnections.DisposeViewModel();
        }

        /// <summary>
        /// A plan handed to the work area (its "Test Plan Object" parameter, see AddToControl) is
        /// opened in a tab by the main screen (OpenTestPlan, through TestPlanTaskFactory).
        /// </summary>
        private void OpenPlanOfParameters()
        {
            TestPlan plan = Current_Parameters == null ? null : Current_Parameters.Parameters.GetParameterValue(NavigationConstants.TestPlan_Object) as TestPlan;
            if (plan != null)
                EventsHandler.RaiseOnNavigateToRunHistory(_view, new CommonEventArgs { Tag = plan });
        }

        public void OnViewModelLoaded()
        {
            OpenPlanOfParameters();
        }

        public void RefreshModelLoaded()
        {
            OpenPlanOfParameters();
        }

        public void DisposeViewModel()
        {
            Dispose();
        }
    }
}
