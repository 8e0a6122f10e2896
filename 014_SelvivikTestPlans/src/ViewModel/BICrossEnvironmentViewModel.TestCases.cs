using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Adds test cases: the item passed, else the items chosen in a search of the first
        /// connection.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> TableauSearchCommand
        {
            get
            {
                if (_TableauSearchCommand == null)
                {
                    _TableauSearchCommand = new Selvivik.Common.Command.DelegateCommand<object>(AddTestCasesAction);
                }
                return _TableauSearchCommand;
            }
        }

        /// <summary>
        /// Saves the plan's test cases (new ones inserted, changed ones updated), once there are any.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand SaveDataCommand
        {
            get
            {
                if (_saveDataCommand == null)
                {
                    _saveDataCommand = new Selvivik.Common.Command.DelegateCommand(() => SaveAllPreRuns(), () => PreRunCollection != null);
                }
                return _saveDataCommand;
            }
        }

        /// <summary>
        /// A plan not saved yet is saved first, since its test cases are stored under its id.
        /// </summary>
        private void AddTestCasesAction(object obj)
        {
            if (TestPlan.Id <= 0 && !Savecommand())
            {
                return;
            }
            if (PreRunCollection == null)
            {
                PreRunCollection = new EnvRunModelCollection();
            }
            BIModel item = obj as BIModel;
            if (item != null)
            {
                RunTask(item);
                return;
            }
            RadWindow window = new RadWindow();
            window.Header = "Search";
            window.Height = 500;
            window.Width = 750;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            TableauSearch search = new TableauSearch(TPType.Catalog, BIConnectionOne, "PDF");
            window.Content = search;
            window.ShowDialog();
            foreach (BIModel selected in search.Selected_List)
            {
                RunTask(selected);
            }
        }

        /// <summary>
        /// The test case of one item of the first connection (a clone carrying the item's path and
        /// type), not yet benchmarked nor saved.
        /// </summary>
        private EnvRunModelCollection GetSelectedItemsBenchmark(BIModel model)
        {
            EnvRunModel catalog = new EnvRunModel();
            catalog.Path = model.Paths;
            catalog.PageName = model.Type;
            catalog.ModelType = model.ModelType;
            catalog.bIModel = model;
            catalog.Settings = Settings;
            catalog.EnvObject = new EnvironmentObject() { Path = model.Paths, ObjectType = model.Type, BiModel = model };
            catalog.PreRunModel = new Catalog_RunModel() { BIConnection = model };
            catalog.IsSelected = true;
            return new EnvRunModelCollection { catalog };
        }

        /// <summary>
        /// Captures each test case from the first connection; a failed capture is kept on the test
        /// case with its message.
        /// </summary>
        private Task BenchmarkRunCollection(EnvRunModelCollection collection)
        {
            return Task.Run(() => collection.ToList().ForEach(m =>
            {
                m.Settings = Settings;
                m.Benchmark(Settings);
                m.IsDirty = true;
            }));
        }

        /// <summary>
        /// Inserts the test cases without an id and updates the changed ones, in the repository of
        /// the first connection.
        /// </summary>
        private Task SaveDashboardCollection(List<EnvRunModel> collection, bool rebenchmark)
        {
            return Task.Run(() => collection.ForEach(model =>
            {
                if (model.Id == 0)
                {
                    DBHelper.SaveDashboard(TestPlan, BIConnectionOne, model);
                    model.IsSaved = true;
                    ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Info, model.Path + " saved."));
                }
                else if (model.IsDirty)
                {
                    DBHelper.UpdateDashboard(TestPlan, BIConnectionOne, model, rebenchmark);
                    model.IsDirty = false;
                }
            }));
        }

        /// <summary>
        /// A Power BI dataset's test cases are the visuals chosen from the first connection.
        /// </summary>
        private void nv()
        {
            RadWindow window = new RadWindow();
            window.Header = "Power BI";
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Selvivik.TestPlans.Views.PBI_Visual_Selection selection = new Selvivik.TestPlans.Views.PBI_Visual_Selection(BIConnectionOne);
            window.Content = selection;
            window.ShowDialog();
            foreach (BIModel selected in selection.Selected_List)
            {
                RunTask(selected);
            }
        }
    }
}
