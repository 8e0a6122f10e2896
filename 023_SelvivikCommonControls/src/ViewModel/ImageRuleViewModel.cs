using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// The image assertion screen of a snapshot step: the benchmark screenshot, the image rules
    /// drawn on it and the rule being added or edited; a saved rule goes into the step's job and
    /// the test case is saved.
    /// </summary>
    public class ImageRuleViewModel : ViewModelBase, IViewModel
    {
        private IsBusyModel _isBusyModel;
        private ObservableCollection<IRule> _rulesCollection = new ObservableCollection<IRule>();
        private ImageRuleModel _newRule;
        private byte[] _imageSource1;
        private double _imageWidth;
        private double _imageHeight;
        private bool _readOnly;
        private DelegateCommand<string> _saveRuleCommand;
        private DelegateCommand<object> _editRuleCommand;

        /// <summary>Raised once the benchmark screenshot is shown, so the view can size its canvas to it.</summary>
        public event EventHandler<CommonEventArgs> SetCurrentPageOnPdf;

        public ProgressBarItem CurrentStep_Mapping { get; set; }

        public SnapshotJob CurrentJob { get; set; }

        public TestPlan TestPlan { get; set; }

        public ITestCaseModel Testcase { get; set; }

        public IsBusyModel IsBusyModel
        {
            get { return _isBusyModel ?? (_isBusyModel = new IsBusyModel()); }
        }

        public ObservableCollection<IRule> RulesCollection
        {
            get { return _rulesCollection; }
            set
            {
                _rulesCollection = value;
                OnPropertyChanged(() => RulesCollection);
            }
        }

        public ImageRuleModel NewRule
        {
            get { return _newRule ?? (_newRule = new ImageRuleModel()); }
            set
            {
                _newRule = value;
                OnPropertyChanged(() => NewRule);
            }
        }

        /// <summary>The benchmark screenshot the rules are drawn on.</summary>
        public byte[] ImageSource1
        {
            get { return _imageSource1; }
            set
            {
                _imageSource1 = value;
                OnPropertyChanged(() => ImageSource1);
            }
        }

        public double Image_Width
        {
            get { return _imageWidth; }
            set
            {
                _imageWidth = value;
                OnPropertyChanged(() => Image_Width);
            }
        }

        public double Image_Height
        {
            get { return _imageHeight; }
            set
            {
                _imageHeight = value;
                OnPropertyChanged(() => Image_Height);
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }

        public DelegateCommand<string> SaveRuleCommand
        {
            get { return _saveRuleCommand ?? (_saveRuleCommand = new DelegateCommand<string>(SaveRuleAction)); }
        }

        public DelegateCommand<object> EditRuleCommand
        {
            get { return _editRuleCommand ?? (_editRuleCommand = new DelegateCommand<object>(EditRuleAction)); }
        }

        /// <summary>
        /// A rule with a name and a selected region is added (new id) or replaces the listed rule
        /// of its id, which then has no result yet; the job's rules follow the list.
        /// </summary>
        private void SaveRuleAction(string obj)
        {
            try
            {
                if (ReadOnly || CurrentJob == null || string.IsNullOrEmpty(NewRule.Name.Trim()) || NewRule.SelectedImage == null || NewRule.SelectedImage.Length == 0)
                    return;
                ImageRuleModel rule = (ImageRuleModel)NewRule.DeepCopy();
                rule.RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.NotStarted;
                rule.ResultImage = null;
                IRule listed = RulesCollection.FirstOrDefault(r => r.Id == rule.Id);
                if (listed == null || string.IsNullOrEmpty(rule.Id))
                {
                    rule.Id = Guid.NewGuid().ToString().Replace("-", string.Empty);
                    RulesCollection.Add(rule);
                }
                else
                    RulesCollection[RulesCollection.IndexOf(listed)] = rule;
                CurrentJob.MetaDataRules.Clear();
                foreach (IRule r in RulesCollection)
                    CurrentJob.MetaDataRules.Add(r);
                NewRule = new ImageRuleModel();
                if (Testcase != null && CurrentStep_Mapping != null)
                    EventsHandler.RaiseOnFTTestCaseSave(TestPlan, new CommonEventArgs() { Name = CurrentStep_Mapping.Text, Plan = Testcase.Id });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>A copy of the rule is edited, so the listed rule changes only when saved.</summary>
        private void EditRuleAction(object obj)
        {
            ImageRuleModel rule = obj as ImageRuleModel;
            if (rule != null)
                NewRule = (ImageRuleModel)rule.DeepCopy();
        }

        /// <summary>Loads the step's test plan, test case, snapshot job, its screenshot and rules, and the mode.</summary>
        public void OnViewModelLoaded()
        {
            try
            {
                if (CurrentStep_Mapping == null || CurrentStep_Mapping.Parameters == null)
                    return;
                TestPlan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                Testcase = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
                CurrentJob = CurrentStep_Mapping.Parameters.GetParameterValue("Job") as SnapshotJob;
                var designMode = CurrentStep_Mapping.Parameters.GetParameterValue("DesignMode");
                if (designMode != null)
                    ReadOnly = (DesignViewMode)designMode == DesignViewMode.ReadOnly;
                if (CurrentJob == null)
                    return;
                RulesCollection = new ObservableCollection<IRule>(CurrentJob.MetaDataRules);
                ImageSource1 = CurrentJob.Data;
                if (SetCurrentPageOnPdf != null && ImageSource1 != null)
                    SetCurrentPageOnPdf(this, new CommonEventArgs());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        public void DisposeViewModel()
        {
        }
    }
}
