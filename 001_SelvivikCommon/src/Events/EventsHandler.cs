/*
 * Serves as an application-wide publish/subscribe hub made of static events, each paired with a
 * static Raise method that passes a sender and an argument object to every handler attached at
 * that moment. C# lets only the declaring class invoke a field-like event, so outside code can
 * fire these events only through the Raise methods. Each raiser first checks whether any handler
 * is attached and does nothing when none is. The one exception is the BI browser initializer's
 * raiser, which writes a debug log line instead. Handlers run synchronously on the raising thread,
 * in the order they subscribed, and the only shared state is the static delegate list of each
 * event.
 */
using System;

namespace Selvivik.Common.Events
{
    /// <summary>
    /// Class to handle the events.
    /// </summary>
    public partial class EventsHandler
    {
        #region Events

        /// <summary>
        /// Because these events are static, the delegate list holds a reference to every subscriber
        /// until it detaches with -=. A view or window that attaches a handler must therefore
        /// detach it when it goes away, or it stays reachable and keeps receiving this event.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnChanged;

        public static event EventHandler<CommonEventArgs> OnMenuSelectionChanged;
        /// <summary>
        /// OnTPClosed is fired through RaiseOnTestPlanClosed, whose name does not match the event's
        /// name.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnTPClosed;

        /// <summary>
        /// OnApplicationClosed and OnActiveTestsStoppedAndClosed are separate delegate lists, so
        /// raising one never notifies subscribers of the other.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnApplicationClosed;

        /// <summary>
        /// The general OnSave and the specific save events (OnDCSave, OnViewSave, OnLabelSave and
        /// the rest) are independent events. Raising a specific one does not reach OnSave
        /// subscribers, and raising OnSave does not reach theirs.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnSave;

        /// <summary>
        /// Subscribers must use the exact spelling OnInitalize. This event is independent of
        /// OnRepositoryIntialize and OnBIBrowserInitialize.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnInitalize;
        public static event EventHandler<CommonEventArgs> OnDCSave;

        public static event EventHandler<CommonEventArgs> OnAdd;
        public static event EventHandler<CommonEventArgs> OnDBAdd;
        /// <summary>
        /// LoggingEvent does not write anything to the logger itself; RaiseLoggingEvent only hands
        /// the arguments to whatever handlers are attached.
        /// </summary>
        public static event EventHandler<CommonEventArgs> LoggingEvent;

        public static event EventHandler<CommonEventArgs> OnRefreshSession;

        public static event EventHandler<CommonEventArgs> OnNotifySave;

        /// <summary>
        /// OnParametersSave is fired through RaiseOnPageParamtersSave, and OnRefreshParameters
        /// through RaiseOnRefreshPageParamters, spelled as they stand.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnParametersSave;

        public static event EventHandler<CommonEventArgs> OnPageSelectorsSave;

        public static event EventHandler<CommonEventArgs> OnRefreshParameters;

        /// <summary>
        /// OnNewWizard is fired through RaiseOnNotifyNewWizard.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnNewWizard;

        public static event EventHandler<CommonEventArgs> OnDashboardNext;

        /// <summary>
        /// The event is spelled OnRepositoryIntialize and its raiser RaiseOnRepositoryInitalize, so
        /// a search for either spelling alone finds only half of the code involved.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnRepositoryIntialize;

        /// <summary>
        /// This is the only event whose raiser reports a missing subscriber. If it is raised before
        /// any handler attaches, a Debug log line records the skipped call instead of it passing
        /// silently.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnBIBrowserInitialize;

        public static event EventHandler<CommonEventArgs> OnDrop;

        /// <summary>
        /// OnReplaceGridTextChanged is raised by the method ReplaceGridTextChanged, and
        /// OnDuplicateTestCaseEvent by DuplicateTestCaseEvent. Neither raiser carries the Raise
        /// prefix.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnReplaceGridTextChanged;

        public static event EventHandler<CommonEventArgs> OnDuplicateTestCaseEvent;

        public static event EventHandler<CommonEventArgs> OnLabelSave;

        public static event EventHandler<CommonEventArgs> OnLabelRemove;

        public static event EventHandler<CommonEventArgs> OnDCTCSave;

        public static event EventHandler<CommonEventArgs> OnDescriptionSave;

        public static event EventHandler<CommonEventArgs> OnSendEmail;

        public static event EventHandler<CommonEventArgs> OnDownloadDifferences;

        public static event EventHandler<CommonEventArgs> OnRuleQuerySave;

        public static event EventHandler<CommonEventArgs> OnViewQuerySave;

        public static event EventHandler<CommonEventArgs> OnViewSave;

        public static event EventHandler<CommonEventArgs> OnCreateNewView;

        public static event EventHandler<CommonEventArgs> OnSaveTestSuite;

        /// <summary>
        /// OnOpenTestSuiteWizard is fired through RaiseOnOpenTestSuite.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnOpenTestSuiteWizard;

        public static event EventHandler<CommonEventArgs> OnEditTestSuite;

        public static event EventHandler<CommonEventArgs> OnDeleteTestSuite;

        public static event EventHandler<CommonEventArgs> OnNavigateToRunHistory;

        /// <summary>
        /// ForcePDFRefresh has no On prefix and is fired through RaiseOnForcePDFRefresh. It is a
        /// different event from OnpdfChanged.
        /// </summary>
        public static event EventHandler<CommonEventArgs> ForcePDFRefresh;

        public static event EventHandler<CommonEventArgs> OnFTTestCaseSave;

        /// <summary>
        /// OnNavigate and the underscore-suffixed navigation events are independent. Raising
        /// OnNavigate does not notify subscribers of OnNavigate_Connections,
        /// OnNavigate_BIConnections or the others.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnNavigate;

        /// <summary>
        /// OnNavigate_Connections is fired through RaiseOnNavigateConnections, which has no
        /// underscore in its name.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnNavigate_Connections;

        public static event EventHandler<CommonEventArgs> OnNavigate_BIConnections;

        public static event EventHandler<CommonEventArgs> OnNavigate_DBConnections;

        public static event EventHandler<CommonEventArgs> OnNavigate_SecurityModel;

        public static event EventHandler<CommonEventArgs> OnNavigate_URLChanged;

        public static event EventHandler<CommonEventArgs> OnOpen;

        public static event EventHandler<CommonEventArgs> OnClose;

        public static event EventHandler<CommonEventArgs> OnHeaderChange;

        /// <summary>
        /// OnPropertiesOpen is fired through RaiseOnPropertiesOpenChanged.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnPropertiesOpen;

        /// <summary>
        /// OnAddFunctionalTestCase is fired through RaiseOnFunctionalTestCaseAdd. It is separate
        /// from OnAddTestCase.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnAddFunctionalTestCase;

        /// <summary>
        /// These two events carry ExplorerEventArgs rather than CommonEventArgs. Their handlers
        /// take that type, and their raisers accept only an ExplorerEventArgs argument.
        /// </summary>
        public static event EventHandler<ExplorerEventArgs> ManageExplorerItems;
        public static event EventHandler<ExplorerEventArgs> ExplorerItemChanged;

        public static event EventHandler<CommonEventArgs> OnNavigationViewChanged;

        public static event EventHandler<CommonEventArgs> OnAddTestCase;

        public static event EventHandler<CommonEventArgs> OnRemoveTestCase;

        public static event EventHandler<CommonEventArgs> OnSearchTestCase;

        public static event EventHandler<CommonEventArgs> OnImportTestCase;

        public static event EventHandler<CommonEventArgs> OnExportTestCase;

        public static event EventHandler<CommonEventArgs> OnStopTestRun;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseSave;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseClose;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseNavigate;

        public static event EventHandler<CommonEventArgs> OnResetQueryWindow;

        public static event EventHandler<CommonEventArgs> OnBusyCursorChanged;

        /// <summary>
        /// Raised at exit once the running test plans have been stopped and their tabs closed.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnActiveTestsStoppedAndClosed;

        /// <summary>
        /// Like every raiser in this class, RaiseOnAddReportPageChanged gives a handler the sender
        /// and argument exactly as the caller passed them, with no copying or checks.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnAddReportPageChanged;

        public static event EventHandler<CommonEventArgs> OnStartMenuSelectionChanged;

        public static event EventHandler<CommonEventArgs> OnPBISave;

        public static event EventHandler<CommonEventArgs> OnPBIFiltersSave;

        /// <summary>
        /// OnVisualRulesSave is fired through RaiseOnVsualRulesSave. Callers must search for that
        /// spelling to find where it is raised.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnVisualRulesSave;

        public static event EventHandler<CommonEventArgs> OnPerformanceTPSave;

        public static event EventHandler<CommonEventArgs> OnDCTPSave;

        public static event EventHandler<CommonEventArgs> OnBICatalogSave;

        /// <summary>
        /// OnUpdate_BIConnections and OnNavigate_BIConnections are separate events with separate
        /// raisers, so a component that needs both must subscribe to each one.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnUpdate_BIConnections;

        public static event EventHandler<CommonEventArgs> OnSeleniumBrowserChanged;

        public static event EventHandler<CommonEventArgs> OnpdfChanged;

        /// <summary>
        /// Every raiser follows the same steps. With no handler attached the delegate is null and
        /// the call returns without effect; otherwise each handler runs in subscription order on
        /// the caller's thread before this method returns. An exception thrown by a handler reaches
        /// the caller, and handlers after it in the list are not called.
        /// </summary>
        public static void RaiseOnBICatalogSave(object sender, CommonEventArgs e)
        {
            if (OnBICatalogSave != null)
                OnBICatalogSave(sender, e);
        }

        public static void RaiseOnpdfChanged(object sender, CommonEventArgs e)
        {
            if (OnpdfChanged != null)
                OnpdfChanged(sender, e);
        }

        public static void RaiseOnPerformanceTPSave(object sender, CommonEventArgs e)
        {
            if (OnPerformanceTPSave != null)
                OnPerformanceTPSave(sender, e);
        }

        public static void RaiseOnDCTPSave(object sender, CommonEventArgs e)
        {
            if (OnDCTPSave != null)
                OnDCTPSave(sender, e);
        }

        /// <summary>
        /// Raises OnVisualRulesSave despite the raiser's own spelling.
        /// </summary>
        public static void RaiseOnVsualRulesSave(object sender, CommonEventArgs e)
        {
            if (OnVisualRulesSave != null)
                OnVisualRulesSave(sender, e);
        }

        /// <summary>
        /// Although OnPageControlChanged is declared here among the later events, its raiser is
        /// RaiseOnPageControlChanged further down.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnPageControlChanged;

        public static event EventHandler<CommonEventArgs> OnNavigateTCCommand;

        #endregion Events


        /// <summary>
        /// Raises OnNavigate_URLChanged. This is independent of OnNavigate, so URL subscribers hear
        /// nothing when RaiseOnNavigate is called.
        /// </summary>
        public static void RaiseOnNavigate_URLChanged(object sender, CommonEventArgs e)
        {
            if (OnNavigate_URLChanged != null)
                OnNavigate_URLChanged(sender, e);
        }

        /// <summary>
        /// Raises OnNavigateTCCommand, declared just above, and is independent of the other
        /// navigation events.
        /// </summary>
        public static void RaiseOnNavigateTCCommand(object sender, CommonEventArgs e)
        {
            if (OnNavigateTCCommand != null)
                OnNavigateTCCommand(sender, e);
        }

        /// <summary>
        /// Raises OnPBIFiltersSave, which is separate from OnPBISave.
        /// </summary>
        public static void RaiseOnPBIFiltersSave(object sender, CommonEventArgs e)
        {
            if (OnPBIFiltersSave != null)
                OnPBIFiltersSave(sender, e);
        }

        public static void RaiseOnStartMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (OnStartMenuSelectionChanged != null)
                OnStartMenuSelectionChanged(sender, e);
        }

        public static void RaiseOnAddReportPageChanged(object sender, CommonEventArgs e)
        {
            if (OnAddReportPageChanged != null)
                OnAddReportPageChanged(sender, e);
        }

        /// <summary>
        /// Handlers run before this call returns, so any cursor change they make has already
        /// happened when the caller continues.
        /// </summary>
        public static void RaiseOnBusyCursorChanged(object sender, CommonEventArgs e)
        {
            if (OnBusyCursorChanged != null)
                OnBusyCursorChanged(sender, e);
        }

        public static void RaiseOnAddTestCase(object sender, CommonEventArgs e)
        {
            if (OnAddTestCase != null)
                OnAddTestCase(sender, e);
        }

        public static void RaiseOnRemoveTestCase(object sender, CommonEventArgs e)
        {
            if (OnRemoveTestCase != null)
                OnRemoveTestCase(sender, e);
        }

        public static void RaiseOnSearchTestCase(object sender, CommonEventArgs e)
        {
            if (OnSearchTestCase != null)
                OnSearchTestCase(sender, e);
        }

        public static void RaiseOnImportTestCase(object sender, CommonEventArgs e)
        {
            if (OnImportTestCase != null)
                OnImportTestCase(sender, e);
        }

        public static void RaiseOnExportTestCase(object sender, CommonEventArgs e)
        {
            if (OnExportTestCase != null)
                OnExportTestCase(sender, e);
        }

        /// <summary>
        /// Raises only OnStopTestRun. OnActiveTestsStoppedAndClosed needs its own separate call to
        /// RaiseActiveTestsStoppedAndClosed.
        /// </summary>
        public static void RaiseOnStopTestRun(object sender, CommonEventArgs e)
        {
            if (OnStopTestRun != null)
                OnStopTestRun(sender, e);
        }

        /// <summary>
        /// The raiser lacks the On prefix that the event name has.
        /// </summary>
        public static void RaiseActiveTestsStoppedAndClosed(object sender, CommonEventArgs e)
        {
            if (OnActiveTestsStoppedAndClosed != null)
                OnActiveTestsStoppedAndClosed(sender, e);
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public EventsHandler()
        {
        }

        #region Raise Events

        /// <summary>
        /// RaiseOnOpenEvent fires OnOpen, and RaiseOnCloseEvent below fires OnClose.
        /// </summary>
        public static void RaiseOnOpenEvent(object sender, CommonEventArgs e)
        {
            if (OnOpen != null)
                OnOpen(sender, e);
        }

        public static void RaiseOnHeaderChange(object sender, CommonEventArgs eventArgs)
        {
            if (OnHeaderChange != null)
                OnHeaderChange(sender, eventArgs);
        }

        public static void RaiseOnCloseEvent(object sender, CommonEventArgs e)
        {
            if (OnClose != null)
                OnClose(sender, e);
        }

        /// <summary>
        /// Fires only the navigation event for BI connections. The update event is raised by
        /// RaiseOnUpdate_BIConnections.
        /// </summary>
        public static void RaiseOnNavigate_BIConnections(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigate_BIConnections != null)
                OnNavigate_BIConnections(sender, eventArgs);
        }

        public static void RaiseOnUpdate_BIConnections(object sender, CommonEventArgs eventArgs)
        {
            if (OnUpdate_BIConnections != null)
                OnUpdate_BIConnections(sender, eventArgs);
        }

        public static void RaiseOnNavigate_SecurityModel(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigate_SecurityModel != null)
                OnNavigate_SecurityModel(sender, eventArgs);
        }

        public static void RaiseOnNavigate_DBConnections(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigate_DBConnections != null)
                OnNavigate_DBConnections(sender, eventArgs);
        }
        /// <summary>
        /// Fires the general OnNavigate only; none of the suffixed navigation events are raised
        /// from here.
        /// </summary>
        public static void RaiseOnNavigate(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigate != null)
                OnNavigate(sender, eventArgs);
        }
        public static void RaiseOnNavigateConnections(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigate_Connections != null)
                OnNavigate_Connections(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnPropertiesOpen, not an event named ...Changed.
        /// </summary>
        public static void RaiseOnPropertiesOpenChanged(object sender, CommonEventArgs eventArgs)
        {
            if (OnPropertiesOpen != null)
                OnPropertiesOpen(sender, eventArgs);
        }

        public static void RaiseOnMenuSelectionChanged(object sender, CommonEventArgs eventArgs)
        {
            if (OnMenuSelectionChanged != null)
                OnMenuSelectionChanged(sender, eventArgs);
        }

        /// <summary>
        /// The null-conditional invoke gives the same outcome as the other raisers: nothing is
        /// called when no handler is attached.
        /// </summary>
        public static void RaiseOnFTTestCaseSave(object sender, CommonEventArgs eventArgs)
        {
            OnFTTestCaseSave?.Invoke(sender, eventArgs);
        }

        public static void RaiseOnForcePDFRefresh(object sender, CommonEventArgs eventArgs)
        {
            if (ForcePDFRefresh != null)
                ForcePDFRefresh(sender, eventArgs);
        }

        public static void RaiseOnEditTestSuite(object sender, CommonEventArgs eventArgs)
        {
            if (OnEditTestSuite != null)
                OnEditTestSuite(sender, eventArgs);
        }

        public static void RaiseOnNavigateToRunHistory(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigateToRunHistory != null)
                OnNavigateToRunHistory(sender, eventArgs);
        }

        public static void RaiseOnDeleteTestSuite(object sender, CommonEventArgs eventArgs)
        {
            if (OnDeleteTestSuite != null)
                OnDeleteTestSuite(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnOpenTestSuiteWizard.
        /// </summary>
        public static void RaiseOnOpenTestSuite(object sender, CommonEventArgs eventArgs)
        {
            if (OnOpenTestSuiteWizard != null)
                OnOpenTestSuiteWizard(sender, eventArgs);
        }

        public static void RaiseOnSaveTestSuite(object sender, CommonEventArgs eventArgs)
        {
            if (OnSaveTestSuite != null)
                OnSaveTestSuite(sender, eventArgs);
        }


        /// <summary>
        /// Fires OnTPClosed.
        /// </summary>
        public static void RaiseOnTestPlanClosed(object sender, CommonEventArgs eventArgs)
        {
            if (OnTPClosed != null)
                OnTPClosed(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnApplicationClosed only. Any stop-and-close steps for running tests are signalled
        /// separately through RaiseActiveTestsStoppedAndClosed.
        /// </summary>
        public static void RaiseOnApplicationClosed(object sender, CommonEventArgs eventArgs)
        {
            if (OnApplicationClosed != null)
                OnApplicationClosed(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnChanged; the raiser name drops the trailing d.
        /// </summary>
        public static void RaiseOnChange(object sender, CommonEventArgs eventArgs)
        {
            if (OnChanged != null)
                OnChanged(sender, eventArgs);
        }

        public static void RaiseOnDashboardNext(object sender, CommonEventArgs eventArgs)
        {
            if (OnDashboardNext != null)
                OnDashboardNext(sender, eventArgs);
        }

        public static void RaiseOnNotifySave(object sender, CommonEventArgs eventArgs)
        {
            if (OnNotifySave != null)
                OnNotifySave(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnParametersSave.
        /// </summary>
        public static void RaiseOnPageParamtersSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnParametersSave != null)
                OnParametersSave(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnRefreshParameters.
        /// </summary>
        public static void RaiseOnRefreshPageParamters(object sender, CommonEventArgs eventArgs)
        {
            if (OnRefreshParameters != null)
                OnRefreshParameters(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnNewWizard.
        /// </summary>
        public static void RaiseOnNotifyNewWizard(object sender, CommonEventArgs eventArgs)
        {
            if (OnNewWizard != null)
                OnNewWizard(sender, eventArgs);
        }

        public static void RaiseOnRefreshSession(object sender, CommonEventArgs eventArgs)
        {
            if (OnRefreshSession != null)
                OnRefreshSession(sender, eventArgs);
        }

        /// <summary>
        /// Fires only the general OnSave. Specific save subscribers are not reached from here.
        /// </summary>
        public static void RaiseOnSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnSave != null)
                OnSave(sender, eventArgs);
        }

        public static void RaiseOnViewSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnViewSave != null)
                OnViewSave(sender, eventArgs);
        }

        public static void RaiseOnDCTCSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnDCTCSave != null)
                OnDCTCSave(sender, eventArgs);
        }

        public static void RaiseOnRuleQuerySave(object sender, CommonEventArgs eventArgs)
        {
            if (OnRuleQuerySave != null)
                OnRuleQuerySave(sender, eventArgs);
        }

        public static void RaiseOnCreateNewView(object sender, CommonEventArgs eventArgs)
        {
            if (OnCreateNewView != null)
                OnCreateNewView(sender, eventArgs);
        }

        public static void RaiseOnViewQuerySave(object sender, CommonEventArgs eventArgs)
        {
            if (OnViewQuerySave != null)
                OnViewQuerySave(sender, eventArgs);
        }

        public static void RaiseOnLabelSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnLabelSave != null)
                OnLabelSave(sender, eventArgs);
        }

        public static void RaiseOnLabelRemove(object sender, CommonEventArgs eventArgs)
        {
            if (OnLabelRemove != null)
                OnLabelRemove(sender, eventArgs);
        }

        public static void RaiseOnDrop(object sender, CommonEventArgs eventArgs)
        {
            if (OnDrop != null)
                OnDrop(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnInitalize. With no subscriber, nothing happens and nothing is logged, unlike
        /// RaiseOnBIBrowserInitialize.
        /// </summary>
        public static void RaiseOnInitalize(object sender, CommonEventArgs eventArgs)
        {
            if (OnInitalize != null)
                OnInitalize(sender, eventArgs);
        }

        public static void RaiseOnDCSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnDCSave != null)
                OnDCSave(sender, eventArgs);
        }

        /// <summary>
        /// Differs from every other raiser by writing through the logger when no handler is
        /// attached.
        /// </summary>
        public static void RaiseOnBIBrowserInitialize(object sender, CommonEventArgs eventArgs)
        {
            // The Debug-level message is written only when the event has no handler; when handlers
            // exist, nothing is logged.
            if (OnBIBrowserInitialize != null)
                OnBIBrowserInitialize(sender, eventArgs);
            else
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "BI Browser Initializer is null.");
        }

        /// <summary>
        /// Fires OnRepositoryIntialize.
        /// </summary>
        public static void RaiseOnRepositoryInitalize(object sender, CommonEventArgs eventArgs)
        {
            if (OnRepositoryIntialize != null)
                OnRepositoryIntialize(sender, eventArgs);
        }

        public static void RaiseOnAdd(object sender, CommonEventArgs eventArgs)
        {
            if (OnAdd != null)
                OnAdd(sender, eventArgs);
        }

        public static void RaiseOnDBAdd(object sender, CommonEventArgs eventArgs)
        {
            if (OnDBAdd != null)
                OnDBAdd(sender, eventArgs);
        }

        /// <summary>
        /// Only forwards to LoggingEvent subscribers; the logger is not called here.
        /// </summary>
        public static void RaiseLoggingEvent(object sender, CommonEventArgs eventArgs)
        {
            if (LoggingEvent != null)
                LoggingEvent(sender, eventArgs);
        }

        /// <summary>
        /// Raiser for OnDuplicateTestCaseEvent despite its name, which has no Raise prefix.
        /// </summary>
        public static void DuplicateTestCaseEvent(object sender, CommonEventArgs eventArgs)
        {
            if (OnDuplicateTestCaseEvent != null)
                OnDuplicateTestCaseEvent(sender, eventArgs);
        }

        /// <summary>
        /// Raiser for OnReplaceGridTextChanged despite its name, which has no Raise prefix.
        /// </summary>
        public static void ReplaceGridTextChanged(object sender, CommonEventArgs eventArgs)
        {
            if (OnReplaceGridTextChanged != null)
                OnReplaceGridTextChanged(sender, eventArgs);
        }

        public static void RaiseOnDescriptionSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnDescriptionSave != null)
                OnDescriptionSave(sender, eventArgs);
        }

        public static void RaiseOnSendEmail(object sender, CommonEventArgs eventArgs)
        {
            if (OnSendEmail != null)
                OnSendEmail(sender, eventArgs);
        }

        public static void RaiseOnDownloadDifferences(object sender, CommonEventArgs eventArgs)
        {
            if (OnDownloadDifferences != null)
                OnDownloadDifferences(sender, eventArgs);
        }

        public static void RaiseOnPageSelectorsSave(object sender, CommonEventArgs eventArgs)
        {
            if (OnPageSelectorsSave != null)
                OnPageSelectorsSave(sender, eventArgs);
        }

        /// <summary>
        /// Fires OnAddFunctionalTestCase.
        /// </summary>
        public static void RaiseOnFunctionalTestCaseAdd(object sender, CommonEventArgs eventArgs)
        {
            if (OnAddFunctionalTestCase != null)
                OnAddFunctionalTestCase(sender, eventArgs);
        }

        /// <summary>
        /// Accepts only ExplorerEventArgs, matching the event's handler type.
        /// </summary>
        public static void RaiseOnManageExplorerItems(object sender, ExplorerEventArgs eventArgs)
        {
            if (ManageExplorerItems != null)
                ManageExplorerItems(sender, eventArgs);
        }

        /// <summary>
        /// Accepts only ExplorerEventArgs and fires ExplorerItemChanged, which is independent of
        /// ManageExplorerItems.
        /// </summary>
        public static void RaiseOnExplorerItemChanged(object sender, ExplorerEventArgs eventArgs)
        {
            if (ExplorerItemChanged != null)
                ExplorerItemChanged(sender, eventArgs);
        }

        public static void RaiseOnNavigationViewChanged(object sender, CommonEventArgs eventArgs)
        {
            if (OnNavigationViewChanged != null)
                OnNavigationViewChanged(sender, eventArgs);
        }

        /// <summary>
        /// RaiseOnDCTestCaseSave, Close and Navigate each fire only their own event. They do not
        /// raise OnDCTCSave or OnDCTPSave.
        /// </summary>
        public static void RaiseOnDCTestCaseSave(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseSave != null)
                OnDCTestCaseSave(sender, e);
        }

        public static void RaiseOnDCTestCaseClose(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseClose != null)
                OnDCTestCaseClose(sender, e);
        }

        public static void RaiseOnDCTestCaseNavigate(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseNavigate != null)
                OnDCTestCaseNavigate(sender, e);
        }

        #region New events

        /// <summary>
        /// These six are separate delegate lists. The Click events and the EnableRun/EnableStop
        /// events never raise one another, so a component that reacts to several must subscribe to
        /// each.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnDCQueryBuilderClick;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseMapColumnsClick;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseRunClick;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseStopClick;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseEnableRun;

        public static event EventHandler<CommonEventArgs> OnDCTestCaseEnableStop;

        #endregion New events

        /// <summary>
        /// Fires OnDCQueryBuilderClick, declared in the New events region above.
        /// </summary>
        public static void RaiseOnDCQueryBuilderClick(object sender, CommonEventArgs e)
        {
            if (OnDCQueryBuilderClick != null)
                OnDCQueryBuilderClick(sender, e);
        }

        public static void RaiseOnDCTestCaseMapColumnsClick(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseMapColumnsClick != null)
                OnDCTestCaseMapColumnsClick(sender, e);
        }

        /// <summary>
        /// Fires OnDCTestCaseRunClick only. Enabling or disabling controls is signalled separately
        /// through RaiseOnDCTestCaseEnableRun and RaiseOnDCTestCaseEnableStop.
        /// </summary>
        public static void RaiseOnDCTestCaseRunClick(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseRunClick != null)
                OnDCTestCaseRunClick(sender, e);
        }

        public static void RaiseOnDCTestCaseStopClick(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseStopClick != null)
                OnDCTestCaseStopClick(sender, e);
        }

        /// <summary>
        /// Fires OnDCTestCaseEnableRun; what the argument carries is left to CommonEventArgs and
        /// its subscribers.
        /// </summary>
        public static void RaiseOnDCTestCaseEnableRun(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseEnableRun != null)
                OnDCTestCaseEnableRun(sender, e);
        }

        public static void RaiseOnDCTestCaseEnableStop(object sender, CommonEventArgs e)
        {
            if (OnDCTestCaseEnableStop != null)
                OnDCTestCaseEnableStop(sender, e);
        }

        /// <summary>
        /// Fires OnResetQueryWindow, declared in the main events region.
        /// </summary>
        public static void RaiseOnResetQueryWindow(object sender, CommonEventArgs e)
        {
            if (OnResetQueryWindow != null)
                OnResetQueryWindow(sender, e);
        }

        /// <summary>
        /// Fires OnPBISave only. OnPBIFiltersSave has its own raiser, RaiseOnPBIFiltersSave.
        /// </summary>
        public static void RaiseOnPBISave(object sender, CommonEventArgs e)
        {
            if (OnPBISave != null)
                OnPBISave(sender, e);
        }

        public static void RaiseOnPageControlChanged(object sender, CommonEventArgs e)
        {
            if (OnPageControlChanged != null)
                OnPageControlChanged(sender, e);
        }

        /// <summary>
        /// Fires OnSeleniumBrowserChanged synchronously, so subscribers have handled the change by
        /// the time this method returns.
        /// </summary>
        public static void RaiseOnSeleniumBrowserChanged(object sender, CommonEventArgs e)
        {
            if (OnSeleniumBrowserChanged != null)
                OnSeleniumBrowserChanged(sender, e);
        }

        #endregion
    }
}
