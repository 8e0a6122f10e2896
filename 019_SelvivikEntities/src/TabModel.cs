/*
 * Holds the state of one work-area tab: a shortened header, selection, visibility, current step
 * and the TestPlan it shows, each raising a property-change notification when set.
 * RemoveItemCommand calls RemoveAction, which the view-model constructor points at Close, so the
 * command takes the tab out of the shared tab list and selects a neighbour. Dispose releases the
 * TestPlan and then hands on to the base class.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using System.Timers;
namespace Selvivik.Entities
{
    public class TabModel : SelvivikViewModelBase, IDisposable
    {
        private string _header;

        public string Header
        {
            get
            {
                // Headers over 30 characters are cut to 30 plus "..." and stored back, so a
                // 40-character header reads as 33 characters from then on; null also becomes an
                // empty string.
                if (_header != null && _header.Length > 30)
                {
                    _header = _header.Substring(0, 30) + ("...");
                }
                if (string.IsNullOrEmpty(_header))
                {
                    _header = string.Empty;
                }

                return _header;
            }
            set
            {
                _header = value;
                OnPropertyChanged(() => Header);
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        public Action<TabModel> RemoveAction;
        private DelegateCommand _removeItemCommand;
        public DelegateCommand RemoveItemCommand
        {
            get
            {
                if (_removeItemCommand == null)
                {
                    // The command is created on first read and the same instance is returned
                    // afterwards.
                    _removeItemCommand = new DelegateCommand(RemoveItemAction);
                }
                return _removeItemCommand;
            }
        }

        private void RemoveItemAction(object obj)
        {
            if (RemoveAction != null)
            {
                RemoveAction(this);
            }
        }

        private TestPlan _testPlan = new TestPlan();
        public TestPlan TestPlan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
                OnPropertyChanged(() => TestPlan);
            }
        }

        public object ViewModel;

        public TabModel(object viewModel)
        {
            ViewModel = viewModel;
            // Only this constructor wires RemoveAction; with the parameterless constructor it
            // stays null and RemoveItemCommand does nothing unless a caller assigns it.
            RemoveAction = Close;
        }

        /// <summary>
        /// Closes a work-area tab: it is selected (the plans' close handlers act for the selected
        /// tab), a tab holding a plan raises OnTPClosed with the plan so its screens clean up, and
        /// unless a handler refuses, the tab leaves the work area and its neighbour is selected.
        /// </summary>
        private static void Close(TabModel tab)
        {
            var tabs = Selvivik.Data.TreeModelData.Instance.TabsData;
            // A tab that is not in the shared list is left untouched.
            int index = tabs.IndexOf(tab);
            if (index < 0)
                return;
            foreach (TabModel t in tabs)
                t.IsSelected = t == tab;
            // Close starts true, and a handler of the closed event can set it to false to keep the
            // tab open.
            var args = new Selvivik.Common.Events.CommonEventArgs { Data = tab.TestPlan, Close = true };
            try
            {
                if (tab.TestPlan != null && !string.IsNullOrEmpty(tab.TestPlan.TaskName))
                    Selvivik.Common.Events.EventsHandler.RaiseOnTestPlanClosed(tab, args);
            }
            catch (Exception ex)
            {
                // A handler that fails to clean up does not keep the tab open.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            if (!args.Close)
                return;
            tabs.Remove(tab);
            // Keeps the same position where possible: closing index 2 of three tabs leaves two and
            // selects index Min(2, 1) = 1, while closing index 0 selects the tab that moved into
            // index 0.
            if (tabs.Count > 0)
                tabs[Math.Min(index, tabs.Count - 1)].IsSelected = true;
        }

        public TabModel()
        {
        }

        private Visibility _TabVisibility;

        public Visibility TabVisibility
        {
            get { return _TabVisibility; }
            set
            {
                _TabVisibility = value;
                OnPropertyChanged(() => TabVisibility);
            }
        }

        private string _CurrentStep;
        public string CurrentStep
        {
            get
            {
                return _CurrentStep;
            }
            set
            {
                _CurrentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        ~TabModel()
        {
            // The finalizer releases only what the base class handles; TestPlan is disposed
            // when Dispose is called.
            Dispose(false);
        }

        private bool IsDisposed = false;
        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool Diposing)
        {
            // The TestPlan work runs only on the first explicit Dispose; later calls and the
            // finalizer path skip it, but each call still reaches base.Dispose. Afterwards
            // TestPlan is null.
            if (!IsDisposed && Diposing)
            {
                TestPlan.Dispose();
                TestPlan.Content = null;
                TestPlan = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            IsDisposed = true;
            GC.SuppressFinalize(this);
            base.Dispose(Diposing);
        }
    }
}
