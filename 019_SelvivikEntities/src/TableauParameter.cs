/*
 * Describes one parameter control on a Tableau worksheet: its value range and step, the list of
 * allowable values, the current value and data type, and the status of a test run against it.
 * Every property except Order_Number raises a change notification through the base's
 * OnPropertyChanged when set, so bound views follow updates made in code. Values are stored as
 * given, with no conversion or range checks.
 */
using System;
using System.Collections.ObjectModel;
namespace Selvivik.Entities
{
    /// <summary>
    /// represents the parameter on a tableau worksheet
    /// </summary>
    public partial class TableauParameter : PageObject
    {

        /// <summary>
        /// object represents system type of parameter
        /// </summary>
        private bool _isSystemParam;
        public bool IsSystemParam
        {
            get
            {
                return _isSystemParam;
            }
            set
            {
                _isSystemParam = value;
                OnPropertyChanged(() => IsSystemParam);
            }
        }

        /// <summary>
        /// object represents maximum value of parameter
        /// </summary>
        private DataValue _maxValue;
        /// <summary>
        /// MaxValue and MinValue are held separately and never compared here, so keeping MinValue
        /// at or below MaxValue is up to the code that fills them.
        /// </summary>
        public DataValue MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                OnPropertyChanged(() => MaxValue);
            }
        }

        /// <summary>
        /// object represents minimum value of parameter
        /// </summary>
        private DataValue _minvalue;
        public DataValue MinValue
        {
            get
            {
                return _minvalue;
            }
            set
            {
                _minvalue = value;
                OnPropertyChanged(() => MinValue); 
            }
        }

        /// <summary>
        /// collection of all the allowable values in parameter control
        /// </summary>
        private ObservableCollection<DataValue> _allowableValues;
        /// <summary>
        /// Replacing the collection raises a notification for AllowableValues, while adding or
        /// removing items inside it is reported by the ObservableCollection itself, not by this
        /// setter.
        /// </summary>
        public ObservableCollection<DataValue> AllowableValues
        {
            get
            {
                return _allowableValues;
            }
            set
            {
                _allowableValues = value;
                OnPropertyChanged(() => AllowableValues);
            }
        }

        /// <summary>
        /// Type of allowable ranges
        /// </summary>
        private String _allowableValuesType;
        /// <summary>
        /// The type is kept as a free string, and nothing here ties it to MinValue, MaxValue or
        /// AllowableValues.
        /// </summary>
        public String AllowableValuesType
        {
            get
            {
                return _allowableValuesType;
            }
            set
            {
                _allowableValuesType = value;
                OnPropertyChanged(()=>AllowableValuesType);
            }
        }

        /// <summary>
        /// current parameter value
        /// </summary>
        private DataValue _currentValue;
        public DataValue CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                _currentValue = value;
                OnPropertyChanged(() => CurrentValue);
            }
        }


        /// <summary>
        /// datatype of the parameter
        /// </summary>
        private string _dataType;
        public string DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
                OnPropertyChanged(() => DataType); 
            }
        }

        /// <summary>
        /// date step period
        /// </summary>
        private string _dateStepPeriod;
        public string DateStepPeriod
        {
            get
            {
                return _dateStepPeriod;
            }
            set
            {
                _dateStepPeriod = value;
                OnPropertyChanged(() => DateStepPeriod);
            }
        }

        /// <summary>
        /// step size of the parameter
        /// </summary>
        private string _stepSize;
        /// <summary>
        /// StepSize and DateStepPeriod are strings, not numbers, so any arithmetic on the step
        /// needs parsing by the caller.
        /// </summary>
        public string StepSize
        {
            get
            {
                return _stepSize;
            }
            set
            {
                _stepSize = value;
                OnPropertyChanged(()=>StepSize);
            }
        }

        /// <summary>
        /// Holds testRun status of the tableauParameter
        /// </summary>
        private RunStatus _status;
        /// <summary>
        /// Status is set apart from StatusMessage, and nothing here keeps the two in step.
        /// </summary>
        public RunStatus Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Holds testRun Status message of the tableauParameter
        /// </summary>
        private string _statusMessage;
        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }

            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        private int _order_number;
        /// <summary>
        /// Order_Number raises no change notification, so a view sorted or bound on it does not
        /// refresh when it changes later.
        /// </summary>
        public int Order_Number
        {
            get
            {
                return _order_number;
            }

            set
            {
                _order_number = value;
            }
        }

}
}
