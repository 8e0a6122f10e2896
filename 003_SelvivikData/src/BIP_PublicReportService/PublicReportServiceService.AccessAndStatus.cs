/*
 * Client-side SOAP calls to a remote report service that schedule reports, check whether a user
 * may see a report, test whether a report or folder exists, and read the status, details and
 * history of scheduled jobs. Each operation shares one wire name across up to four forms: a
 * blocking call through Invoke, a Begin/End pair over BeginInvoke and EndInvoke, and event-based
 * Async overloads. The Async overloads route completion through a private On...Completed method
 * that raises the matching ...Completed event. Most operations come twice, once sending userID and
 * password with every request and once sending a bipSessionToken string instead.
 */
namespace Selvivik.Data.BIP_PublicReportService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Event-based form of scheduleReport: nothing is returned here, the outcome arrives later
        /// through the scheduleReportCompleted event, and userState comes back unchanged in the
        /// event arguments so a caller can match replies to requests.
        /// </summary>
        public void scheduleReportAsync(ScheduleRequest scheduleRequest, string userID, string password, object userState) {
            // The completion delegate is built only on the first Async call and cached in the
            // field, so later calls reuse the same instance.
            if ((this.scheduleReportOperationCompleted == null)) {
                this.scheduleReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnscheduleReportOperationCompleted);
            }
            // InvokeAsync sends the request in the background and posts the completion method
            // through the synchronization context captured at this call, so with a UI context the
            // event is raised on the calling thread. If a non-null userState equals one still
            // pending, the base class throws ArgumentException; a null userState skips that check.
            this.InvokeAsync("scheduleReport", new object[] {
                        scheduleRequest,
                        userID,
                        password}, this.scheduleReportOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the InvokeCompletedEventArgs built by the base class and turns it into the
        /// typed arguments of the scheduleReportCompleted event.
        /// </summary>
        private void OnscheduleReportOperationCompleted(object arg) {
            // With no subscriber, the result, any error and the cancelled flag are dropped without
            // any notice to the caller.
            if ((this.scheduleReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are handed to the typed event-args
                // constructor unchanged; a failed call still raises the event, with Error set.
                this.scheduleReportCompleted(this, new scheduleReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("scheduleReportInSessionReturn")]
        public string scheduleReportInSession(ScheduleRequest scheduleRequest, string bipSessionToken) {
            // The string must equal this method's own name: Invoke finds the SoapDocumentMethod
            // and return-element settings attached to scheduleReportInSession by that name, then
            // writes the array values by position against its parameters, so the array order must
            // follow the signature.
            object[] results = this.Invoke("scheduleReportInSession", new object[] {
                        scheduleRequest,
                        bipSessionToken});
            // results[0] holds the value read from the scheduleReportInSessionReturn element;
            // because the cast is to a reference type, a null there reaches the caller as null
            // instead of throwing.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginscheduleReportInSession(ScheduleRequest scheduleRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Uses the same operation name so the Begin form reuses the synchronous method's SOAP
            // settings; callback runs when the request finishes, and asyncState is exposed on the
            // returned IAsyncResult.
            return this.BeginInvoke("scheduleReportInSession", new object[] {
                        scheduleRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndscheduleReportInSession(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the request started by BeginscheduleReportInSession and rethrows
            // any error it hit, for example a SoapException carrying a server fault; asyncResult
            // must be the one that Begin call returned.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void scheduleReportInSessionAsync(ScheduleRequest scheduleRequest, string bipSessionToken) {
            // Passes a null userState, which lets several of these calls run at once but leaves
            // them indistinguishable in the completed event and not cancellable one by one.
            this.scheduleReportInSessionAsync(scheduleRequest, bipSessionToken, null);
        }
        
        /// <remarks/>
        public void scheduleReportInSessionAsync(ScheduleRequest scheduleRequest, string bipSessionToken, object userState) {
            // Same one-time creation of the completion delegate as the other Async methods; the
            // field is shared by every call of this operation on this instance.
            if ((this.scheduleReportInSessionOperationCompleted == null)) {
                this.scheduleReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnscheduleReportInSessionOperationCompleted);
            }
            // The bipSessionToken replaces the user name and password, so a token the service no
            // longer accepts surfaces as Error in the completed event rather than as an exception
            // here.
            this.InvokeAsync("scheduleReportInSession", new object[] {
                        scheduleRequest,
                        bipSessionToken}, this.scheduleReportInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs on the context captured by InvokeAsync; the cast to InvokeCompletedEventArgs holds
        /// because the base class always posts that type to this callback.
        /// </summary>
        private void OnscheduleReportInSessionOperationCompleted(object arg) {
            if ((this.scheduleReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed event args receive the raw Results array; the return value read from
                // the scheduleReportInSessionReturn element is its first element.
                this.scheduleReportInSessionCompleted(this, new scheduleReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("hasReportAccessReturn")]
        public bool hasReportAccess(string reportAbsolutePath, string userID, string password) {
            // Both credentials travel in the body of every request; values are matched to
            // parameters by position, so reordering this array without the signature would write
            // the password under the path element's name.
            object[] results = this.Invoke("hasReportAccess", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            // Unboxing cast: the bool read from hasReportAccessReturn is returned as is, and a
            // null in results[0] would make this cast throw NullReferenceException instead of
            // yielding false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginhasReportAccess(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Same wire call as hasReportAccess, started without blocking; the three values keep
            // the order of the synchronous signature.
            return this.BeginInvoke("hasReportAccess", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndhasReportAccess(System.IAsyncResult asyncResult) {
            // Blocks if the call is still running and rethrows any transport or SOAP error before
            // a result is read.
            object[] results = this.EndInvoke(asyncResult);
            // Same unboxing as the synchronous form, so a missing value throws rather than reading
            // as false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void hasReportAccessAsync(string reportAbsolutePath, string userID, string password) {
            // Delegates to the four-argument overload with a null userState.
            this.hasReportAccessAsync(reportAbsolutePath, userID, password, null);
        }
        
        /// <remarks/>
        public void hasReportAccessAsync(string reportAbsolutePath, string userID, string password, object userState) {
            // Lazily builds the delegate once; later calls reuse it.
            if ((this.hasReportAccessOperationCompleted == null)) {
                this.hasReportAccessOperationCompleted = new System.Threading.SendOrPostCallback(this.OnhasReportAccessOperationCompleted);
            }
            // Queues the request; the answer is delivered only through hasReportAccessCompleted,
            // not through a return value.
            this.InvokeAsync("hasReportAccess", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.hasReportAccessOperationCompleted, userState);
        }
        
        /// <summary>
        /// Invoked by the base class once the hasReportAccess request ends, whether it succeeded,
        /// failed or was cancelled.
        /// </summary>
        private void OnhasReportAccessOperationCompleted(object arg) {
            if ((this.hasReportAccessCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // A caller must check Error and Cancelled on the event arguments before reading
                // the result, since this method forwards failures the same way as answers.
                this.hasReportAccessCompleted(this, new hasReportAccessCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("hasReportAccessInSessionReturn")]
        public bool hasReportAccessInSession(string reportAbsolutePath, string bipSessionToken) {
            // Session form of the access check: only the path and the token are written, in this
            // order, inside the request wrapper.
            object[] results = this.Invoke("hasReportAccessInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            // The answer comes from the hasReportAccessInSessionReturn element; as in the password
            // form, a null first result cannot be unboxed to bool.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginhasReportAccessInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begins the session-based access check; callback and asyncState are passed straight
            // to the base class.
            return this.BeginInvoke("hasReportAccessInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndhasReportAccessInSession(System.IAsyncResult asyncResult) {
            // Waits for and collects the reply of the matching Begin call; calling it with an
            // IAsyncResult from another operation mixes up results.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void hasReportAccessInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            // Null userState overload of the session access check.
            this.hasReportAccessInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        /// <remarks/>
        public void hasReportAccessInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            // One delegate per operation is created on first use and cached.
            if ((this.hasReportAccessInSessionOperationCompleted == null)) {
                this.hasReportAccessInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnhasReportAccessInSessionOperationCompleted);
            }
            // Sends the session-based request in the background, with the same userState rule as
            // the other Async methods.
            this.InvokeAsync("hasReportAccessInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.hasReportAccessInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges the base class completion to the hasReportAccessInSessionCompleted event.
        /// </summary>
        private void OnhasReportAccessInSessionOperationCompleted(object arg) {
            if ((this.hasReportAccessInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the untouched Results array so the typed args can expose the bool from
                // its first slot.
                this.hasReportAccessInSessionCompleted(this, new hasReportAccessInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("isReportExistReturn")]
        public bool isReportExist(string reportAbsolutePath, string userID, string password) {
            // Asks the service whether a report exists at reportAbsolutePath using per-call
            // credentials; the result element is isReportExistReturn.
            object[] results = this.Invoke("isReportExist", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            // A false result and a failed call differ: failure throws from Invoke before this
            // line, while false is a normal answer.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginisReportExist(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Starts the existence check without blocking, with the same parameter order as the
            // synchronous form.
            return this.BeginInvoke("isReportExist", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndisReportExist(System.IAsyncResult asyncResult) {
            // Rethrows any error from the background request; otherwise returns its raw result
            // array.
            object[] results = this.EndInvoke(asyncResult);
            // Unboxes the first result, which must be a non-null bool.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void isReportExistAsync(string reportAbsolutePath, string userID, string password) {
            // Shortcut with null userState.
            this.isReportExistAsync(reportAbsolutePath, userID, password, null);
        }
        
        /// <remarks/>
        public void isReportExistAsync(string reportAbsolutePath, string userID, string password, object userState) {
            // The cached delegate is shared by all isReportExist Async calls made through this
            // instance.
            if ((this.isReportExistOperationCompleted == null)) {
                this.isReportExistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisReportExistOperationCompleted);
            }
            // Posts completion to OnisReportExistOperationCompleted through the captured
            // synchronization context.
            this.InvokeAsync("isReportExist", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.isReportExistOperationCompleted, userState);
        }
        
        /// <summary>
        /// Turns the generic completion into the isReportExistCompleted event.
        /// </summary>
        private void OnisReportExistOperationCompleted(object arg) {
            if ((this.isReportExistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error, Cancelled and UserState are copied over so subscribers see failures and
                // cancellations, not just answers.
                this.isReportExistCompleted(this, new isReportExistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("isReportExistInSessionReturn")]
        public bool isReportExistInSession(string reportAbsolutePath, string bipSessionToken) {
            // Session variant of the report existence check; the token stands in for userID and
            // password.
            object[] results = this.Invoke("isReportExistInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            // Reads the bool from isReportExistInSessionReturn; an absent value makes the unboxing
            // throw.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginisReportExistInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begin form of the session existence check.
            return this.BeginInvoke("isReportExistInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndisReportExistInSession(System.IAsyncResult asyncResult) {
            // Must be paired with the IAsyncResult from BeginisReportExistInSession.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void isReportExistInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            // Null userState overload.
            this.isReportExistInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        /// <remarks/>
        public void isReportExistInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            // Lazy one-time delegate creation, as in every Async method here.
            if ((this.isReportExistInSessionOperationCompleted == null)) {
                this.isReportExistInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisReportExistInSessionOperationCompleted);
            }
            // Background send; completion arrives on the captured context.
            this.InvokeAsync("isReportExistInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.isReportExistInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises isReportExistInSessionCompleted only when a handler is attached.
        /// </summary>
        private void OnisReportExistInSessionOperationCompleted(object arg) {
            if ((this.isReportExistInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the unmodified completion data to the typed event args.
                this.isReportExistInSessionCompleted(this, new isReportExistInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("isFolderExistReturn")]
        public bool isFolderExist(string folderAbsolutePath, string userID, string password) {
            // Same shape as isReportExist but for a folder path; the value is written under the
            // folderAbsolutePath element name taken from this parameter.
            object[] results = this.Invoke("isFolderExist", new object[] {
                        folderAbsolutePath,
                        userID,
                        password});
            // The answer comes from isFolderExistReturn and is unboxed directly to bool.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginisFolderExist(string folderAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begins the folder check; the caller keeps the returned IAsyncResult for
            // EndisFolderExist.
            return this.BeginInvoke("isFolderExist", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndisFolderExist(System.IAsyncResult asyncResult) {
            // Waits for the background folder check and rethrows its error, if any.
            object[] results = this.EndInvoke(asyncResult);
            // Same unboxing rule as the synchronous form.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void isFolderExistAsync(string folderAbsolutePath, string userID, string password) {
            // Null userState shortcut.
            this.isFolderExistAsync(folderAbsolutePath, userID, password, null);
        }
        
        /// <remarks/>
        public void isFolderExistAsync(string folderAbsolutePath, string userID, string password, object userState) {
            // First Async call builds the delegate; the rest reuse it.
            if ((this.isFolderExistOperationCompleted == null)) {
                this.isFolderExistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisFolderExistOperationCompleted);
            }
            // Queues the folder check with the caller's userState.
            this.InvokeAsync("isFolderExist", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, this.isFolderExistOperationCompleted, userState);
        }
        
        /// <summary>
        /// Relays the folder check result to isFolderExistCompleted.
        /// </summary>
        private void OnisFolderExistOperationCompleted(object arg) {
            if ((this.isFolderExistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards all four completion values unchanged.
                this.isFolderExistCompleted(this, new isFolderExistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("isFolderExistInSessionReturn")]
        public bool isFolderExistInSession(string folderAbsolutePath, string bipSessionToken) {
            // Session form of the folder check: folderAbsolutePath then bipSessionToken, in
            // signature order.
            object[] results = this.Invoke("isFolderExistInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken});
            // Unboxes the reply from isFolderExistInSessionReturn.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginisFolderExistInSession(string folderAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begin form of the session folder check.
            return this.BeginInvoke("isFolderExistInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndisFolderExistInSession(System.IAsyncResult asyncResult) {
            // Ends the matching Begin call, surfacing any error as an exception here.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void isFolderExistInSessionAsync(string folderAbsolutePath, string bipSessionToken) {
            // Null userState overload.
            this.isFolderExistInSessionAsync(folderAbsolutePath, bipSessionToken, null);
        }
        
        /// <remarks/>
        public void isFolderExistInSessionAsync(string folderAbsolutePath, string bipSessionToken, object userState) {
            // Lazy, cached completion delegate.
            if ((this.isFolderExistInSessionOperationCompleted == null)) {
                this.isFolderExistInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisFolderExistInSessionOperationCompleted);
            }
            // Background send of the session folder check.
            this.InvokeAsync("isFolderExistInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, this.isFolderExistInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges completion to isFolderExistInSessionCompleted.
        /// </summary>
        private void OnisFolderExistInSessionOperationCompleted(object arg) {
            if ((this.isFolderExistInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes Results through; subscribers read the bool from the typed args.
                this.isFolderExistInSessionCompleted(this, new isFolderExistInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getScheduledReportStatusReturn")]
        public JobStatus getScheduledReportStatus(string scheduledJobID, string userID, string password) {
            // Requests the status of one scheduled job by its ID, authenticating with user name
            // and password on this call.
            object[] results = this.Invoke("getScheduledReportStatus", new object[] {
                        scheduledJobID,
                        userID,
                        password});
            // JobStatus is a reference type, so a response without a value yields null here, and
            // callers should test for it before reading fields.
            return ((JobStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScheduledReportStatus(string scheduledJobID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begin form of the single-job status query.
            return this.BeginInvoke("getScheduledReportStatus", new object[] {
                        scheduledJobID,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobStatus EndgetScheduledReportStatus(System.IAsyncResult asyncResult) {
            // Waits for the status reply; errors are rethrown here, not at Begin.
            object[] results = this.EndInvoke(asyncResult);
            // May return null for the same reason as the synchronous form.
            return ((JobStatus)(results[0]));
        }
        
        /// <remarks/>
        public void getScheduledReportStatusAsync(string scheduledJobID, string userID, string password) {
            // Null userState shortcut.
            this.getScheduledReportStatusAsync(scheduledJobID, userID, password, null);
        }
        
        /// <remarks/>
        public void getScheduledReportStatusAsync(string scheduledJobID, string userID, string password, object userState) {
            // Builds the completion delegate once per instance.
            if ((this.getScheduledReportStatusOperationCompleted == null)) {
                this.getScheduledReportStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScheduledReportStatusOperationCompleted);
            }
            // Queues the status query; repeated polling with one non-null userState while a call
            // is pending makes the base class throw.
            this.InvokeAsync("getScheduledReportStatus", new object[] {
                        scheduledJobID,
                        userID,
                        password}, this.getScheduledReportStatusOperationCompleted, userState);
        }
        
        /// <summary>
        /// Relays the status reply to getScheduledReportStatusCompleted.
        /// </summary>
        private void OngetScheduledReportStatusOperationCompleted(object arg) {
            if ((this.getScheduledReportStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards completion data unchanged to the typed event args.
                this.getScheduledReportStatusCompleted(this, new getScheduledReportStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getScheduledReportStatusInSessionReturn")]
        public JobStatus getScheduledReportStatusInSession(string scheduledJobID, string bipSessionToken) {
            // Session form of the single-job status query.
            object[] results = this.Invoke("getScheduledReportStatusInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken});
            // Cast of the getScheduledReportStatusInSessionReturn value; null passes through.
            return ((JobStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScheduledReportStatusInSession(string scheduledJobID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begin form of the session status query.
            return this.BeginInvoke("getScheduledReportStatusInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobStatus EndgetScheduledReportStatusInSession(System.IAsyncResult asyncResult) {
            // Completes the matching Begin call.
            object[] results = this.EndInvoke(asyncResult);
            return ((JobStatus)(results[0]));
        }
        
        /// <remarks/>
        public void getScheduledReportStatusInSessionAsync(string scheduledJobID, string bipSessionToken) {
            // Null userState overload.
            this.getScheduledReportStatusInSessionAsync(scheduledJobID, bipSessionToken, null);
        }
        
        /// <remarks/>
        public void getScheduledReportStatusInSessionAsync(string scheduledJobID, string bipSessionToken, object userState) {
            // Lazy cached delegate.
            if ((this.getScheduledReportStatusInSessionOperationCompleted == null)) {
                this.getScheduledReportStatusInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScheduledReportStatusInSessionOperationCompleted);
            }
            // Background send; completion posts to the captured context.
            this.InvokeAsync("getScheduledReportStatusInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, this.getScheduledReportStatusInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises getScheduledReportStatusInSessionCompleted when subscribed.
        /// </summary>
        private void OngetScheduledReportStatusInSessionOperationCompleted(object arg) {
            if ((this.getScheduledReportStatusInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState flow through as is.
                this.getScheduledReportStatusInSessionCompleted(this, new getScheduledReportStatusInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getListOfScheduledReportsStatusReturn")]
        public JobStatusInfos getListOfScheduledReportsStatus([System.Xml.Serialization.XmlElementAttribute("scheduledJobIDs")] string[] scheduledJobIDs, string userID, string password) {
            // Because of the XmlElement attribute on the array, each ID is written as its own
            // scheduledJobIDs element directly in the request wrapper with no enclosing array
            // element; an empty array writes no ID elements at all.
            object[] results = this.Invoke("getListOfScheduledReportsStatus", new object[] {
                        scheduledJobIDs,
                        userID,
                        password});
            // The combined answer for all requested jobs comes back as one JobStatusInfos object
            // from the getListOfScheduledReportsStatusReturn element.
            return ((JobStatusInfos)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetListOfScheduledReportsStatus(string[] scheduledJobIDs, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // The Begin form uses the attribute settings of the synchronous method by name, so the
            // IDs are written the same flat way.
            return this.BeginInvoke("getListOfScheduledReportsStatus", new object[] {
                        scheduledJobIDs,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobStatusInfos EndgetListOfScheduledReportsStatus(System.IAsyncResult asyncResult) {
            // Waits for the batch status reply and rethrows any error.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the batch result, or null if the reply held no value.
            return ((JobStatusInfos)(results[0]));
        }
        
        /// <remarks/>
        public void getListOfScheduledReportsStatusAsync(string[] scheduledJobIDs, string userID, string password) {
            // Null userState shortcut for the batch query.
            this.getListOfScheduledReportsStatusAsync(scheduledJobIDs, userID, password, null);
        }
        
        /// <remarks/>
        public void getListOfScheduledReportsStatusAsync(string[] scheduledJobIDs, string userID, string password, object userState) {
            // Lazy cached delegate for the batch query.
            if ((this.getListOfScheduledReportsStatusOperationCompleted == null)) {
                this.getListOfScheduledReportsStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetListOfScheduledReportsStatusOperationCompleted);
            }
            // Background send of the whole ID array in one request.
            this.InvokeAsync("getListOfScheduledReportsStatus", new object[] {
                        scheduledJobIDs,
                        userID,
                        password}, this.getListOfScheduledReportsStatusOperationCompleted, userState);
        }
        
        /// <summary>
        /// Relays the batch reply to getListOfScheduledReportsStatusCompleted.
        /// </summary>
        private void OngetListOfScheduledReportsStatusOperationCompleted(object arg) {
            if ((this.getListOfScheduledReportsStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards all completion values unchanged.
                this.getListOfScheduledReportsStatusCompleted(this, new getListOfScheduledReportsStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getListOfScheduledReportsStatusInSessionReturn")]
        public JobStatusInfos getListOfScheduledReportsStatusInSession([System.Xml.Serialization.XmlElementAttribute("scheduledJobIDs")] string[] scheduledJobIDs, string bipSessionToken) {
            // Session form of the batch query; the IDs are written flat, followed by the token.
            object[] results = this.Invoke("getListOfScheduledReportsStatusInSession", new object[] {
                        scheduledJobIDs,
                        bipSessionToken});
            // One JobStatusInfos covers all requested jobs.
            return ((JobStatusInfos)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetListOfScheduledReportsStatusInSession(string[] scheduledJobIDs, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begin form of the session batch query.
            return this.BeginInvoke("getListOfScheduledReportsStatusInSession", new object[] {
                        scheduledJobIDs,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobStatusInfos EndgetListOfScheduledReportsStatusInSession(System.IAsyncResult asyncResult) {
            // Completes the matching Begin call.
            object[] results = this.EndInvoke(asyncResult);
            return ((JobStatusInfos)(results[0]));
        }
        
        /// <remarks/>
        public void getListOfScheduledReportsStatusInSessionAsync(string[] scheduledJobIDs, string bipSessionToken) {
            // Null userState overload.
            this.getListOfScheduledReportsStatusInSessionAsync(scheduledJobIDs, bipSessionToken, null);
        }
        
        /// <remarks/>
        public void getListOfScheduledReportsStatusInSessionAsync(string[] scheduledJobIDs, string bipSessionToken, object userState) {
            // Lazy cached delegate.
            if ((this.getListOfScheduledReportsStatusInSessionOperationCompleted == null)) {
                this.getListOfScheduledReportsStatusInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetListOfScheduledReportsStatusInSessionOperationCompleted);
            }
            // Queues the session batch query.
            this.InvokeAsync("getListOfScheduledReportsStatusInSession", new object[] {
                        scheduledJobIDs,
                        bipSessionToken}, this.getListOfScheduledReportsStatusInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises getListOfScheduledReportsStatusInSessionCompleted when subscribed.
        /// </summary>
        private void OngetListOfScheduledReportsStatusInSessionOperationCompleted(object arg) {
            if ((this.getListOfScheduledReportsStatusInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Completion data passes through untouched.
                this.getListOfScheduledReportsStatusInSessionCompleted(this, new getListOfScheduledReportsStatusInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getScheduledReportInfoReturn")]
        public JobInfos getScheduledReportInfo(string scheduledJobID, string userID, string password, string viewByFilter) {
            // Four values in signature order: job ID, user name, password, then the viewByFilter
            // string sent as given.
            object[] results = this.Invoke("getScheduledReportInfo", new object[] {
                        scheduledJobID,
                        userID,
                        password,
                        viewByFilter});
            // Job details come back as a JobInfos object from getScheduledReportInfoReturn; null
            // passes through the cast.
            return ((JobInfos)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScheduledReportInfo(string scheduledJobID, string userID, string password, string viewByFilter, System.AsyncCallback callback, object asyncState) {
            // Begin form of the job info query, same four values in the same order.
            return this.BeginInvoke("getScheduledReportInfo", new object[] {
                        scheduledJobID,
                        userID,
                        password,
                        viewByFilter}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfos EndgetScheduledReportInfo(System.IAsyncResult asyncResult) {
            // Waits for the info reply and rethrows any error.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the JobInfos, which may be null.
            return ((JobInfos)(results[0]));
        }
        
        /// <remarks/>
        public void getScheduledReportInfoAsync(string scheduledJobID, string userID, string password, string viewByFilter) {
            // Null userState shortcut.
            this.getScheduledReportInfoAsync(scheduledJobID, userID, password, viewByFilter, null);
        }
        
        /// <remarks/>
        public void getScheduledReportInfoAsync(string scheduledJobID, string userID, string password, string viewByFilter, object userState) {
            // Lazy cached delegate.
            if ((this.getScheduledReportInfoOperationCompleted == null)) {
                this.getScheduledReportInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScheduledReportInfoOperationCompleted);
            }
            // Background send of the job info query.
            this.InvokeAsync("getScheduledReportInfo", new object[] {
                        scheduledJobID,
                        userID,
                        password,
                        viewByFilter}, this.getScheduledReportInfoOperationCompleted, userState);
        }
        
        /// <summary>
        /// Relays the info reply to getScheduledReportInfoCompleted.
        /// </summary>
        private void OngetScheduledReportInfoOperationCompleted(object arg) {
            if ((this.getScheduledReportInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards completion values to the typed event args.
                this.getScheduledReportInfoCompleted(this, new getScheduledReportInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getScheduledReportInfoInSessionReturn")]
        public JobInfos getScheduledReportInfoInSession(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter) {
            // In this session form the token comes second and userID third, unlike the password
            // form where userID is second; callers switching between forms must reorder their
            // arguments.
            object[] results = this.Invoke("getScheduledReportInfoInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken,
                        userID,
                        viewByFilter});
            // Reads JobInfos from getScheduledReportInfoInSessionReturn.
            return ((JobInfos)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScheduledReportInfoInSession(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter, System.AsyncCallback callback, object asyncState) {
            // Begin form; values keep the session signature order.
            return this.BeginInvoke("getScheduledReportInfoInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken,
                        userID,
                        viewByFilter}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfos EndgetScheduledReportInfoInSession(System.IAsyncResult asyncResult) {
            // Completes the matching Begin call.
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfos)(results[0]));
        }
        
        /// <remarks/>
        public void getScheduledReportInfoInSessionAsync(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter) {
            // Null userState overload.
            this.getScheduledReportInfoInSessionAsync(scheduledJobID, bipSessionToken, userID, viewByFilter, null);
        }
        
        /// <remarks/>
        public void getScheduledReportInfoInSessionAsync(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter, object userState) {
            // Lazy cached delegate.
            if ((this.getScheduledReportInfoInSessionOperationCompleted == null)) {
                this.getScheduledReportInfoInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScheduledReportInfoInSessionOperationCompleted);
            }
            // Queues the session info query with the same argument order.
            this.InvokeAsync("getScheduledReportInfoInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken,
                        userID,
                        viewByFilter}, this.getScheduledReportInfoInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises getScheduledReportInfoInSessionCompleted when subscribed.
        /// </summary>
        private void OngetScheduledReportInfoInSessionOperationCompleted(object arg) {
            if ((this.getScheduledReportInfoInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the completion data through unchanged.
                this.getScheduledReportInfoInSessionCompleted(this, new getScheduledReportInfoInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getScheduledReportHistoryInfoReturn")]
        public JobHistoryInfos getScheduledReportHistoryInfo(string scheduledJobID, string userID, string password, string viewByFilter, bool bDownloadReport) {
            // Five values in signature order; bDownloadReport is written as a literal XML boolean,
            // true or false.
            object[] results = this.Invoke("getScheduledReportHistoryInfo", new object[] {
                        scheduledJobID,
                        userID,
                        password,
                        viewByFilter,
                        bDownloadReport});
            // History entries come back as one JobHistoryInfos object from
            // getScheduledReportHistoryInfoReturn; a missing value reaches the caller as null.
            return ((JobHistoryInfos)(results[0]));
        }
    }
}
