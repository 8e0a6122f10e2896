/*
 * Models a rule over a text selection on a PDF page: its page, start and end index, selected and
 * target text, a condition with its comparison value, and a run status. Every setter except Id
 * raises a change notification through the Telerik ViewModelBase, so a bound view sees edits.
 * Evaluate checks a text passed in, not TargetSelectionText, against Condition and ConditionValue.
 * It sets RunStatus to Processed first and then to Passed or Failed. The copy methods clone the
 * object field by field, so reference fields such as IsRunning stay shared.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Selvivik.CommonControls.Model.Functional
{
    public class PdfRuleModel : Telerik.Windows.Controls.ViewModelBase, IRule
    {
        private String _id;
        private String _name;
        private FunctionalRuleType _type;
        private int _pageNumber;
        private int _startIndex;
        private int _endIndex;
        private String _selectionText;
        private String _targetSelectionText;
        /// <summary>
        /// With the default of None, Evaluate passes any text until a condition is chosen.
        /// </summary>
        private RuleCondition _condition = RuleCondition.None;
        private String _coditionValue = String.Empty;
        private RunStatus _runStatus;
        private IsBusyModel _isRunning;

        public PdfRuleModel()
        {
            // Goes through the property setter, so a change notification is raised during
            // construction.
            Type = FunctionalRuleType.Pdf;
        }

        public String Id
        {
            get
            {
                // Like the other string getters, this turns a null field into an empty string on
                // first read, so callers never get null back, even after null was assigned.
                if (String.IsNullOrEmpty(_id))
                {
                    _id = String.Empty;
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public String Name
        {
            get
            {
                if (String.IsNullOrEmpty(_name))
                {
                    _name = String.Empty;
                }
                return _name;
            }

            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        public FunctionalRuleType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged(() => Type);
            }
        }

        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                _pageNumber = value;
                OnPropertyChanged(() => PageNumber);
            }
        }

        public int StartIndex
        {
            get
            {
                return _startIndex;
            }
            set
            {
                _startIndex = value;
                OnPropertyChanged(() => StartIndex);
            }
        }

        public int EndIndex
        {
            get
            {
                return _endIndex;
            }
            set
            {
                _endIndex = value;
                OnPropertyChanged(() => EndIndex);
            }
        }

        public String SelectionText
        {
            get
            {
                if (String.IsNullOrEmpty(_selectionText))
                {
                    _selectionText = String.Empty;
                }
                return _selectionText;
            }
            set
            {
                _selectionText = value;
                OnPropertyChanged(() => SelectionText);
            }
        }

        public String TargetSelectionText
        {
            get
            {
                if (String.IsNullOrEmpty(_targetSelectionText))
                {
                    _targetSelectionText = String.Empty;
                }
                return _targetSelectionText;
            }
            set
            {
                _targetSelectionText = value;
                OnPropertyChanged(() => TargetSelectionText);
            }
        }

        public RuleCondition Condition
        {
            get
            {
                return _condition;
            }
            set
            {
                _condition = value;
                OnPropertyChanged(() => Condition);
            }
        }

        /// <summary>
        /// Derived from the condition through EnumHelper, and the setter ignores assigned values,
        /// so this text can only change when Condition does.
        /// </summary>
        public string ConditionString
        {
            get
            {
                return EnumHelper.GetEnumDescription(_condition);
            }
            set
            {
            }
        }

        public String ConditionValue
        {
            get
            {
                if (String.IsNullOrEmpty(_coditionValue))
                {
                    _coditionValue = String.Empty;
                }
                return _coditionValue;
            }
            set
            {
                _coditionValue = value;
                OnPropertyChanged(() => ConditionValue);
            }
        }

        public RunStatus RunStatus
        {
            get
            {
                return _runStatus;
            }
            set
            {
                _runStatus = value;
                OnPropertyChanged(() => RunStatus);
            }
        }

        public IsBusyModel IsRunning
        {
            get
            {
                // Created on the first read, so a rule that was never assigned one still returns a
                // usable instance.
                if (_isRunning == null)
                {
                    _isRunning = new IsBusyModel();
                }
                return _isRunning;
            }
            set
            {
                _isRunning = value;
                OnPropertyChanged(() => IsRunning);
            }
        }

        public PdfRuleModel ShallowCopy()
        {
            // MemberwiseClone copies every field as is, so the clone and the original share the
            // same IsRunning instance.
            return (PdfRuleModel)this.MemberwiseClone();
        }

        public PdfRuleModel DeepCopy()
        {
            // The clone still shares IsRunning with the original; only the name below is replaced.
            PdfRuleModel other = (PdfRuleModel)this.MemberwiseClone();
            // Reading Name turns a null name into an empty string, so the copy's name is empty,
            // never null, and assigning it raises a change notification on the copy.
            other.Name = String.Copy(this.Name);
            return other;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the stored target text plays no part.
        /// For the StartsWith, EndsWith and Contains cases, a null argument throws after the status
        /// is already Processed.
        /// </summary>
        public void Evaluate(String _targetSelectionText)
        {
            RunStatus = RunStatus.Processed;
            bool result = true;

            switch (Condition)
            {
                case RuleCondition.StartsWith:
                    // Uses a culture-sensitive comparison, and an empty ConditionValue always
                    // matches, for example "Invoice 42" against "" gives true.
                    result = _targetSelectionText.StartsWith(ConditionValue);
                    break;

                case RuleCondition.EndsWith:
                    result = _targetSelectionText.EndsWith(ConditionValue);
                    break;

                case RuleCondition.Contains:
                    result = _targetSelectionText.Contains(ConditionValue);
                    break;

                case RuleCondition.Equal:
                    // IgnoreSymbols skips white space and punctuation, so "A-1" and "A 1" compare
                    // equal and the rule passes.
                    result = (String.Compare(ConditionValue, _targetSelectionText, CultureInfo.CurrentCulture, CompareOptions.IgnoreSymbols) == 0) ? true : false;
                    break;

                case RuleCondition.NotEqual:
                    // The exact inverse of Equal under the same comparison rules, so "A-1" against
                    // "A 1" fails here.
                    result = (String.Compare(ConditionValue, _targetSelectionText, CultureInfo.CurrentCulture, CompareOptions.IgnoreSymbols) == 0) ? false : true;
                    break;

                case RuleCondition.IsNumeric:
                    int intValue = 0;
                    // Only whole numbers within int range pass: " 42" and "-7" succeed, while
                    // "3.5" and "2147483648" fail.
                    result = int.TryParse(_targetSelectionText, out intValue);
                    break;

                case RuleCondition.Regex:
                    {
                        // The pattern is compiled on each call; an invalid pattern throws
                        // ArgumentException, and an empty one matches any text.
                        Regex regexedSource = new Regex(this.ConditionValue);
                        Match regexMatchedtarget = regexedSource.Match(_targetSelectionText ?? String.Empty);
                        result = regexMatchedtarget.Success;
                        break;
                    }
                case RuleCondition.Date:
                    {
                        DateTime temp;
                        // ConditionValue is the exact format, read with the current culture. With
                        // "dd.MM.yyyy", a text whose day and month lack their two digits fails.
                        result = DateTime.TryParseExact(_targetSelectionText, ConditionValue, null, DateTimeStyles.None, out temp);
                        break;
                    }
                // None and any unlisted condition keep the initial true, so the rule passes.
                case RuleCondition.None:
                    break;
                default:
                    break;
            }

            // Only reached when no case threw; after an exception the status stays Processed.
            RunStatus = (result) ? RunStatus.Passed : RunStatus.Failed;
        }
    }
}
