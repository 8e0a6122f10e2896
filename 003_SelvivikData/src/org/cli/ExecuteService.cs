/*
 * Exposes one public completion event per remote operation of a SOAP client proxy. The class
 * inherits from SoapHttpClientProtocol, the .NET base type that sends SOAP requests over HTTP.
 * Each event has its own handler delegate type, so a caller subscribes only to the operations
 * whose results it wants. Several events pair related operations, such as the table-adding ones
 * and the connection tests.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
    public partial class ExecuteService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Attach a handler before starting the matching call. A handler added after the event has
        /// been raised does not receive that earlier completion.
        /// </summary>
        public event AddJobCompletedEventHandler AddJobCompleted;

        public event AddTriggerCompletedEventHandler AddTriggerCompleted;

        public event GetColumnDataTypesCompletedEventHandler GetColumnDataTypesCompleted;

        public event SaveConnectionDetailsCompletedEventHandler SaveConnectionDetailsCompleted;

        public event GetColumnsWithDataTypesCompletedEventHandler GetColumnsWithDataTypesCompleted;

        public event GetSourceandTargetCountCompletedEventHandler GetSourceandTargetCountCompleted;

        /// <summary>
        /// The event keeps the operation's name as spelled, so subscribers must use this exact
        /// identifier.
        /// </summary>
        public event InserMetaDataForQueryColumnsCompletedEventHandler InserMetaDataForQueryColumnsCompleted;

        public event ReverifyXmlTestCasesCompletedEventHandler ReverifyXmlTestCasesCompleted;

        public event RunTestPlanImmediatelyCompletedEventHandler RunTestPlanImmediatelyCompleted;

        public event GetColumnsFromQueryCompletedEventHandler GetColumnsFromQueryCompleted;

        public event CheckFolderPermissionsCompletedEventHandler CheckFolderPermissionsCompleted;

        public event TestHadoopConnectionCompletedEventHandler TestHadoopConnectionCompleted;

        public event ValidateExpressionCompletedEventHandler ValidateExpressionCompleted;

        public event GenerateXmlTestCasesCompletedEventHandler GenerateXmlTestCasesCompleted;

        public event ModifyFileWatchersListCompletedEventHandler ModifyFileWatchersListCompleted;

        public event GetRowCountFromCSVCompletedEventHandler GetRowCountFromCSVCompleted;

        public event AddTableWsConnectionCompletedEventHandler AddTableWsConnectionCompleted;

        public event VerifyQueriesForDPTCCompletedEventHandler VerifyQueriesForDPTCCompleted;

        public event GetExecutionPlanPresentEpRunIdCompletedEventHandler GetExecutionPlanPresentEpRunIdCompleted;

        /// <summary>
        /// This event and the WsConnection and Csv variants below are separate. A handler on one is
        /// not called for the others.
        /// </summary>
        public event DeleteOldAndAddTableCompletedEventHandler DeleteOldAndAddTableCompleted;

        public event AddTableForCheckSumCompletedEventHandler AddTableForCheckSumCompleted;

        public event GetTestCaseStatusByNameCompletedEventHandler GetTestCaseStatusByNameCompleted;

        public event DeleteOldAndAddTableWsConnectionCompletedEventHandler DeleteOldAndAddTableWsConnectionCompleted;

        public event DeleteOldAndAddTableCsvCompletedEventHandler DeleteOldAndAddTableCsvCompleted;

        public event TestGenericConnectionCompletedEventHandler TestGenericConnectionCompleted;

        /// <summary>
        /// Like any field-like C# event, this stays null until a handler is added.
        /// </summary>
        public event TestDirectoryAccessPermissionsCompletedEventHandler TestDirectoryAccessPermissionsCompleted;
    }
