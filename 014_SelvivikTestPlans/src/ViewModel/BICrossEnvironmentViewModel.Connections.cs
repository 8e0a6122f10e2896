using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel
    {
        private BIModel _bIConnectionTwoR;

        /// <summary>
        /// The plan's five steps, Ids 1 to 5: its properties, the views' run settings, the rules,
        /// the run and the run history. Back is hidden on the first step and Next on the last.
        /// The plan's menu is the "Home" node with Run, Run History and Properties under it.
        /// </summary>
        public BICrossEnvironmentViewModel()
        {
            AddStep(1, "Properties", new StartView());
            AddStep(2, "Run Settings", new RunSettingView());
            AddStep(3, "Rules", new RulesView());
            AddStep(4, "Run", new RunView());
            AddStep(5, "Run History", new RunHistoryView());

            Root = new CTMenuItem() { Header = "Home" };
            Root.Children = new ObservableCollection<CTMenuItem>
            {
                new CTMenuItem() { Header = "Run" },
                new CTMenuItem() { Header = "Run History" },
                new CTMenuItem() { Header = "Properties" }
            };
        }

        private void AddStep(int id, string tag, UserControl control)
        {
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = id,
                Tab_id = id - 1,
                IsEnabled = true,
                IsSelected = id == 1,
                Tag = tag,
                Text = tag,
                Control = control,
                Back = id == 1 ? Visibility.Collapsed : Visibility.Visible,
                Next = id == 5 ? Visibility.Collapsed : Visibility.Visible,
                Progress = id * 20
            });
        }

        /// <summary>
        /// Opens a saved plan.
        /// </summary>
        public BICrossEnvironmentViewModel(TestPlan plan) : this()
        {
            TestPlan = plan;
        }

        /// <summary>
        /// The BI connections to choose from: the children of the first root of the connection
        /// tree; empty when the tree is empty.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    List<BIModel> list = TreeModelData.Instance.Collection.FirstOrDefault().Children.ToList();
                    return new BIModelCollection(list);
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// The connection chosen for the first environment: the same value as BIConnectionOne.
        /// </summary>
        public BIModel BIConnectionOneR
        {
            get { return BIConnectionOne; }
            set
            {
                BIConnectionOne = value;
                OnPropertyChanged(() => BIConnectionOneR);
            }
        }

        /// <summary>
        /// The connection chosen for the second environment.
        /// </summary>
        public BIModel BIConnectionTwoR
        {
            get { return _bIConnectionTwoR; }
            set
            {
                _bIConnectionTwoR = value;
                OnPropertyChanged(() => BIConnectionTwoR);
            }
        }
    }
}
