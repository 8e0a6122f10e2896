/*
 * Backs a test suite screen: it loads the suites of the selected repository, holds a suite being
 * created or edited along with its BI model, and exposes lazily created commands. The edit, new,
 * open, delete and save commands act by raising events through EventsHandler, passing the suite in
 * CommonEventArgs. Delete reloads the collection after its event. Save and close find the
 * RadWindow that hosts the UserControl given as the command parameter and close it. Save first
 * refuses a suite with an empty name. Test_Suite and BIModel are linked: setting BIModel copies it
 * onto the suite, and a lazily created suite takes the current BIModel.
 */
using Selvivik.CommonControls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// This class implements the command handling and property bindings for all the UIControls
    /// that are performed in the TestSuite screen
    /// </summary>
    public class TestSuiteViewModel : SchedulerViewModelBase
    {

        public TestSuiteViewModel()
        {
            // Assigns through the property setter so bound views get PropertyChanged; the
            // repository is read only now, and the only later reload is in DeleteTestSuiteAction.
            TestSuite_Collection = DBManager.LoadAllTestSuites(TreeModelData.Instance.SelectedRepository);
        }

        private TestSuite _Test_suite = null;
        /// <summary>
        /// Entity for create new TestSuite
        /// </summary>
        public TestSuite Test_Suite
        {
            get
            {
                // Lazily creates a suite, which takes the current BIModel through its getter. That
                // value is null when BICollection is empty.
                if (_Test_suite == null)
                {
                    _Test_suite = new TestSuite();
                    _Test_suite.BIModel = this.BIModel;
                }
                return _Test_suite;
            }
            set
            {
                // An assigned suite keeps its own BIModel; only the BIModel setter pushes the view
                // model's model onto the suite.
                _Test_suite = value;
                OnPropertyChanged(() => Test_Suite);
            }
        }

        private TestSuiteCollection _Test_suite_collection = null;
        /// <summary>
        /// TestSuite collection that loaded from the repository
        /// </summary>
        public TestSuiteCollection TestSuite_Collection
        {
            get 
            {
                // The getter never returns null, so bindings can enumerate it before any load.
                if (_Test_suite_collection == null)
                {
                    _Test_suite_collection = new TestSuiteCollection();
                }
                return _Test_suite_collection;
            }
            set
            {
                _Test_suite_collection = value;
                OnPropertyChanged(() => TestSuite_Collection);
            }
        }

        public BIModelCollection BICollection
        {
            get 
            {
                // Computed on every read with no change notification: the children of the first
                // tree root, or a fresh empty collection each time when the tree has no roots.
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    return TreeModelData.Instance.Collection.FirstOrDefault().Children;
                }
                else
                {
                    return new BIModelCollection();
                }
            }
        }
        private BIModel _bIModel = null;
        /// <summary>
        /// Object for BI Model that to be associated with a new or existing TestSuite
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                if (_bIModel == null)
                {
                    // Falls back to the first available model; if there is none the field stays
                    // null and the lookup is retried on the next read.
                    _bIModel = BICollection.FirstOrDefault();
                }
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
                // The field is set before this line, so if Test_Suite is created lazily here it
                // already picks up the new value.
                Test_Suite.BIModel = value;
                if (value != null)
                {
                    // Only non-null selections are logged, since null has no Name.
                    Logger4Net.Write(LogLevel.Info, value.Name + " selected.");
                }
            }
        }

        private DelegateCommand<object> _EditTestSuiteCommand;
        /// <summary>
        /// Each command is created once on first read and the same instance is returned afterwards,
        /// which is the pattern for every command property below.
        /// </summary>
        public DelegateCommand<object> EditTestSuiteCommand
        {
            get
            {
                if (_EditTestSuiteCommand == null)
                {
                    _EditTestSuiteCommand = new DelegateCommand<object>(EditTestSuiteAction);
                }
                return _EditTestSuiteCommand;
            }
        }

        private DelegateCommand<object> _DeleteTestSuiteCommand;
        public DelegateCommand<object> DeleteTestSuiteCommand
        {
            get
            {
                if (_DeleteTestSuiteCommand == null)
                {
                    _DeleteTestSuiteCommand = new DelegateCommand<object>(DeleteTestSuiteAction);
                }
                return _DeleteTestSuiteCommand;
            }
        }


        private void DeleteTestSuiteAction(Object obj)
        {
            try
            {
                // A parameter that is not a TestSuite is silently ignored, with no event and no
                // reload.
                TestSuite testsuite = obj as TestSuite;
                if (testsuite != null)
                {
                    EventsHandler.RaiseOnDeleteTestSuite(this, new CommonEventArgs { Tag = testsuite });
                    // Reloads after the event so the list reflects whatever the handlers changed.
                    // The setter replaces the collection instance and notifies bindings.
                    TestSuite_Collection = DBManager.LoadAllTestSuites(TreeModelData.Instance.SelectedRepository);
                }
                
                
            }
            catch (Exception ex)
            {
                // Exceptions from handlers or from the reload are logged and not rethrown, so the
                // collection may stay as it was before the delete.
                Logger4Net.WriteException(ex);
               
            }
        }

        private DelegateCommand<object> _OpenTestSuiteCommand;
        public DelegateCommand<object> OpenTestSuiteCommand
        {
            get
            {
                if (_OpenTestSuiteCommand == null)
                {
                    _OpenTestSuiteCommand = new DelegateCommand<object>(OpenTestSuiteAction);
                }
                return _OpenTestSuiteCommand;
            }
        }

        private void OpenTestSuiteAction(Object obj)
        {
            TestSuite testsuite = obj as TestSuite;
            if (testsuite != null)
            {
                // Unlike the other events, the suite travels in Plan while Tag carries this view
                // model.
                EventsHandler.RaiseOnOpenTestSuite(this, new CommonEventArgs { Plan = testsuite, Tag = this });
            }
        }

        private DelegateCommand<object> _TestSuiteAnalyzeCommand;
        public DelegateCommand<object> TestSuiteAnalyzeCommand
        {
            get
            {
                if (_TestSuiteAnalyzeCommand == null)
                {
                    _TestSuiteAnalyzeCommand = new DelegateCommand<object>(TestSuiteAnalyzeAction);
                }
                return _TestSuiteAnalyzeCommand;
            }
        }

        private DelegateCommand<object> _ShowTestSuiteResultsCommand;
        public DelegateCommand<object> ShowTestSuiteResultsCommand
        {
            get
            {
                if (_ShowTestSuiteResultsCommand == null)
                {
                    _ShowTestSuiteResultsCommand = new DelegateCommand<object>(ShowTestSuiteResultsAction);
                }
                return _ShowTestSuiteResultsCommand;
            }
        }
        private void ShowTestSuiteResultsAction(object obj)
        {
        }
        private void TestSuiteAnalyzeAction(object obj)
        {
        }
        private void EditTestSuiteAction(Object obj)
        {
            try
            {
                // Edits the view model's own Test_Suite; the command parameter is not used.
                EventsHandler.RaiseOnEditTestSuite(this, new CommonEventArgs { Tag = Test_Suite });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private DelegateCommand  _NewTestSuiteCommand;

        public DelegateCommand  NewTestSuiteCommand
        {
            get 
            {
                if (_NewTestSuiteCommand == null)
                {
                    // Uses the parameterless DelegateCommand, so NewTestSuiteAction receives no
                    // command parameter.
                    _NewTestSuiteCommand = new DelegateCommand (NewTestSuiteAction);
                }
                return _NewTestSuiteCommand;
            }
        }

        private DelegateCommand<object> _SaveTestSuiteCommand;

        public DelegateCommand<object> SaveTestSuiteCommand
        {
            get
            {
                if (_SaveTestSuiteCommand == null)
                {
                    _SaveTestSuiteCommand = new DelegateCommand<object>(SaveTestSuiteAction);
                }
                return _SaveTestSuiteCommand;
            }
        }

        private DelegateCommand<object> _CloseTestSuiteCommand;

        public DelegateCommand<object> CloseTestSuiteCommand
        {
            get
            {
                if (_CloseTestSuiteCommand == null)
                {
                    _CloseTestSuiteCommand = new DelegateCommand<object>(CloseTestSuiteAction);
                }
                return _CloseTestSuiteCommand;
            }
        }
        private void CloseTestSuiteAction(Object item)
        {
            try
            {
                UserControl testSuiteControl = item as UserControl;
                // Walks up from the passed control to its hosting RadWindow; when none is found,
                // nothing is closed and no error is reported.
                RadWindow testSuiteWindow = testSuiteControl.ParentOfType<RadWindow>();
                if (testSuiteWindow != null)
                {
                    // Same close sequence as in SaveTestSuiteAction: the owner is set to the main
                    // window and then the window is closed.
                    testSuiteWindow.Owner = Application.Current.MainWindow;
                    testSuiteWindow.Close();
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private void SaveTestSuiteAction(Object item)
        {
            try
            {
                UserControl testSuiteControl = item as UserControl;
                RadWindow testSuiteWindow = testSuiteControl.ParentOfType<RadWindow>();
                if (testSuiteWindow != null)
                {
                    // A null or empty name stops the save: an alert is shown through the
                    // dispatcher, no event is raised and the window stays open.
                    if (String.IsNullOrEmpty(Test_Suite.Name))
                    {
                        ApplicationDispatcher.Instance.Dispatch
                            (
                               () => RadWindow.Alert
                               (
                                    new DialogParameters
                                    {
                                        Content = new TextBlock() { MaxWidth=350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV446").ToString() },
                                        Header = "Alert",
                                        Owner=Application.Current.MainWindow
                                    }
                               )
                            );
                        return;
                    }
                    // The save event is raised before the window closes; if a handler throws, the
                    // catch below logs it and the window stays open.
                    EventsHandler.RaiseOnSaveTestSuite(this, new CommonEventArgs { Tag = Test_Suite });
                    testSuiteWindow.Owner = Application.Current.MainWindow;
                    testSuiteWindow.Close();
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void NewTestSuiteAction()
        {
            try
            {
                // Starts editing from a brand new TestSuite rather than Test_Suite, so this suite
                // has no BIModel assigned here.
                EventsHandler.RaiseOnEditTestSuite(this, new CommonEventArgs { Tag =new TestSuite()});
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
