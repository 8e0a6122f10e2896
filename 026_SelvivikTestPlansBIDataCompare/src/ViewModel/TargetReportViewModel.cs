/*
 * Declares the private backing state of one part of the partial TargetReportViewModel class:
 * command fields, model collections, selected items and flags, with no logic of its own here. Each
 * field is only declared, so it holds its default value (null for references, false for bools)
 * until other code of the class assigns it. The using alias fixes the bare name DelegateCommand to
 * the Selvivik type, because an alias is looked up before types from imported namespaces, while
 * the generic DelegateCommand<T> fields resolve through the Selvivik.Common.Command import.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;

using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.Net;
using Selvivik.Controls.Browser;
using Selvivik.Lib;
using System.Windows;
using System.Threading;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.DataCompare;
using System.Web;
using Telerik.Windows.Controls.ChartView;
using System.Windows.Controls;
using WebRequestClass = System.Net.WebRequest;
using System.CodeDom;
using System.Net.Security;
using Selvivik.CommonControls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Variables

        private DelegateCommand<Object> _Open_PDF_Columns_Page_command;
        private DelegateCommand<string> _Open_RLS_Settings_command;
        private RLS_PowerBI_Model _Target_Selected_SecurityModel;
        private UserandRoles _Target_UserandRoles;
        private bool _Target_Apply_RLS;
        private RLS_PowerBI_ModelCollection _SecurityPowerbiCollection;
        private DelegateCommand<Object> _GetBookmarksCommand;
        private DelegateCommand<Object> _CaptureConnectionCommand;

        private DelegateCommand<string> _Search_Capture_Command;
        private DelegateCommand<string> _navigationCommand;
        private DelegateCommand<string> _cancelButton_Command;

        private ProgressBarItem _CurrentStep_Mapping;
        private BIModelCollection _userCollection_One;
        private BIModelCollection _userCollection_Two;
        /// <summary>
        /// A CancellationTokenSource signals cancellation to every token taken from it once Cancel
        /// is called, and it implements IDisposable.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;
        private IsBusyModel _Is_busyModel;
        private DataCompareSettings _settings;
        private DataCompareModel _DataCompare_Model;

        #endregion

        #region Variables

        private DelegateCommand<Object> _addReportsCommand;
        private DelegateCommand<Object> _AddReportsTwoCommand;
        private DelegateCommand<object> _saveCommand;

        private DelegateCommand<Object> _ExecuteTargetReportCommand;
        private DelegateCommand<Object> _ExecuteSourceReportCommand;
        private DelegateCommand<Object> _ExecuteTargetQueryCommand;
        private DelegateCommand<Object> _importGoUrlsSourceCommand;
        private DelegateCommand<Object> _importGoUrlsTargetCommand;
        /// <summary>
        /// The only command field of the non-generic type, which the alias at the top of the file
        /// resolves.
        /// </summary>
        private DelegateCommand _closeCommand;

        private DelegateCommand<object> _viewCommand;
        private DelegateCommand<object> _updateCommand;
        private DelegateCommand<object> _TableauSearchCommand;
        private DelegateCommand<Object> _viewMarksCommand;
        private DelegateCommand<Object> _viewFiltersCommand;
        private DelegateCommand<Object> _viewTableauParametersCommand;
        /// <summary>
        /// Starts as false.
        /// </summary>
        private bool disposed;

        #endregion

        #region Commands

        private DelegateCommand<Object> _refreshETLDataCommand;
        #endregion

        #region Properties

        /// <summary>
        /// This collection is typed by the IETLTestCaseModel interface, while the one below holds
        /// the concrete ETLTestCaseModel.
        /// </summary>
        private ObservableCollection<IETLTestCaseModel> _testSuiteCollection;
        private ObservableCollection<ETLTestCaseModel> _testCaseCollection;
        private IETLTestCaseModel _selectedTestSuite;
        private IETLTestCaseModel _selectedTestFolder;
        private IETLTestCaseModel _selectedTestCase;
        private IETLTestCaseModel _selectedComponent;
        /// <summary>
        /// Not underscore-prefixed like the other fields, and null until assigned.
        /// </summary>
        private List<DBModel> EtlWorkschemaCollection;
        /// <summary>
        /// Starts as false.
        /// </summary>
        private bool is_dirty;
        #endregion

        #region Commands

        private DelegateCommand<Object> _EditParameters;

        #endregion

        #region Properties

        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;

        /// <summary>
        /// An ICollectionView is a view over a source collection that can sort, filter, group and
        /// track a current item without changing the source.
        /// </summary>
        private ICollectionView _Parameters_Collection;

        private DelegateCommand<object> _showBrowserCommand;
        #endregion

    }
}
