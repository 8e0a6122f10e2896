/*
 * Keeps a list of named plans and steps through them in a ring, choosing a transition effect for
 * each step. Plan is a bindable item whose text getters turn null into an empty string. Plans
 * builds one transition set and four plans in its constructor. Its Next and Previous commands
 * first set CurrentTransition and only then move SelectedPlan, so the change notifications for the
 * two properties are raised in that order.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TransitionControl;
using Telerik.Windows.Controls.TransitionEffects;

namespace Selvivik.Controls.Transitions
{
    /// <summary>
    /// Bindable item with a name and a description; each setter raises a change notification only
    /// when the new text differs from the stored text.
    /// </summary>
    public class Plan : ViewModelBase
    {
        private string _DisplayName;
        private string _Description;

        public Plan()
        {

        }

        public Plan(string name, string desc)
        {
            _DisplayName = name;
            _Description = desc;
        }

        public string DisplayName
        {
            get
            {
                // The getter writes string.Empty back into the field when the field holds null or
                // empty text, and it raises no notification when it does so; a bound view
                // therefore never reads null.
                if (string.IsNullOrEmpty(_DisplayName))
                {
                    _DisplayName = string.Empty;
                }
                return _DisplayName;
            }

            set
            {
                // Strings compare by value here, so setting the same text again raises nothing.
                if (value != _DisplayName)
                {
                    _DisplayName = value;
                    this.OnPropertyChanged(() => this.DisplayName);
                }
            }
        }

        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_Description))
                {
                    _Description = string.Empty;
                }
                return _Description;
            }

            set
            {
                if (value != _Description)
                {
                    _Description = value;
                    this.OnPropertyChanged(() => this.Description);
                }
            }
        }
    }



    public class Plans : ViewModelBase, ISupportInitialize
    {

        /// <summary>
        /// Position in Transitions of the set used for the latest step; it starts at 0 and is
        /// always wrapped back into 0..Count-1.
        /// </summary>
        private int currentTransitionIndex;
        private TransitionProvider _CurrentTransition;
        private ICommand _SelectNext;
        private ICommand _SelectPrevious;
        private Plan _SelectedPlan;
        private ObservableCollection<TransitionSet> _Transitions;
        private ObservableCollection<Plan> _PlanData;

        /// <summary>
        /// The commands and both collections must exist before AddTransitions and AddPlansData fill
        /// the collections.
        /// </summary>
        public Plans()
        {
            SelectNext = new DelegateCommand(SelectNextPlan);
            SelectPrevious = new DelegateCommand(SelectPreviousPlan);
            currentTransitionIndex = 0;
            _PlanData = new ObservableCollection<Plan>();
            _Transitions = new ObservableCollection<TransitionSet>();
            AddTransitions();
            AddPlansData();
        }

        private void AddPlansData()
        {
            Plan plan1 = new Plan("Plan1", "Description1");
            Plan plan2 = new Plan("Plan2", "Description2");
            Plan plan3 = new Plan("Plan3", "Description3");
            Plan plan4 = new Plan("Plan4", "Description4");

            _PlanData.Add(plan1);
            _PlanData.Add(plan2);
            _PlanData.Add(plan3);
            _PlanData.Add(plan4);
            // Sets the field directly, so no SelectedPlan notification is raised during
            // construction; EndInit raises one later if it changes the selection.
            _SelectedPlan = plan1;
        }

        /// <summary>
        /// Builds one set only: rotate left for forward steps and rotate right for backward steps.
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
        /// Needs at least two plans; with one plan or none, neither the transition nor the
        /// selection changes.
        /// </summary>
        private void SelectNextPlan(object param)
        {
            if (PlanData != null && PlanData.Count() > 1)
            {
                SelectNextForwardTransition();
                // IndexOf returns -1 when the selection is not in the list, so a Next step then
                // lands on index 0. With four plans and Plan4 selected, the index goes 3 → 4,
                // wraps to 0, and Plan1 is selected.
                int selectedIndex = PlanData.IndexOf(SelectedPlan);
                selectedIndex++;
                if (selectedIndex >= PlanData.Count())
                {
                    selectedIndex = 0;
                }
                SelectedPlan = PlanData[selectedIndex];
            }
        }

        private void SelectNextForwardTransition()
        {
            if (this.Transitions != null && this.Transitions.Count() > 0)
            {
                // Increments before reading the set. With the single set built here, the index
                // goes 0 → 1 and wraps back to 0 every time.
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
            if (PlanData != null && PlanData.Count() > 1)
            {
                SelectPreviousBackwardTransition();

                // From index 0 this gives -1 and wraps to the last plan. A selection that is not
                // in the list gives -2 and also wraps to the last plan.
                int selectedIndex = PlanData.IndexOf(SelectedPlan);
                selectedIndex--;
                if (selectedIndex < 0)
                {
                    selectedIndex = PlanData.Count() - 1;
                }
                SelectedPlan = PlanData[selectedIndex];
            }
        }

        private void SelectPreviousBackwardTransition()
        {
            if (this.Transitions != null && this.Transitions.Count() > 0)
            {
                // Reads the set before decrementing, which mirrors the forward path. With three
                // sets at index 0, Next moves to 1 and uses set 1's forward effect; Previous then
                // uses set 1's backward effect and returns the index to 0.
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
                // Compares references. With one set, two steps in the same direction assign the
                // same object, so the second step raises no notification.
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

        public Plan SelectedPlan
        {
            get
            {
                return _SelectedPlan;
            }
            set
            {
                if (_SelectedPlan != value)
                {
                    _SelectedPlan = value;
                    OnPropertyChanged("SelectedPlan");
                }
            }
        }

        public ObservableCollection<TransitionSet> Transitions
        {
            get
            {
                return _Transitions;
            }
        }

        public ObservableCollection<Plan> PlanData
        {
            get
            {
                return _PlanData;
            }
        }

        public void BeginInit()
        {

        }

        /// <summary>
        /// Runs when ISupportInitialize initialisation ends and reselects the first plan. If that
        /// plan is already selected, the setter sees no change and nothing is raised.
        /// </summary>
        public void EndInit()
        {
            if (PlanData != null && PlanData.Count() > 0)
            {
                SelectedPlan = PlanData.FirstOrDefault();
            }
        }
    }
}
