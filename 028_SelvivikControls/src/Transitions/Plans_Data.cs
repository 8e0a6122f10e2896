/*
 * Runs a plan carousel and a set of "add" actions over the plan list and selection stored in the
 * shared TreeModelData instance, so a selection made here is seen by every other reader of that
 * instance. Next and Previous work as they do in Plans: they first pick the forward or backward
 * effect, then move the shared selection around the list in a ring. CreateNewCommand maps a menu
 * text to an action. BI and DB connection texts raise add events carrying new models, one text
 * jumps to the second plan, and each test-plan text raises a new-wizard event that carries the
 * current plan.
 */
using Selvivik.Common.Events;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionControl;
using Telerik.Windows.Controls.TransitionEffects;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace Selvivik.Controls.Transitions
{
    public class Plans_Data : ViewModelBase, ISupportInitialize
    {

        /// <summary>
        /// Index into Transitions of the set used for the latest step; it is always wrapped into
        /// 0..Count-1.
        /// </summary>
        private int currentTransitionIndex;
        private DelegateCommand _CreateNewCommand;
        private TransitionProvider _CurrentTransition;
        private ICommand _SelectNext;
        private ICommand _SelectPrevious;

        private ObservableCollection<TransitionSet> _Transitions;

        /// <summary>
        /// Every read returns the same TreeModelData.Instance; PlanData and SelectedPlan are stored
        /// there and not in this object.
        /// </summary>
        public TreeModelData TreeData { get { return TreeModelData.Instance; } }

        public Plans_Data()
        {
            SelectNext = new DelegateCommand(SelectNextPlan);
            SelectPrevious = new DelegateCommand(SelectPreviousPlan);
            _Transitions = new ObservableCollection<TransitionSet>();
            AddTransitions();
            // Replaces any selection the shared instance already held with its first plan; an
            // empty list leaves the selection unchanged.
            if (TreeData.PlanData.Count > 0)
            {
                TreeData.SelectedPlan = TreeData.PlanData[0];
            }
        }

        /// <summary>
        /// Created on the first read, and the same command object is returned on every later read.
        /// </summary>
        public DelegateCommand CreateNewCommand
        {
            get
            {
                if (this._CreateNewCommand == null)
                {
                    this._CreateNewCommand = new DelegateCommand(this.CreateNewItemAction);
                }
                return this._CreateNewCommand;
            }
        }

        /// <summary>
        /// Dispatches on the parameter's ToString() with surrounding spaces trimmed, using exact,
        /// case-sensitive comparisons. The parameter must not be null because ToString() is called
        /// on it. Text that matches no branch does nothing.
        /// </summary>
        private void CreateNewItemAction(object item)
        {
              
            if (item.ToString().Trim() == "Add BI Connection")
            {
                BIModel model = new BIModel();
                model.Type = "Root";
                model.Repository = Selvivik.Data.TreeModelData.Instance.SelectedRepository;

                // Soft_type is read as a comma-separated list; empty entries are dropped, so
                // "A,,B" yields two entries and a trailing comma adds none.
                string[] licenseSofts = LicenseModelData.Instance.LICENSEDATA.Soft_type.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                // Only a single licensed tool skips the dialog. A list with no entries, or with
                // several, shows the chooser.
                if (licenseSofts.Length == 1)
                {
                    BISoftware software = BISoftware.COGNOS;
                    // The parse ignores case, so lower-case license text matches the enum names.
                    Enum.TryParse(licenseSofts[0], true, out software);
                    model.BI_Type.softwareType = software;
                    EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = "AddBIConnection" });
                }
                else
                {
                    // Modal 440×270 chooser owned by the main window and centred on it; ShowDialog
                    // blocks until the window closes.
                    Window win = new Window();
                    {
                        BIConnectionOptionsControl content = new BIConnectionOptionsControl();
                        win.Content = content;
                        win.Height = 270;
                        win.Width = 440;
                        win.ResizeMode = ResizeMode.CanResizeWithGrip;
                        win.Title = "Choose BI Tool";
                        win.Owner = Application.Current.MainWindow;
                        win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        bool? result = win.ShowDialog();
                        // The result is a nullable bool, so only an explicit true continues;
                        // cancelling or closing the window raises no event.
                        if (result.HasValue && result.Value)
                        {
                            // The event carries the clone, not the original model. BI_Type is
                            // replaced only when the window's Tag holds a BISoftwareType;
                            // otherwise the clone keeps whatever BI_Type Clone gave it.
                            BIModel input = (BIModel)model.Clone();
                            if (win != null && win.Tag != null && win.Tag is BISoftwareType)
                            {
                                input.BI_Type = (BISoftwareType)win.Tag;
                            }

                            EventsHandler.RaiseOnAdd(input, new CommonEventArgs { Data = true, Tag = "AddBIConnection" });
                        }
                    }
                }
            }

            else if (item.ToString().Trim() == "Add DB Connection")
            {
                // Needs no dialog: the new model gets a fixed name and the currently selected
                // repository.
                DBModel model = new DBModel() { Name = "DB Connections",Repository = Selvivik.Data.TreeModelData.Instance.SelectedRepository };
                EventsHandler.RaiseOnDBAdd(model, new CommonEventArgs { Data = true, Tag = "AddDBConnection" });
            }
            else if (item.ToString().Trim() == "Learn more..")
            {
                // Needs at least two plans and jumps straight to index 1 without changing
                // CurrentTransition.
                if (TreeData.PlanData != null && TreeData.PlanData.Count() > 1)
                {
                    TreeData.SelectedPlan = TreeData.PlanData[1];
                }
            }
            else if (item.ToString().Trim() == "Add Dashboard Test Plan")
            {            

                // Every test-plan branch from here down has the same two steps. The trimmed text
                // goes in Tag so a handler can tell which wizard was asked for, and the selection
                // current at click time goes in Plan.
                TestPlan selectedPlan = TreeData.SelectedPlan;           
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });

            }
            else if (item.ToString().Trim() == "Add Report Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Upgrade Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Stress Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Catalog Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Physical Query Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if(item.ToString().Trim() == "Add Subject Area Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }            
            else if (item.ToString().Trim() == "Add Performance Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Security Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Data Compare Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Functional Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Power BI Report Test Plan")
            {
                // The Power BI texts follow the same pattern and differ only in the Tag text
                // passed on.
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
            else if (item.ToString().Trim() == "Add Power BI Stress Test Plan")
            {
                TestPlan selectedPlan = TreeData.SelectedPlan;
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Tag = item.ToString().Trim(), Plan = selectedPlan });
            }
        }

        /// <summary>
        /// One set only: rotate left for forward steps and rotate right for backward steps.
        /// </summary>
        private void AddTransitions()
        {
            TransitionSet set = new TransitionSet();
            PerspectiveRotationTransition transisionForward = new PerspectiveRotationTransition();
            transisionForward.Direction = RotationDirection.Left;
            set.ForwardTransition = transisionForward;

            PerspectiveRotationTransition transisionBackward = new PerspectiveRotationTransition();
            transisionBackward.Direction = RotationDirection.Right;
            set.BackwardTransition = transisionBackward;

            _Transitions.Add(set);
           
        }

        /// <summary>
        /// Works on the shared list; with fewer than two plans, neither the transition nor the
        /// selection changes.
        /// </summary>
        private void SelectNextPlan(object param)
        {
            if (TreeData.PlanData != null && TreeData.PlanData.Count() > 1)
            {
                SelectNextForwardTransition();
                // A selection that is not in the list gives -1, so the next step lands on index 0.
                int selectedIndex = TreeData.PlanData.IndexOf(TreeData.SelectedPlan);
                selectedIndex++;
                if (selectedIndex >= TreeData.PlanData.Count())
                {
                    selectedIndex = 0;
                }
                TreeData.SelectedPlan = TreeData.PlanData[selectedIndex];
            }
        }

        private void SelectNextForwardTransition()
        {
            if (this.Transitions != null && this.Transitions.Count() > 0)
            {
                // Increments before reading, so with the single set the index always wraps back to
                // 0.
                currentTransitionIndex++;
                if (currentTransitionIndex >= this.Transitions.Count())
                {
                    currentTransitionIndex = 0;
                }

                CurrentTransition = this.Transitions[currentTransitionIndex].ForwardTransition;
            }
            else
            {
                CurrentTransition = null;
            }
        }

        private void SelectPreviousPlan(object param)
        {
            if (TreeData.PlanData != null && TreeData.PlanData.Count() > 1)
            {
                SelectPreviousBackwardTransition();

                // With three plans and index 0 selected, this gives -1 and wraps to index 2.
                int selectedIndex = TreeData.PlanData.IndexOf(TreeData.SelectedPlan);
                selectedIndex--;
                if (selectedIndex < 0)
                {
                    selectedIndex = TreeData.PlanData.Count() - 1;
                }
                TreeData.SelectedPlan = TreeData.PlanData[selectedIndex];
            }
        }

        private void SelectPreviousBackwardTransition()
        {
            if (this.Transitions != null && this.Transitions.Count() > 0)
            {
                // Reads the set before decrementing, so a Previous step uses the backward effect
                // of the set the preceding Next step used.
                CurrentTransition = this.Transitions[currentTransitionIndex].BackwardTransition;

                currentTransitionIndex--;
                if (currentTransitionIndex < 0)
                {
                    currentTransitionIndex = this.Transitions.Count() - 1;
                }
            }
            else
            {
                CurrentTransition = null;
            }
        }

        public TransitionProvider CurrentTransition
        {
            get
            {
                return _CurrentTransition;
            }
            private set
            {
                // Compares references, so repeating a step in the same direction with one set
                // raises no notification.
                if (value != _CurrentTransition)
                {
                    _CurrentTransition = value;
                    OnPropertyChanged("CurrentTransition");
                }
            }
        }

        public ICommand SelectNext
        {
            get
            {
                return _SelectNext;
            }
            private set
            {
                _SelectNext = value;
            }
        }

        public ICommand SelectPrevious
        {
            get
            {
                return _SelectPrevious;
            }
            set
            {
                _SelectPrevious = value;
            }
        }     

        public ObservableCollection<TransitionSet> Transitions
        {
            get
            {
                return _Transitions;
            }
        }

        public void BeginInit()
        {

        }

        /// <summary>
        /// Reselects the first shared plan once initialisation ends, just as the constructor does.
        /// </summary>
        public void EndInit()
        {
            if (TreeData.PlanData != null && TreeData.PlanData.Count() > 0)
            {
                TreeData.SelectedPlan = TreeData.PlanData.FirstOrDefault();
            }
        }
    }
}
