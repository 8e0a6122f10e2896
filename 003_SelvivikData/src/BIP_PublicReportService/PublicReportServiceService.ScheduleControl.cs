namespace Selvivik.Data.BIP_PublicReportService {
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Begin/End form of the operation. The array is positional and must keep the order of the
        /// synchronous method's parameters, because the operation name resolves to that method's
        /// signature for serialization, not to this one.
        /// </summary>
        public System.IAsyncResult BegingetScheduledReportHistoryInfo(string scheduledJobID, string userID, string password, string viewByFilter, bool bDownloadReport, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("getScheduledReportHistoryInfo", new object[] {
                        scheduledJobID,
                        userID,
                        password,
                        viewByFilter,
                        bDownloadReport}, callback, asyncState);
        }

        /// <summary>
        /// Pass only the IAsyncResult returned by the matching Begin call. EndInvoke blocks until
        /// the response has arrived, and it rethrows any transport error or SOAP fault here rather
        /// than in the callback.
        /// </summary>
        public JobHistoryInfos EndgetScheduledReportHistoryInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobHistoryInfos)(results[0]));
        }

        /// <summary>
        /// Convenience overload that passes a null userState, so the completed event carries no
        /// state to tell this call apart from others of the same operation.
        /// </summary>
        public void getScheduledReportHistoryInfoAsync(string scheduledJobID, string userID, string password, string viewByFilter, bool bDownloadReport) {
            this.getScheduledReportHistoryInfoAsync(scheduledJobID, userID, password, viewByFilter, bDownloadReport, null);
        }

        /// <summary>
        /// The callback delegate is created on first use and kept in a field, so later calls reuse
        /// one instance. The completed event is raised through it on the synchronization context
        /// captured when InvokeAsync starts, which is the UI thread when called from one.
        /// </summary>
        public void getScheduledReportHistoryInfoAsync(string scheduledJobID, string userID, string password, string viewByFilter, bool bDownloadReport, object userState) {
            if ((this.getScheduledReportHistoryInfoOperationCompleted == null)) {
                this.getScheduledReportHistoryInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScheduledReportHistoryInfoOperationCompleted);
            }
            // userState is returned unchanged in the event args. It is also the key that
            // CancelAsync takes to cancel this particular call.
            this.InvokeAsync("getScheduledReportHistoryInfo", new object[] {
                        scheduledJobID,
                        userID,
                        password,
                        viewByFilter,
                        bDownloadReport}, this.getScheduledReportHistoryInfoOperationCompleted, userState);
        }

        /// <summary>
        /// If nothing is subscribed to the completed event, the call's result and any error it
        /// raised are dropped without notice.
        /// </summary>
        private void OngetScheduledReportHistoryInfoOperationCompleted(object arg) {
            if ((this.getScheduledReportHistoryInfoCompleted != null)) {
                // The base class passes an InvokeCompletedEventArgs to this callback, which is why
                // the cast is made without a check.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error, Cancelled and UserState are forwarded as they arrive. Handlers should
                // look at Error and Cancelled before they use the result.
                this.getScheduledReportHistoryInfoCompleted(this, new getScheduledReportHistoryInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Document/literal with wrapped parameters: the arguments travel as child elements of one
        /// wrapper element named after the operation, in the request namespace given here, and the
        /// empty first argument sends an empty SOAPAction header. The namespaces and the return
        /// element name must match what the server emits, or the response cannot be read.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getScheduledReportHistoryInfoInSessionReturn")]
        public JobHistoryInfos getScheduledReportHistoryInfoInSession(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter, bool bDownloadReport) {
            // The string passed to Invoke must equal the name of the method that carries the
            // attribute above. The base class finds the SOAP metadata (namespaces, wrapper and
            // return element names) by that name, so renaming one without the other makes every
            // call fail before anything is sent.
            object[] results = this.Invoke("getScheduledReportHistoryInfoInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken,
                        userID,
                        viewByFilter,
                        bDownloadReport});
            // A wrapped response with one return element yields a one-item array, so the value
            // sits at index 0. A SOAP fault is thrown by Invoke, so this cast is never reached on
            // failure.
            return ((JobHistoryInfos)(results[0]));
        }
        
        /// <summary>
        /// The order here is job ID, session token, user ID. In the non-session variant the user ID
        /// comes second and the password third, so reusing one array layout for the other would
        /// swap values without any error from the compiler.
        /// </summary>
        public System.IAsyncResult BegingetScheduledReportHistoryInfoInSession(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter, bool bDownloadReport, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("getScheduledReportHistoryInfoInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken,
                        userID,
                        viewByFilter,
                        bDownloadReport}, callback, asyncState);
        }
        
        /// <summary>
        /// Same rule as the other End methods: use the IAsyncResult from
        /// BegingetScheduledReportHistoryInfoInSession, and expect faults to be rethrown here.
        /// </summary>
        public JobHistoryInfos EndgetScheduledReportHistoryInfoInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobHistoryInfos)(results[0]));
        }
        
        public void getScheduledReportHistoryInfoInSessionAsync(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter, bool bDownloadReport) {
            this.getScheduledReportHistoryInfoInSessionAsync(scheduledJobID, bipSessionToken, userID, viewByFilter, bDownloadReport, null);
        }
        
        /// <summary>
        /// Each operation keeps its own delegate field and raises its own event. A completion of
        /// this session call never reaches subscribers of the non-session
        /// getScheduledReportHistoryInfoCompleted.
        /// </summary>
        public void getScheduledReportHistoryInfoInSessionAsync(string scheduledJobID, string bipSessionToken, string userID, string viewByFilter, bool bDownloadReport, object userState) {
            if ((this.getScheduledReportHistoryInfoInSessionOperationCompleted == null)) {
                this.getScheduledReportHistoryInfoInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScheduledReportHistoryInfoInSessionOperationCompleted);
            }
            this.InvokeAsync("getScheduledReportHistoryInfoInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken,
                        userID,
                        viewByFilter,
                        bDownloadReport}, this.getScheduledReportHistoryInfoInSessionOperationCompleted, userState);
        }
        
        private void OngetScheduledReportHistoryInfoInSessionOperationCompleted(object arg) {
            if ((this.getScheduledReportHistoryInfoInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getScheduledReportHistoryInfoInSessionCompleted(this, new getScheduledReportHistoryInfoInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The return element name must match the server's response element exactly. The bool is
        /// read from that element and from nothing else.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("suspendScheduledReportReturn")]
        public bool suspendScheduledReport(string scheduledJobID, string userID, string password) {
            // This is the credential form: the user ID and password go in every request, in that
            // order after the job ID.
            object[] results = this.Invoke("suspendScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginsuspendScheduledReport(string scheduledJobID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("suspendScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// A false result is an answer from the server and is different from a failed call. A
        /// failed call surfaces as an exception from EndInvoke instead.
        /// </summary>
        public bool EndsuspendScheduledReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void suspendScheduledReportAsync(string scheduledJobID, string userID, string password) {
            this.suspendScheduledReportAsync(scheduledJobID, userID, password, null);
        }
        
        /// <summary>
        /// All overlapping suspend calls share one delegate and one event. The only way to tell
        /// their completions apart is the userState given here.
        /// </summary>
        public void suspendScheduledReportAsync(string scheduledJobID, string userID, string password, object userState) {
            if ((this.suspendScheduledReportOperationCompleted == null)) {
                this.suspendScheduledReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsuspendScheduledReportOperationCompleted);
            }
            this.InvokeAsync("suspendScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password}, this.suspendScheduledReportOperationCompleted, userState);
        }
        
        private void OnsuspendScheduledReportOperationCompleted(object arg) {
            if ((this.suspendScheduledReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.suspendScheduledReportCompleted(this, new suspendScheduledReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The session form takes just the job ID and the token. No user ID or password is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("suspendScheduledReportInSessionReturn")]
        public bool suspendScheduledReportInSession(string scheduledJobID, string bipSessionToken) {
            // The token goes second, directly after the job ID, which matches the other schedule
            // operations in session form.
            object[] results = this.Invoke("suspendScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginsuspendScheduledReportInSession(string scheduledJobID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("suspendScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndsuspendScheduledReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void suspendScheduledReportInSessionAsync(string scheduledJobID, string bipSessionToken) {
            this.suspendScheduledReportInSessionAsync(scheduledJobID, bipSessionToken, null);
        }
        
        public void suspendScheduledReportInSessionAsync(string scheduledJobID, string bipSessionToken, object userState) {
            // The null check keeps a single delegate instance even when many suspend calls are
            // started in a row.
            if ((this.suspendScheduledReportInSessionOperationCompleted == null)) {
                this.suspendScheduledReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsuspendScheduledReportInSessionOperationCompleted);
            }
            this.InvokeAsync("suspendScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, this.suspendScheduledReportInSessionOperationCompleted, userState);
        }
        
        private void OnsuspendScheduledReportInSessionOperationCompleted(object arg) {
            if ((this.suspendScheduledReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.suspendScheduledReportInSessionCompleted(this, new suspendScheduledReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Resume mirrors suspend: same parameters, same namespaces, and a bool read from its own
        /// return element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("resumeScheduledReportReturn")]
        public bool resumeScheduledReport(string scheduledJobID, string userID, string password) {
            object[] results = this.Invoke("resumeScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginresumeScheduledReport(string scheduledJobID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("resumeScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// As with the other End methods, a false value comes back from the server, while faults
        /// and transport errors are thrown here.
        /// </summary>
        public bool EndresumeScheduledReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void resumeScheduledReportAsync(string scheduledJobID, string userID, string password) {
            this.resumeScheduledReportAsync(scheduledJobID, userID, password, null);
        }
        
        public void resumeScheduledReportAsync(string scheduledJobID, string userID, string password, object userState) {
            if ((this.resumeScheduledReportOperationCompleted == null)) {
                this.resumeScheduledReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnresumeScheduledReportOperationCompleted);
            }
            this.InvokeAsync("resumeScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password}, this.resumeScheduledReportOperationCompleted, userState);
        }
        
        private void OnresumeScheduledReportOperationCompleted(object arg) {
            if ((this.resumeScheduledReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.resumeScheduledReportCompleted(this, new resumeScheduledReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("resumeScheduledReportInSessionReturn")]
        public bool resumeScheduledReportInSession(string scheduledJobID, string bipSessionToken) {
            object[] results = this.Invoke("resumeScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginresumeScheduledReportInSession(string scheduledJobID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("resumeScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndresumeScheduledReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void resumeScheduledReportInSessionAsync(string scheduledJobID, string bipSessionToken) {
            this.resumeScheduledReportInSessionAsync(scheduledJobID, bipSessionToken, null);
        }
        
        /// <summary>
        /// Completion is raised through resumeScheduledReportInSessionCompleted, separate from the
        /// credential variant's event.
        /// </summary>
        public void resumeScheduledReportInSessionAsync(string scheduledJobID, string bipSessionToken, object userState) {
            if ((this.resumeScheduledReportInSessionOperationCompleted == null)) {
                this.resumeScheduledReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnresumeScheduledReportInSessionOperationCompleted);
            }
            this.InvokeAsync("resumeScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, this.resumeScheduledReportInSessionOperationCompleted, userState);
        }
        
        private void OnresumeScheduledReportInSessionOperationCompleted(object arg) {
            if ((this.resumeScheduledReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.resumeScheduledReportInSessionCompleted(this, new resumeScheduledReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Delete uses the same three-argument credential layout as suspend and resume. Only the
        /// operation name and the return element differ.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteScheduledReportReturn")]
        public bool deleteScheduledReport(string scheduledJobID, string userID, string password) {
            object[] results = this.Invoke("deleteScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegindeleteScheduledReport(string scheduledJobID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("deleteScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EnddeleteScheduledReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void deleteScheduledReportAsync(string scheduledJobID, string userID, string password) {
            this.deleteScheduledReportAsync(scheduledJobID, userID, password, null);
        }
        
        public void deleteScheduledReportAsync(string scheduledJobID, string userID, string password, object userState) {
            if ((this.deleteScheduledReportOperationCompleted == null)) {
                this.deleteScheduledReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteScheduledReportOperationCompleted);
            }
            // The operation name string here must stay identical to the synchronous method's name,
            // just as it must for Invoke.
            this.InvokeAsync("deleteScheduledReport", new object[] {
                        scheduledJobID,
                        userID,
                        password}, this.deleteScheduledReportOperationCompleted, userState);
        }
        
        private void OndeleteScheduledReportOperationCompleted(object arg) {
            if ((this.deleteScheduledReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteScheduledReportCompleted(this, new deleteScheduledReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The session form of delete takes the job ID and the token, in that order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteScheduledReportInSessionReturn")]
        public bool deleteScheduledReportInSession(string scheduledJobID, string bipSessionToken) {
            object[] results = this.Invoke("deleteScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegindeleteScheduledReportInSession(string scheduledJobID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("deleteScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnddeleteScheduledReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void deleteScheduledReportInSessionAsync(string scheduledJobID, string bipSessionToken) {
            this.deleteScheduledReportInSessionAsync(scheduledJobID, bipSessionToken, null);
        }
        
        public void deleteScheduledReportInSessionAsync(string scheduledJobID, string bipSessionToken, object userState) {
            if ((this.deleteScheduledReportInSessionOperationCompleted == null)) {
                this.deleteScheduledReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteScheduledReportInSessionOperationCompleted);
            }
            this.InvokeAsync("deleteScheduledReportInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, this.deleteScheduledReportInSessionOperationCompleted, userState);
        }
        
        private void OndeleteScheduledReportInSessionOperationCompleted(object arg) {
            if ((this.deleteScheduledReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteScheduledReportInSessionCompleted(this, new deleteScheduledReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This operation is separate from deleteScheduledReport, with its own return element and
        /// its own completion event.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteScheduledReportHistoryReturn")]
        public bool deleteScheduledReportHistory(string scheduledJobID, string userID, string password) {
            object[] results = this.Invoke("deleteScheduledReportHistory", new object[] {
                        scheduledJobID,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegindeleteScheduledReportHistory(string scheduledJobID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("deleteScheduledReportHistory", new object[] {
                        scheduledJobID,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EnddeleteScheduledReportHistory(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void deleteScheduledReportHistoryAsync(string scheduledJobID, string userID, string password) {
            this.deleteScheduledReportHistoryAsync(scheduledJobID, userID, password, null);
        }
        
        public void deleteScheduledReportHistoryAsync(string scheduledJobID, string userID, string password, object userState) {
            if ((this.deleteScheduledReportHistoryOperationCompleted == null)) {
                this.deleteScheduledReportHistoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteScheduledReportHistoryOperationCompleted);
            }
            this.InvokeAsync("deleteScheduledReportHistory", new object[] {
                        scheduledJobID,
                        userID,
                        password}, this.deleteScheduledReportHistoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// If no handler is attached, the outcome of the history delete, including any fault, is
        /// never seen by the caller.
        /// </summary>
        private void OndeleteScheduledReportHistoryOperationCompleted(object arg) {
            if ((this.deleteScheduledReportHistoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteScheduledReportHistoryCompleted(this, new deleteScheduledReportHistoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session form of the history delete: two arguments, with the job ID before the token.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteScheduledReportHistoryInSessionReturn")]
        public bool deleteScheduledReportHistoryInSession(string scheduledJobID, string bipSessionToken) {
            object[] results = this.Invoke("deleteScheduledReportHistoryInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegindeleteScheduledReportHistoryInSession(string scheduledJobID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("deleteScheduledReportHistoryInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnddeleteScheduledReportHistoryInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void deleteScheduledReportHistoryInSessionAsync(string scheduledJobID, string bipSessionToken) {
            this.deleteScheduledReportHistoryInSessionAsync(scheduledJobID, bipSessionToken, null);
        }
        
        public void deleteScheduledReportHistoryInSessionAsync(string scheduledJobID, string bipSessionToken, object userState) {
            if ((this.deleteScheduledReportHistoryInSessionOperationCompleted == null)) {
                this.deleteScheduledReportHistoryInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteScheduledReportHistoryInSessionOperationCompleted);
            }
            this.InvokeAsync("deleteScheduledReportHistoryInSession", new object[] {
                        scheduledJobID,
                        bipSessionToken}, this.deleteScheduledReportHistoryInSessionOperationCompleted, userState);
        }
        
        private void OndeleteScheduledReportHistoryInSessionOperationCompleted(object arg) {
            if ((this.deleteScheduledReportHistoryInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteScheduledReportHistoryInSessionCompleted(this, new deleteScheduledReportHistoryInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Both byte arrays are marked base64Binary, so they are sent as base64 text at four
        /// characters per three bytes. For example, a 300,000-byte template adds 400,000 characters
        /// to the request body, before the XLIFF data is counted.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportInSessionReturn")]
        public string createReportInSession(string reportName, string folderAbsolutePathURL, string templateFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string XLIFFFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XLIFFData, bool updateFlag, string bipSessionToken) {
            // Eight values in exactly this order. Here the session token comes last, unlike the
            // schedule operations where it follows the job ID.
            object[] results = this.Invoke("createReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken});
            // The string is taken as returned from the createReportInSessionReturn element, with
            // no parsing on the client side.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The Begin and Async overloads carry no base64 attribute of their own. The arrays are
        /// still base64-encoded, because the operation name resolves to createReportInSession and
        /// its parameter attributes.
        /// </summary>
        public System.IAsyncResult BegincreateReportInSession(string reportName, string folderAbsolutePathURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("createReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EndcreateReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createReportInSessionAsync(string reportName, string folderAbsolutePathURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken) {
            this.createReportInSessionAsync(reportName, folderAbsolutePathURL, templateFileName, templateData, XLIFFFileName, XLIFFData, updateFlag, bipSessionToken, null);
        }
        
        /// <summary>
        /// The large byte arrays are held by the pending call until the request has been written,
        /// which happens after this method returns.
        /// </summary>
        public void createReportInSessionAsync(string reportName, string folderAbsolutePathURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken, object userState) {
            if ((this.createReportInSessionOperationCompleted == null)) {
                this.createReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportInSessionOperationCompleted);
            }
            this.InvokeAsync("createReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken}, this.createReportInSessionOperationCompleted, userState);
        }
        
        private void OncreateReportInSessionOperationCompleted(object arg) {
            if ((this.createReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportInSessionCompleted(this, new createReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The ReportDefinition argument is serialized by XmlSerializer into the request body, so
        /// only the members that serializer can handle travel to the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateReportDefinitionReturn")]
        public bool updateReportDefinition(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password) {
            // Path, definition, user ID and password, in this order. The definition is the second
            // element of the wrapper.
            object[] results = this.Invoke("updateReportDefinition", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateReportDefinition(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("updateReportDefinition", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateReportDefinition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateReportDefinitionAsync(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password) {
            this.updateReportDefinitionAsync(reportAbsPath, newReportDefn, userID, password, null);
        }
        
        /// <summary>
        /// As with the other operations, a single cached delegate serves every overlapping call,
        /// and userState is what tells them apart.
        /// </summary>
        public void updateReportDefinitionAsync(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password, object userState) {
            if ((this.updateReportDefinitionOperationCompleted == null)) {
                this.updateReportDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateReportDefinitionOperationCompleted);
            }
            this.InvokeAsync("updateReportDefinition", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        userID,
                        password}, this.updateReportDefinitionOperationCompleted, userState);
        }
        
        private void OnupdateReportDefinitionOperationCompleted(object arg) {
            if ((this.updateReportDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateReportDefinitionCompleted(this, new updateReportDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The object path is sent as given. Credentials follow it in the same order as in the
        /// schedule operations.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeObjectFromCacheReturn")]
        public bool removeObjectFromCache(string objectPath, string userID, string password) {
            object[] results = this.Invoke("removeObjectFromCache", new object[] {
                        objectPath,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginremoveObjectFromCache(string objectPath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("removeObjectFromCache", new object[] {
                        objectPath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndremoveObjectFromCache(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void removeObjectFromCacheAsync(string objectPath, string userID, string password) {
            this.removeObjectFromCacheAsync(objectPath, userID, password, null);
        }
        
        public void removeObjectFromCacheAsync(string objectPath, string userID, string password, object userState) {
            if ((this.removeObjectFromCacheOperationCompleted == null)) {
                this.removeObjectFromCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveObjectFromCacheOperationCompleted);
            }
            this.InvokeAsync("removeObjectFromCache", new object[] {
                        objectPath,
                        userID,
                        password}, this.removeObjectFromCacheOperationCompleted, userState);
        }
        
        /// <summary>
        /// Results of cache removal reach callers only through removeObjectFromCacheCompleted, and
        /// only when a handler is attached.
        /// </summary>
        private void OnremoveObjectFromCacheOperationCompleted(object arg) {
            if ((this.removeObjectFromCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeObjectFromCacheCompleted(this, new removeObjectFromCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session form of the definition update: the token replaces the user ID and password and
        /// comes last, after the definition.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateReportDefinitionInSessionReturn")]
        public bool updateReportDefinitionInSession(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken) {
            object[] results = this.Invoke("updateReportDefinitionInSession", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The array must follow the synchronous method's order of path, definition, token. The
        /// Begin call resolves its metadata from that method by name.
        /// </summary>
        public System.IAsyncResult BeginupdateReportDefinitionInSession(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return base.BeginInvoke("updateReportDefinitionInSession", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        bipSessionToken}, callback, asyncState);
        }
    }
}
