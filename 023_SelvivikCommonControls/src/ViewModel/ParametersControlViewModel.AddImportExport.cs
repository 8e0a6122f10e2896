/*
 * Checks a new parameter's name, type and value, then appends it to ParametersCollection with the
 * next order number and clears the inputs for the next entry. Missing fields are gathered into a
 * single alert. Only after they pass is the value checked against the chosen type, which stops at
 * the first failure. The class also exposes import and export commands, each created on first
 * access and then reused.
 */
namespace Selvivik.CommonControls.ViewModel {
    using System;
    using System.Linq;
    using Telerik.Windows.Controls;
    using Selvivik.Common.Command;
    using System.Text;
    using Selvivik.Common.Behaviors;
    using Selvivik.Entities;
    using System.Windows.Controls;
    using System.Windows;
    using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

    public partial class ParametersControlViewModel: ViewModelBase, IViewModel {
        /// <summary>
        /// Returns early with an alert on any failed check, so ParametersCollection changes only
        /// when every check passes.
        /// </summary>
        private void AddNewParameterAction(object obj) {
            // Messages are collected rather than returned one by one, so a user missing both name
            // and value sees both problems in one alert.
            StringBuilder validationMsgBuilder = new StringBuilder("");

            if (string.IsNullOrEmpty(ParameterName)) {
                validationMsgBuilder.AppendLine("Parameter Name Cannot be empty.");
            }
            if (string.IsNullOrEmpty(SelectedDataType)) {
                validationMsgBuilder.AppendLine("Parameter Type Cannot be empty.");
            }
            // Rejecting a null value here means the later ToString calls in the type switch always
            // run on a non-null value.
            if (NewParameterValue.value == null) {
                validationMsgBuilder.AppendLine("Parameter Value Cannot be empty.");
            }
            // A non-empty builder means at least one of the three checks failed. The alert goes
            // through ApplicationDispatcher, and the method returns without adding anything.
            if (!string.IsNullOrEmpty(validationMsgBuilder.ToString())) {
                ApplicationDispatcher.Instance.Dispatch(() => {
                    RadWindow.Alert(new DialogParameters() {
                        Content = new TextBlock {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = "Please enter valid inputs for following: \r\n" + validationMsgBuilder.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                return;
            }
            // Matched against the exact display names. A type that matches no case, like "String",
            // adds the value without any parse check.
            switch (SelectedDataType) {
                case "String":
                    break;
                case "Boolean":
                    // Boolean.TryParse accepts "true" or "false" in any letter case, so "True"
                    // passes while "yes" or "1" fails. The parsed result is discarded, and the row
                    // keeps the original value object.
                    if (!Boolean.TryParse(NewParameterValue.value.ToString(), out bool result1)) {
                        RadWindow.Alert(new DialogParameters() {
                            Content = new TextBlock {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Parameter Value entered is not a valid Boolean type.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    break;
                // Date and DateTime are checked only for null, so any non-null value is accepted
                // without a parse.
                case "Date":
                    if (NewParameterValue.value == null) {
                        RadWindow.Alert(new DialogParameters() {
                            Content = new TextBlock {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Parameter Value entered is not a valid Date type.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    break;
                case "DateTime":
                    if (NewParameterValue.value == null) {
                        RadWindow.Alert(new DialogParameters() {
                            Content = new TextBlock {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Parameter Value entered is not a valid DateTime type.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    break;
                case "Float":
                    // float.TryParse uses the current culture, so "3,5" may pass or fail depending
                    // on the machine's decimal separator. "abc" always fails.
                    if (!float.TryParse(NewParameterValue.value.ToString(), out float result2)) {
                        RadWindow.Alert(new DialogParameters() {
                            Content = new TextBlock {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Parameter Value entered is not a valid float type.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    break;
                case "Integer":
                    // int.TryParse rejects fractions and values outside the Int32 range: "12"
                    // passes, but "12.5" and "3000000000" fail.
                    if (!int.TryParse(NewParameterValue.value.ToString(), out int result3)) {
                        RadWindow.Alert(new DialogParameters() {
                            Content = new TextBlock {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Parameter Value entered is not a valid Integer type.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    break;
            }
            // An empty collection gives a highest order of 0, so the first row gets order 1. The new
            // row takes the next order after the highest, not after the
            // count, so gaps are kept: orders 1, 2 and 5 give the new row 6.
            int maxOrder = ParametersCollection.Any() ? ParametersCollection.Max(r => r.Order_Number) : 0;
            // DataType is stored in lower case, so "Integer" becomes "integer".
            // AllowableValuesType is always "range". CurrentValue is a new DataValue built from
            // value and formattedValue, so resetting NewParameterValue afterwards leaves the
            // stored row alone.
            ParametersCollection.Add(new TableauParameter {
                Order_Number = maxOrder + 1,
                Name = ParameterName,
                DataType = SelectedDataType.ToLower(),
                AllowableValuesType = "range",
                CurrentValue = new DataValue {value = NewParameterValue.value, formattedValue = NewParameterValue.formattedValue}
            });
            // Name and value are cleared for the next entry, but SelectedDataType is kept, so
            // several parameters of one type can be added in a row.
            ParameterName = string.Empty;
            NewParameterValue = new DataValue();
        }


        #region Public Commands

        /// <summary>
        /// Created on first read and stored in _importParametersCommand, so bindings always get the
        /// same command instance.
        /// </summary>
        public DelegateCommand ImportParametersCommand {
            get {
                if (_importParametersCommand == null)
                    _importParametersCommand = new DelegateCommand(ImportParametersAction);
                return _importParametersCommand;
            }
        }

        /// <summary>
        /// Follows the same create-once pattern as the import command, stored in
        /// _exportParametersCommand.
        /// </summary>
        public DelegateCommand ExportParametersCommand
        {
            get {
                if (_exportParametersCommand == null)
                    _exportParametersCommand = new DelegateCommand(ExportParametersAction);
                return _exportParametersCommand;
            }
        }


        #endregion
    }
}
