/*
 * Implements the editing actions of the parameters view model: saving, cancelling, file export and
 * import, reordering, and hosting a browser view. ParametersCollection is the shared working
 * state, and CurrentJob.Data holds the last saved copy as UTF-8 JSON of the parameter list. Save
 * writes that copy and Cancel reads it back, so Cancel discards any edits made since the last
 * save. Export and import use the same JSON list format, so an exported file can be imported
 * again. Reordering swaps the Order_Number values of neighbouring items and moves them, keeping
 * list position and order number in step.
 */
using Selvivik.ArchitectedInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvivik.Common;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Entities;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Selvivik.Common.Behaviors;
using System.IO;
using Selvivik.Common.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        #region Private methods
        /// <summary>
        /// Copied onto the job on each save, so it must be set before SaveCommand runs.
        /// </summary>
        public string UpdateType { get; set; }

        /// <summary>
        /// Created lazily on first access; later reads return the same instance.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveAction);
                }
                return _saveCommand;
            }
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(CancelAction);
                }
                return _cancelCommand;
            }
        }
        /// <summary>
        /// Rebuilds the working list from the bytes last stored by SaveAction, so edits made after
        /// that save are lost. If the data cannot be decoded or parsed, the error is only logged
        /// and the current list stays as it is.
        /// </summary>
        void CancelAction(object obj)
        {
            try
            {
                // CurrentJob.Data must hold UTF-8 JSON of a parameter list; a null array makes
                // GetString throw, and the catch handles that.
                string result = Encoding.UTF8.GetString(CurrentJob.Data);
                List<TableauParameter> paramList = JsonConvert.DeserializeObject<List<TableauParameter>>(result.ToString());
                ParametersCollection = new ObservableCollection<TableauParameter>(paramList);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// An async void handler with no await, so it runs synchronously; the busy indicator is
        /// shown for the whole save and cleared in finally even if a step throws.
        /// </summary>
        async void SaveAction(object obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving Parameters...");

                // The status messages are cleared on the items themselves (ToList copies only
                // references), so they are not stored in the saved JSON and are blanked in the UI
                // as well.
                List<TableauParameter> paras = ParametersCollection.ToList();
                paras.ForEach((p) =>
                {
                    p.StatusMessage = string.Empty;
                });
                // The serialized text is the same format that CancelAction and
                // ImportParametersAction parse.
                string result = JsonConvert.SerializeObject(ParametersCollection.ToList());
                byte[] data = Encoding.UTF8.GetBytes(result);

                CurrentJob.Data = data;
                // job refers to the same object as CurrentJob, so these assignments update the
                // current job directly.
                ParametersJob job = CurrentJob;
                job.UpdateType = UpdateType;
                job.Testcase = TestCase;
                // The event carries the current step's text and the test case id; TestCase and
                // CurrentStep must be non-null, or the catch logs the error and no event is
                // raised.
                CommonEventArgs commonEventArgs = new CommonEventArgs();
                commonEventArgs.Name = CurrentStep.Text;
                commonEventArgs.Plan = TestCase.Id;
                EventsHandler.RaiseOnFTTestCaseSave(TestPlan, commonEventArgs);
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
        /// Writes only the selected parameters to a text file as a JSON list. It stops with an
        /// alert when the list is empty or nothing is selected, and writes nothing if the user
        /// cancels the dialog.
        /// </summary>
        void ExportParametersAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Exporting...");
                // The empty-list check runs first, so an empty list shows the coded message rather
                // than the selection prompt.
                if(ParametersCollection.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                    });
                    return;
                }
                // If, for example, three parameters exist and none has Selected set, this alert is
                // shown and no file dialog opens.
                if (ParametersCollection.Where(p => p.Selected).Count() == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please select atleast one parameter.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, "Please select atleast one parameter.");
                    });
                    return;
                }
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = "Parameters_Export";
                dialog.DefaultExt = "*.txt|*.TXT";
                dialog.Filter = String.Format("Documents ({0})|*{0}", ".txt"); // Filter files by extension


                // ShowDialog returns a nullable bool; Value is false when the dialog is cancelled,
                // and then the method just clears the busy indicator.
                if (dialog.ShowDialog().Value)
                {
                    // FileMode.Create truncates an existing file of that name before writing.
                    using (FileStream fs = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        // Status messages are cleared on all items, not just the selected ones,
                        // before the selected subset is serialized.
                        List<TableauParameter> paras = ParametersCollection.ToList();
                        paras.ForEach((f) =>
                        {
                            f.StatusMessage = string.Empty;
                        });
                        string result = JsonConvert.SerializeObject(ParametersCollection.Where(p => p.Selected).ToList());
                        sw.WriteLine(result);
                        sw.Flush();
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while writing shows a generic alert and logs the exception; the busy
                // indicator is cleared both here and in finally.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Error Occurred while Exporting Parameters. Check log for details.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.WriteException(ex);
                    BusyModel.SetBusyIndicator(false);
                });
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Replaces the whole working list with the parameters read from a chosen text file. Any
        /// read or parse failure is reported as an invalid file, and the current list is left
        /// unchanged.
        /// </summary>
        void ImportParametersAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = ".txt";

                dialog.Filter = String.Format("Documents ({0})|*{0}", ".txt"); // Filter files by extension

                bool? result = dialog.ShowDialog();
                if (result.Value)
                {
                    string fileValues = File.ReadAllText(dialog.FileName);

                    // The file must hold a JSON array of parameters, as produced by
                    // ExportParametersAction.
                    List<TableauParameter> paramList = JsonConvert.DeserializeObject<List<TableauParameter>>(fileValues.ToString());
                    paramList.ToList().ForEach((f) =>
                    {
                        // Items with Order_Number 0 get one more than the current maximum. The
                        // maximum is read again for each item after earlier items were updated, so
                        // several zeros get increasing numbers: orders 3, 0, 0 become 3, 4, 5.
                        f.Order_Number = f.Order_Number == 0 ? (paramList.Any() ? paramList.Max((x) => x.Order_Number) + 1 : 1) : f.Order_Number;
                    });
                    // A new collection is assigned rather than filling the old one, so the
                    // property setter runs for the new list.
                    ParametersCollection = new ObservableCollection<TableauParameter>(paramList);
                }
            }
            catch (Exception)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "File is corrupt or the Parameters data is invalid. Import a valid text file.".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, "File is corrupt or the Parameters data is invalid. Import a valid text file.");
                    BusyModel.SetBusyIndicator(false);
                });
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion Private methods


        #region Extended Parameters
        /// <summary>
        /// Holds the control shown by ShowBrowserAction; it is supplied from outside through
        /// PostMessage.
        /// </summary>
        public object BrowserControl
        {
            get { return _browserControl; }

            set
            {
                _browserControl = value;
                this.OnPropertyChanged(() => BrowserControl);
            }
        }

        /// <summary>
        /// Only ArbitraryData messages named "browser" (any casing) with non-null Data are
        /// accepted; all others are ignored and leave BrowserControl unchanged.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null && args.Type == CustomEventArgType.ArbitraryData)
            {
                if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                {
                    BrowserControl = args.Data;
                }
            }
        }

        public DelegateCommand ShowBrowserCommand
        {
            get
            {
                if (_showBrowserCommand == null)
                {
                    _showBrowserCommand = new DelegateCommand(ShowBrowserAction);
                }
                return _showBrowserCommand;
            }
        }

        /// <summary>
        /// Opens a non-modal window showing BrowserControl. Nothing happens unless both the command
        /// parameter and BrowserControl are non-null.
        /// </summary>
        private void ShowBrowserAction(object obj)
        {
            try
            {
                if (obj != null && BrowserControl != null)
                {
                    RadWindow _browserWindow = new RadWindow();
                    _browserWindow.Content = BrowserControl;
                    // The window is sized to three quarters of the primary screen, for example 810
                    // by 1440 on a 1080 by 1920 screen.
                    _browserWindow.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.75;
                    _browserWindow.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 0.75;
                    _browserWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                    _browserWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    _browserWindow.Header = "Tableau Parameters - Browser";
                    _browserWindow.Owner = Application.Current.MainWindow;

                    // The theme is applied before Show so the window first appears already styled.
                    StyleManager.SetTheme(_browserWindow, new FluentTheme());
                    _browserWindow.Show();

                    _browserWindow.Closed += (s, f) =>
                    {
                    };
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion

        #region BI Connection Check   
        #endregion

        #region Parameter Order
        /// <summary>
        /// The command parameter is expected to be the parameter item to move.
        /// </summary>
        public DelegateCommand<object> MoveFilterUpCommand
        {
            get
            {
                if (_moveFilterUpCommand == null)
                {
                    _moveFilterUpCommand = new DelegateCommand<object>(MoveFilterUpAction);
                }
                return _moveFilterUpCommand;
            }
        }

        public DelegateCommand<object> MoveFilterDownCommand
        {
            get
            {
                if (_moveFilterDownCommand == null)
                {
                    _moveFilterDownCommand = new DelegateCommand<object>(MoveFilterDownAction);
                }
                return _moveFilterDownCommand;
            }
        }

        /// <summary>
        /// Swaps the Order_Number values of the two items before moving them, so the numbers follow
        /// the list positions. For example, moving index 2 (order 7) to index 1 (order 5) gives
        /// order 5 at index 2, then after the move the item with order 5 sits at index 2 and the
        /// one with order 7 at index 1. Indexes out of range throw, and the exception is logged.
        /// </summary>
        public void MoveFilterPosition(int oldIndex, int newIndex)
        {
            try
            {
                int newOrderNumber = ParametersCollection[newIndex].Order_Number;
                int oldOrderNumber = ParametersCollection[oldIndex].Order_Number;
                ParametersCollection[newIndex].Order_Number = oldOrderNumber;
                ParametersCollection[oldIndex].Order_Number = newOrderNumber;
                // Move keeps the same item objects, so the swapped order numbers travel with them.
                ParametersCollection.Move(oldIndex, newIndex);
                // Reassigning a new collection runs the property setter after the move.
                ParametersCollection = new ObservableCollection<TableauParameter>(ParametersCollection.ToList());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Moves the item one place down, looked up by case-insensitive name rather than by
        /// reference, so the first item with a matching name is the one moved.
        /// </summary>
        private void MoveFilterDownAction(object obj)
        {
            try
            {
                TableauParameter filterToMove = obj as TableauParameter;
                if (filterToMove != null)
                {
                    TableauParameter current = ParametersCollection.FirstOrDefault(s => s.Name.Equals(filterToMove.Name, StringComparison.InvariantCultureIgnoreCase));
                    int index = ParametersCollection.IndexOf(current);
                    // The last item cannot move down; IndexOf returns -1 when no name matches,
                    // which this range check also excludes.
                    if (index >= 0 && index < ParametersCollection.Count - 1)
                    {
                        MoveFilterPosition(index, index + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Moves the item one place up, using the same case-insensitive name lookup as
        /// MoveFilterDownAction.
        /// </summary>
        private void MoveFilterUpAction(object obj)
        {
            try
            {
                TableauParameter filterToMove = obj as TableauParameter;
                if (filterToMove != null)
                {
                    TableauParameter current = ParametersCollection.FirstOrDefault(s => s.Name.Equals(filterToMove.Name, StringComparison.InvariantCultureIgnoreCase));
                    int index = ParametersCollection.IndexOf(current);
                    // Index 0 cannot move up, and -1 (no match) is also excluded.
                    if (index > 0)
                    {
                        MoveFilterPosition(index, index - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
