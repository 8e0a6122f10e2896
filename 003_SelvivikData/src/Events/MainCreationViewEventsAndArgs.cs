/*
 * Provides static event hubs and RoutedEventArgs payload types that carry values between views.
 * LogPaneVisibilityHandler and RefreshTreeEventHandler expose static events; their raise methods
 * call subscribers only when args is non-null and a handler is attached. The remaining classes are
 * property bags filled through constructors or setters. DataMigColumns is a bindable row model
 * whose string properties never return null.
 */
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Selvivik.Data.Events
{
    public class LogPaneVisibilityHandler
    {
        /// <summary>
        /// A static event keeps every subscriber referenced while it stays subscribed, so a view
        /// that attaches a handler keeps being called until it removes it.
        /// </summary>
        public static event EventHandler<LogVisibilityEventArgs> hideLogPane;

        /// <summary>
        /// Raising with null args does nothing even when handlers are attached; both
        /// RefreshTreeEventHandler raise methods follow the same rule.
        /// </summary>
        public static void RaiseOnHide(object sender, LogVisibilityEventArgs args)
        {
            if (args != null && hideLogPane != null)
            {
                hideLogPane(sender, args);
            }
        }
    }

    public class LogVisibilityEventArgs : RoutedEventArgs
    {
        public string Name { get; set; }

        public object Tag { get; set; }

        public bool HideLog { get; set; }

        public ArgType Type { get; set; }
    }

    public class RefreshTreeEventHandler
    {
        /// <summary>
        /// These two events are independent despite sharing an argument type: each raise method
        /// below reaches only its own event's subscribers.
        /// </summary>
        public static event EventHandler<RefreshTreeEventArgs> RefreshTree;
        public static event EventHandler<RefreshTreeEventArgs> UpdateTestCaseTitle;

        public static void RaiseOnTreeRefresh(object sender, RefreshTreeEventArgs args)
        {
            if (args != null && RefreshTree != null)
            {
                RefreshTree(sender, args);
            }
        }
        public static void RaiseOnTestCaseTitleUpdate(object sender,RefreshTreeEventArgs args)
        {
            if (args != null && UpdateTestCaseTitle != null)
            {
                UpdateTestCaseTitle(sender, args);
            }
        }
    }

    public class RefreshTreeEventArgs : RoutedEventArgs
    {
        public string SourceClass { get; set; }

        public int objectId { get; set; }

        public object Tag { get; set; }

        public TreeArgType Type { get; set; }
    }
    /// <summary>
    /// The parameterless constructor leaves Message null; the same holds for Query and the other
    /// single-value classes below.
    /// </summary>
    public class qProbeUserControlEventArgs : RoutedEventArgs
    {
        public string Message { get; set; }

        public qProbeUserControlEventArgs() { }

        public qProbeUserControlEventArgs(string message)
        {
            this.Message = message;
        }
    }


    public class DataRulesMainClass : RoutedEventArgs
    {
        public string Query { get; set; }

        public DataRulesMainClass() { }

        public DataRulesMainClass(string query)
        {
            this.Query = query;
        }
    }

    /// <summary>
    /// TreeCat keeps the list reference passed in, so later changes the caller makes to that list
    /// show through it.
    /// </summary>
    public class TestPlanMainClass : RoutedEventArgs
    {
        public List<string> TreeCat { get; set; }

        public TestPlanMainClass() { }

        public TestPlanMainClass(List<string> treeCat)
        {
            this.TreeCat = treeCat;
        }
    }

    public class TestCaseMainClass : RoutedEventArgs
    {
        public string Message { get; set; }

        public TestCaseMainClass() { }

        public TestCaseMainClass(string message)
        {
            this.Message = message;
        }
    }


    /// <summary>
    /// Property bag of identifiers and flags. The copy constructor copies all eight properties, so
    /// a new property must be added there too or copies will lose it.
    /// </summary>
    public class ViewResultsClass : RoutedEventArgs
    {
        public int CRID { get; set; }
        public int TCID { get; set; }
        public bool ISBM { get; set; }
        public bool ISFF { get; set; }

        public int CID { get; set; }
        public bool ISSC { get; set; }

        public string CTYPE { get; set; }

        public bool isRun { get; set; }


        public ViewResultsClass()
        {

        }


        public ViewResultsClass(ViewResultsClass VRC)
        {
            this.CRID = VRC.CRID;
            this.TCID = VRC.TCID;
            this.ISBM = VRC.ISBM;
            this.ISFF = VRC.ISFF;
            this.CID = VRC.CID;
            this.ISSC = VRC.ISSC;
            this.CTYPE = VRC.CTYPE;
            this.isRun = VRC.isRun;
        }
    }


    public class DataMigrationClass : RoutedEventArgs
    {
        public int SourceConnId { get; set; }
        public int TargetConnId { get; set; }

        public string SourceQuery { get; set; }

        public string TargetQuery { get; set; }

        public string TCName { get; set; }

        public int SAID { get; set; }

        public int WSConnID { get; set; }

        public string wsConnName { get; set; }

        public List<DataMigColumns> DViewMapping { get; set; }

        public DataMigrationClass() { }

        /// <summary>
        /// Arguments map by position: con1 to SourceConnId, con2 to TargetConnId, then the queries,
        /// tcName, said, wsconid and wsConName. DVMap is stored by reference.
        /// </summary>
        public DataMigrationClass(int con1,int con2,string sQuery,string tQuery,string tcName,int said,int wsconid,string wsConName, List<DataMigColumns> DVMap)
        {
            this.SourceConnId = con1;
            this.TargetConnId = con2;

            this.SourceQuery = sQuery;
            this.TargetQuery = tQuery;
            this.TCName = tcName;
            this.SAID = said;
            this.WSConnID = wsconid;
            this.wsConnName = wsConName;
            this.DViewMapping = DVMap;
        }
    }

    /// <summary>
    /// Bindable through Telerik's ViewModelBase. Each setter raises a change notification for its
    /// property, even when the value is unchanged.
    /// </summary>
    public class DataMigColumns:ViewModelBase
    {
        private string _source_Table = null;
        private string _target_Table = null;
        private string _source_Column = null;
        private string _target_Column = null;
        private bool _is_JOIN_CONDITION = false;
        private int _row_Number = 0;
        private bool _is_selected = false;
        private string _source_Display = null;
        private string _target_Display = null;


        /// <summary>
        /// Each string getter replaces a null or empty backing value with an empty string and
        /// stores it. Setting null is accepted and reads back as empty.
        /// </summary>
        public string Source_Table { get { if (string.IsNullOrEmpty(_source_Table)) { _source_Table = string.Empty; } return _source_Table; } set { _source_Table = value; OnPropertyChanged(() => Source_Table); } }

        public string Target_Table { get { if (string.IsNullOrEmpty(_target_Table)) { _target_Table = string.Empty; } return _target_Table; } set { _target_Table = value; OnPropertyChanged(() => Target_Table); } }

        public string Source_Column { get { if (string.IsNullOrEmpty(_source_Column)) { _source_Column = string.Empty; } return _source_Column; } set { _source_Column = value; OnPropertyChanged(() => Source_Column); } }

        public string Target_Column { get { if (string.IsNullOrEmpty(_target_Column)) { _target_Column = string.Empty; } return _target_Column; } set { _target_Column = value; OnPropertyChanged(() => Target_Column); } }

        public bool IS_JOIN_CONDITION { get { return _is_JOIN_CONDITION; } set { _is_JOIN_CONDITION = value; OnPropertyChanged(() => IS_JOIN_CONDITION); } }

        public int ROW_NUMBER { get { return _row_Number; } set { _row_Number = value; OnPropertyChanged(() => ROW_NUMBER); } }

        public bool IS_SELECTED { get { return _is_selected; } set { _is_selected = value; OnPropertyChanged(() => IS_SELECTED); } }

        public string Source_Display { get { if (string.IsNullOrEmpty(_source_Display)) { _source_Display = string.Empty; } return _source_Display; } set { _source_Display = value; OnPropertyChanged(() => Source_Display); } }

        public string Target_Display { get { if (string.IsNullOrEmpty(_target_Display)) { _target_Display = string.Empty; } return _target_Display; } set { _target_Display = value; OnPropertyChanged(() => Target_Display); } }
    }

    /// <summary>
    /// Condition is typed object, so subscribers cast it to whatever type the raiser passed.
    /// </summary>
    public class TestButtonEventArgs : RoutedEventArgs
    {
        public object Condition { get; set; }

        public TestButtonEventArgs() { }

        public TestButtonEventArgs(object condition)
        {
            this.Condition = condition;
        }
    }
}
