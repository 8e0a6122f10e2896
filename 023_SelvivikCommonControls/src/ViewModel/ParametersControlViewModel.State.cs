/*
 * Keeps the state of a view model that edits a collection of TableauParameter items, plus the
 * choices of data types for them. It can be filled in two ways: the constructor that takes a
 * collection orders that collection, while the parameterless constructor leaves the state empty
 * until OnViewModelLoaded fills it from the values in CurrentStep.Parameters. That load decodes a
 * job's UTF-8 JSON data into the parameter list and sets the read-only and design-mode flags. Both
 * paths end by filling the data-type list. Errors while loading are logged instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Any item whose Order_Number is zero gets one more than the largest Order_Number in the
        /// incoming collection. For example, items ordered 3 and 0 become 3 and 4, and the
        /// collection is then sorted by that number. If parameters is null, ToList throws, the
        /// exception is logged and ParametersCollection stays unset.
        /// </summary>
        public ParametersControlViewModel(Collection<TableauParameter> parameters)
        {
            try
            {
                var paramsList = parameters.ToList();
                paramsList.ForEach((f) =>
                {
                    f.Order_Number = f.Order_Number == 0 ? parameters.Any() ? parameters.Max(x => x.Order_Number) + 1 : 1 : f.Order_Number;
                });
                ParametersCollection = new ObservableCollection<TableauParameter>(from p in parameters orderby p.Order_Number select p);
                LoadDataTypesCollection();
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Fills a fixed list of six type names. Each call also sets SelectedDataType back to
        /// "String", so a reload drops any earlier selection.
        /// </summary>
        private void LoadDataTypesCollection()
        {
            var _dataTypesCollection = new ObservableCollection<string>();
            _dataTypesCollection.Add("String");
            _dataTypesCollection.Add("Boolean");
            _dataTypesCollection.Add("Date");
            _dataTypesCollection.Add("DateTime");
            _dataTypesCollection.Add("Float");
            _dataTypesCollection.Add("Integer");
            SelectedDataType = "String";
            DataTypes = _dataTypesCollection;
        }

        /// <summary>
        /// Leaves the collections unset; OnViewModelLoaded must run before the view uses them.
        /// </summary>
        public ParametersControlViewModel()
        {
        }

        /// <summary>
        /// Adds three system parameters, valueformat, resultset and includeallcolumns, each marked
        /// selected and given a list of allowed values and a default value.
        /// </summary>
        private void LoadSystemParams()
        {
            ObservableCollection<DataValue> includeallcolumnsList = new ObservableCollection<DataValue>();
            ObservableCollection<DataValue> resultsetList = new ObservableCollection<DataValue>();
            ObservableCollection<DataValue> valueformatList = new ObservableCollection<DataValue>();

            includeallcolumnsList.Add(new DataValue() { value = "true", formattedValue = "True" });
            includeallcolumnsList.Add(new DataValue() { value = "false", formattedValue = "False" });

            resultsetList.Add(new DataValue() { value = "summary", formattedValue = "summary" });
            resultsetList.Add(new DataValue() { value = "fulldata", formattedValue = "fulldata" });

            valueformatList.Add(new DataValue() { value = "formattedValue", formattedValue = "formattedValue" });
            valueformatList.Add(new DataValue() { value = "value", formattedValue = "value" });

            // A system parameter is added only when no entry with IsSystemParam set already has
            // its name, so repeated calls do not add duplicates.
            if (_parametersCollection.Where(p => p.IsSystemParam && p.Name == "valueformat").Count() == 0)
            {
                 _parametersCollection.Add(new TableauParameter()
                {
                    Selected = true, IsSystemParam = true, Name = "valueformat", DataType = "String", AllowableValuesType = "list", AllowableValues = valueformatList,
                    CurrentValue = new DataValue() { formattedValue = "formattedValue", value = "formattedValue" }
                });
            }

            if (_parametersCollection.Where(p => p.IsSystemParam && p.Name == "resultset").Count() == 0)
            {
                _parametersCollection.Add(new TableauParameter()
                {
                    Selected = true, IsSystemParam = true, Name = "resultset", DataType = "String", AllowableValues = resultsetList, AllowableValuesType = "list",
                    CurrentValue = new DataValue() { formattedValue = "summary", value = "summary" }
                });
            }

            if (_parametersCollection.Where(p => p.IsSystemParam && p.Name == "includeallcolumns").Count() == 0)
            {
                _parametersCollection.Add(new TableauParameter()
                {
                    Selected = true, IsSystemParam = true, Name = "includeallcolumns", DataType = "String", AllowableValues = includeallcolumnsList, AllowableValuesType = "list",
                    CurrentValue = new DataValue() { formattedValue = "false", value = "false" }
                });
            }

            ParametersCollection.OrderBy(o => o.IsSystemParam);
        }

        public ITestCaseModel TestCase { set; get; }

        public TestPlan TestPlan { set; get; }

        public ParametersJob CurrentJob
        {
            get { return _currentJob; }
            // A non-null job copies its RunLog into Message, which raises the change notification
            // for Message. Setting null leaves Message as it was.
            set
            {
                _currentJob = value;
                if (value != null) Message = value.RunLog;
            }
        }
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        public string Message
        {
            // Null is turned into an empty string here, so bindings never get null.
            get
            {
                if (string.IsNullOrEmpty(_message)) _message = string.Empty;
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        public IsBusyModel BusyModel
        {
            get
            {
                // Created on first read, so OnViewModelLoaded can set the busy indicator before
                // anything else has assigned a model.
                if (_busyModel == null) _busyModel = new IsBusyModel();
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        public void DisposeViewModel()
        {

        }

        /// <summary>
        /// Turns on the busy indicator, reads the step's named values and rebuilds
        /// ParametersCollection. The finally block turns the indicator off on every exit, including
        /// the early return when no step or parameters exist. A bad cast at any step is logged, and
        /// the steps after it are skipped.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading Parameters");
                if (CurrentStep == null || CurrentStep.Parameters == null) return;

                TestPlan = (TestPlan)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan);
                TestCase = (ITestCaseModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase);

                var job = CurrentStep.Parameters.GetParameterValue("Job");
                CurrentJob = job as ParametersJob;

                // Job data holds a UTF-8 JSON array of parameters. When there is no job or its
                // data is empty, the list starts empty.
                if (CurrentJob != null && CurrentJob.Data != null && CurrentJob.Data.Length > 0)
                {
                    var result = Encoding.UTF8.GetString(CurrentJob.Data);
                    var list = JsonConvert.DeserializeObject<List<TableauParameter>>(result.ToString());
                    ParametersCollection = new ObservableCollection<TableauParameter>(list);
                }
                else
                {
                    ParametersCollection = new ObservableCollection<TableauParameter>();
                }

                var designMode = CurrentStep.Parameters.GetParameterValue("DesignMode");
                if(designMode != null)
                {
                    DesignMode = (DesignViewMode)designMode;
                }

                var readOnlyModeVar = CurrentStep.Parameters.GetParameterValue("ReadOnly");
                if (readOnlyModeVar != null)
                {
                    ReadOnly = (bool)readOnlyModeVar;
                }

                // This runs after the explicit "ReadOnly" value, so the View and Run modes always
                // force read-only, even when that value was false.
                if (DesignMode == DesignViewMode.View || DesignMode == DesignViewMode.Run)
                {
                    ReadOnly = true;
                }

                LoadDataTypesCollection();
                // The cast is unchecked. A value of another type throws, and the exception is
                // caught and logged above.
                GetBrowserInstance = (Action)CurrentStep.Parameters.GetParameterValue("GetBrowserInstance");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Reruns the full load, which replaces the parameter list, the job and the flags with what
        /// the current step holds now.
        /// </summary>
        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        public DelegateCommand<object> ApplyParametersCommand
        {
            get
            {
                // Created on first read and then reused, so every binding shares one command
                // instance.
                _applyParametersCommand = _applyParametersCommand ?? new DelegateCommand<object>(ApplyParametersAction);
                return _applyParametersCommand;
            }
        }

        public DelegateCommand<object> AssertParametersCommand
        {
            get
            {
                // Built the same lazy way, but bound to AssertAction.
                _assertParametersCommand = _assertParametersCommand ?? new DelegateCommand<object>(AssertAction);
                return _assertParametersCommand;
            }
        }

    }
}
