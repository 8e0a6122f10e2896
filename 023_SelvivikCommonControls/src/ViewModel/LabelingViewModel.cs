/*
 * Keeps the labels attached to one test plan, drawing on the shared label collection in
 * TreeModelData.Instance. LoadLabels builds three views of that collection: this plan's labels,
 * all labels, and one entry per LabelID. It also writes the plan's distinct label names back to
 * test_plan.All_Labels. Adding a label raises the plan save event and then, when needed, a label
 * save event, before updating the local lists. Deleting raises a remove event and rebuilds
 * everything through LoadLabels, which must have run before AddLabelClick or DeleteLabelClick,
 * since both use the lists it fills.
 */
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public class LabelingViewModel : ViewModelBase
    {
        /// <summary>
        /// Optional check consulted by AddLabelClick; when it is not set, every input counts as
        /// valid.
        /// </summary>
        public Func<bool> ValidateInputs;

        private Visibility _newLabelVisibility = Visibility.Collapsed;
        /// <summary>
        /// tplan must not be null, because its Id is read immediately to set TP_ID.
        /// </summary>
        public LabelingViewModel(TestPlan tplan)
        {
            this.test_plan = tplan;
            this.TP_ID = test_plan.Id;
        }

        public void LoadLabels()
        {
            var item = TreeModelData.Instance.Label_Collection;
            this.LabelsforTcsTps = new ObservableCollection<LabelModel>(item.Where(a => a.TP_ID == TP_ID));
            AllLabels = TreeModelData.Instance.Label_Collection;
            // Projects each label to a new LabelModel holding only LabelID and Name, then keeps
            // the first per LabelID. For example, (5,"A") appearing under two plans plus (7,"B")
            // yield two entries, for 5 and 7.
            List<LabelModel> newLabels = item.Select(s => new LabelModel() { LabelID = s.LabelID, Name = s.Name }).GroupBy(x => x.LabelID).Select(y => y.FirstOrDefault()).ToList();
            AllLabels_List = new LabelModelCollection(newLabels);
            test_plan.All_Labels = AllLabels.Where(r => r.TP_ID == TP_ID).Select(r => r.Name).Distinct().ToList();
        }

        public Visibility NewLabelVisibility
        {
            get
            {
                return _newLabelVisibility;
            }
            set
            {
                _newLabelVisibility = value;
                OnPropertyChanged(() => NewLabelVisibility);
            }
        }
        private string _Earsetext;
        public string Earsetext
        {
            get
            {
                // A null value is replaced by an empty string on read, so bindings never receive
                // null.
                if (string.IsNullOrEmpty(_Earsetext))
                {
                    _Earsetext = string.Empty;
                }
                return _Earsetext;
            }
            set
            {
                _Earsetext = value;
                OnPropertyChanged(() => Earsetext);
            }
        }

        private ObservableCollection<LabelModel> _labelsforTcsTps;
        public ObservableCollection<LabelModel> LabelsforTcsTps
        {
            get
            {
                return _labelsforTcsTps;
            }
            set
            {
                _labelsforTcsTps = value;
                OnPropertyChanged(() => LabelsforTcsTps);
            }
        }
        private LabelModelCollection _allLabels;
        public LabelModelCollection AllLabels
        {
            get
            {
                return _allLabels;
            }
            set
            {
                _allLabels = value;
                OnPropertyChanged(() => AllLabels);
            }
        }

        private LabelModelCollection _allLabels_List;
        public LabelModelCollection AllLabels_List
        {
            get
            {
                return _allLabels_List;
            }
            set
            {
                _allLabels_List = value;
                OnPropertyChanged(() => AllLabels_List);
            }
        }
        private TestPlan _testplan;
        public TestPlan test_plan
        {
            get
            {
                return _testplan;
            }
            set
            {
                _testplan = value;
                OnPropertyChanged(() => test_plan);
            }
        }
        private int _tp_Id;

        public int TP_ID
        {
            get
            {
                return _tp_Id;
            }
            set
            {
                _tp_Id = value;
                OnPropertyChanged(() => TP_ID);
            }
        }

        /// <summary>
        /// Nothing happens if ValidateInputs returns false, and the label box keeps its visibility.
        /// A new label starts with LabelID 0 and TP_NAME "New"; label must not be null, since it is
        /// trimmed for comparisons.
        /// </summary>
        public void AddLabelClick(string label)
        {
            bool IsValid = false;
            if (ValidateInputs != null)
            {
                IsValid = ValidateInputs();
            }
            else
            {
                IsValid = true;
            }
            if (!IsValid)
            {
                return;
            }
            int label_id = 0;
            LabelModel model = new LabelModel();
            model.LabelID = label_id;
            model.Name = label;
            model.TP_NAME = "New";
            model.TP_ID = TP_ID;
            // The plan is saved first, and TP_ID is then re-read from test_plan.Id, so the label
            // model carries whatever Id the plan holds after the save.
            EventsHandler.RaiseOnSave(test_plan, new CommonEventArgs());
            TP_ID = test_plan.Id;
            model.TP_ID = TP_ID;
            // If the plan still has Id 0 after saving, or the label is already attached to the
            // plan, the label is not saved again, but it is still added to the local lists below
            // when missing there.
            if(TP_ID != 0 && LabelsforTcsTps.Where(p => p.Name.Trim().ToLower() == label.Trim().ToLower()).Count() == 0)
            {
                EventsHandler.RaiseOnLabelSave(model, new CommonEventArgs() { Data = test_plan });
            }
            // Duplicates in each list are detected by trimmed, lower-cased name, so " Smoke" and
            // "smoke" count as the same label.
            if (LabelsforTcsTps.Where(p => p.Name.Trim().ToLower() == label.Trim().ToLower()).Count() == 0)
            {
                LabelsforTcsTps.Add(model);
            }
            if (AllLabels.Where(p => p.Name.Trim().ToLower() == label.Trim().ToLower()).Count() == 0)
            {
                AllLabels.Add(model);
            }
            if (AllLabels_List.Where(p => p.Name.Trim().ToLower() == label.Trim().ToLower()).Count() == 0)
            {
                AllLabels_List.Add(model);
            }
            NewLabelVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Matches by exact, case-sensitive name, unlike AddLabelClick. A label with LabelID 0
        /// raises no remove event, and a missing name leaves item null, which Remove ignores.
        /// LoadLabels then rebuilds all the lists from the shared collection.
        /// </summary>
        public void DeleteLabelClick(string Label)
        {
            var item = LabelsforTcsTps.Where(k => k.Name == Label).FirstOrDefault();
            if(item != null && item.LabelID != 0)
            {
                EventsHandler.RaiseOnLabelRemove(item, new CommonEventArgs() { Data = test_plan });

            }
            LabelsforTcsTps.Remove(item);
            LoadLabels();
        }
    }
}
