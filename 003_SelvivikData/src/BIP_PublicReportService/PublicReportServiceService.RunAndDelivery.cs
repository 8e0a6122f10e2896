/*
 * Exposes a report service's SOAP operations as client methods, each offered in up to four calling
 * styles that follow the same path. The blocking style sends the named operation through Invoke
 * and casts the first result. The Begin/End pair wraps BeginInvoke and EndInvoke. The event-based
 * ...Async style reports completion through a matching ...Completed event. Most operations come in
 * two forms: one passes a user ID and password with every request, and an InSession form passes a
 * session token instead. Each ...Async method creates its SendOrPostCallback field on first use
 * and reuses it afterwards, and each completion method repackages the library's
 * InvokeCompletedEventArgs into an operation-specific event-args type.
 */
namespace Selvivik.Data.BIP_PublicReportService {
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public void getBIPHTTPSessionIntervalAsync(object userState) {
            // The callback delegate is built only on the first call and kept in its field, so
            // every later call reuses the same delegate instead of allocating a new one.
            if ((this.getBIPHTTPSessionIntervalOperationCompleted == null)) {
                this.getBIPHTTPSessionIntervalOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetBIPHTTPSessionIntervalOperationCompleted);
            }
            // An empty argument array is sent because this operation takes no parameters.
            // InvokeAsync returns at once and the outcome arrives later through
            // OngetBIPHTTPSessionIntervalOperationCompleted. The userState given here is the value
            // CancelAsync takes to cancel this particular call.
            this.InvokeAsync("getBIPHTTPSessionInterval", new object[0], this.getBIPHTTPSessionIntervalOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs on the context captured when the call started. If no handler is attached to getBIPHTTPSessionIntervalCompleted,
        /// the outcome is dropped without notice, including any error or cancellation.
        /// </summary>
        private void OngetBIPHTTPSessionIntervalOperationCompleted(object arg) {
            if ((this.getBIPHTTPSessionIntervalCompleted != null)) {
                // The cast holds because InvokeAsync passes its callback an
                // InvokeCompletedEventArgs. Its Results array holds the return value at index 0,
                // and Error holds any exception from the transport or from a SOAP fault response.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers receive this proxy as sender, with Results, Error, Cancelled and
                // UserState copied into the typed event args, so a handler can match the UserState
                // it passed when starting the call.
                this.getBIPHTTPSessionIntervalCompleted(this, new getBIPHTTPSessionIntervalCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("runReportReturn")]
        public ReportResponse runReport(ReportRequest reportRequest, string userID, string password) {
            // Invoke blocks until the response arrives. The array order must match the method's
            // parameter order, because the serializer writes the values in that order inside the
            // wrapped runReport request element. A SOAP fault or a transport failure surfaces here
            // as an exception, not as a return value.
            object[] results = this.Invoke("runReport", new object[] {
                        reportRequest,
                        userID,
                        password});
            // Index 0 holds the operation's return value, read from the runReportReturn element. A
            // reference cast lets null through, so an empty response yields null here rather than
            // an exception.
            return ((ReportResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginrunReport(ReportRequest reportRequest, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Returns immediately with an IAsyncResult. The callback runs when the response has
            // arrived, and that same IAsyncResult must be passed to EndrunReport to collect the
            // report or the error.
            return this.BeginInvoke("runReport", new object[] {
                        reportRequest,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ReportResponse EndrunReport(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the call is still running and rethrows any failure of the request
            // started by BeginrunReport, so errors appear here rather than in Begin.
            object[] results = this.EndInvoke(asyncResult);
            // Same extraction as the blocking runReport: the first element of the results array,
            // cast to ReportResponse.
            return ((ReportResponse)(results[0]));
        }

        /// <summary>
        /// Forwards with a null userState, so handlers of runReportCompleted cannot tell this call
        /// apart from other calls started through this overload.
        /// </summary>
        public void runReportAsync(ReportRequest reportRequest, string userID, string password) {
            this.runReportAsync(reportRequest, userID, password, null);
        }
        

        public void runReportAsync(ReportRequest reportRequest, string userID, string password, object userState) {
            // The completion delegate is created once and reused for every later runReportAsync
            // call on this instance.
            if ((this.runReportOperationCompleted == null)) {
                this.runReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrunReportOperationCompleted);
            }
            // The arguments go out in the same order as for the blocking runReport. The report
            // arrives through OnrunReportOperationCompleted on the context captured here, not as a
            // return value.
            this.InvokeAsync("runReport", new object[] {
                        reportRequest,
                        userID,
                        password}, this.runReportOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges the library's completion notification to the runReportCompleted event. It is the
        /// only path by which results of runReportAsync reach callers.
        /// </summary>
        private void OnrunReportOperationCompleted(object arg) {
            // If no handler is attached to runReportCompleted, the report result and any error are discarded.
            if ((this.runReportCompleted != null)) {
                // The argument posted back by InvokeAsync is always an InvokeCompletedEventArgs,
                // which carries the raw results array and the error and cancellation flags.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The response array is passed on unconverted. Turning index 0 into a
                // ReportResponse is left to runReportCompletedEventArgs.
                this.runReportCompleted(this, new runReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("runReportInSessionReturn")]
        public ReportResponse runReportInSession(ReportRequest reportRequest, string bipSessionToken) {
            // Same operation shape as runReport, but a session token takes the place of the user
            // ID and password, so the request has two parts instead of three.
            object[] results = this.Invoke("runReportInSession", new object[] {
                        reportRequest,
                        bipSessionToken});
            // The ReportResponse comes from the runReportInSessionReturn element. A response
            // without that value gives null.
            return ((ReportResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginrunReportInSession(ReportRequest reportRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Starts the session-token form without blocking. The IAsyncResult returned must be
            // handed to EndrunReportInSession.
            return this.BeginInvoke("runReportInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public ReportResponse EndrunReportInSession(System.IAsyncResult asyncResult) {
            // Blocks until the call started by BeginrunReportInSession finishes, then rethrows any
            // transport or SOAP error from it.
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportResponse)(results[0]));
        }

        /// <summary>
        /// Uses a null userState, leaving no per-call value for completion handlers to match on.
        /// </summary>
        public void runReportInSessionAsync(ReportRequest reportRequest, string bipSessionToken) {
            this.runReportInSessionAsync(reportRequest, bipSessionToken, null);
        }
        
        public void runReportInSessionAsync(ReportRequest reportRequest, string bipSessionToken, object userState) {
            // The callback for runReportInSession is allocated lazily and cached, in the same way
            // as the other ...Async methods.
            if ((this.runReportInSessionOperationCompleted == null)) {
                this.runReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrunReportInSessionOperationCompleted);
            }
            // Queues the two-part request. The outcome is delivered by
            // OnrunReportInSessionOperationCompleted, which raises runReportInSessionCompleted.
            this.InvokeAsync("runReportInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, this.runReportInSessionOperationCompleted, userState);
        }
        
        private void OnrunReportInSessionOperationCompleted(object arg) {
            // If no handler is attached to runReportInSessionCompleted, the outcome is dropped silently.
            if ((this.runReportInSessionCompleted != null)) {
                // Reads the completion data that InvokeAsync delivers for this call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args keep the raw Results array, so a cancelled or failed call still
                // reaches the handler, with Error or Cancelled set.
                this.runReportInSessionCompleted(this, new runReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportDefinitionReturn")]
        public ReportDefinition getReportDefinition(string reportAbsolutePath, string userID, string password) {
            // Sends the report path with the credentials. Their order in the array fixes their
            // order in the wrapped getReportDefinition request.
            object[] results = this.Invoke("getReportDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            // Returns the ReportDefinition taken from getReportDefinitionReturn, or null when the
            // response carries no value.
            return ((ReportDefinition)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetReportDefinition(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Non-blocking form of getReportDefinition. The callback fires on completion, and
            // EndgetReportDefinition then retrieves the definition.
            return this.BeginInvoke("getReportDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ReportDefinition EndgetReportDefinition(System.IAsyncResult asyncResult) {
            // Any exception raised while the request ran is rethrown here, at the End call.
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDefinition)(results[0]));
        }

        /// <summary>
        /// Overload with no userState; it passes null on to the four-argument form.
        /// </summary>
        public void getReportDefinitionAsync(string reportAbsolutePath, string userID, string password) {
            this.getReportDefinitionAsync(reportAbsolutePath, userID, password, null);
        }
        
        public void getReportDefinitionAsync(string reportAbsolutePath, string userID, string password, object userState) {
            // Lazy creation of the completion delegate, reused by every getReportDefinitionAsync
            // call on this instance.
            if ((this.getReportDefinitionOperationCompleted == null)) {
                this.getReportDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportDefinitionOperationCompleted);
            }
            // Sends path, user ID and password in that order; the definition is later delivered
            // through getReportDefinitionCompleted.
            this.InvokeAsync("getReportDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.getReportDefinitionOperationCompleted, userState);
        }
        
        private void OngetReportDefinitionOperationCompleted(object arg) {
            // If no handler is attached to getReportDefinitionCompleted, the definition and any error are discarded.
            if ((this.getReportDefinitionCompleted != null)) {
                // Casts the posted argument to the library's completion args, as every completion
                // method here does.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome for getReportDefinitionCompleted handlers, keeping the
                // caller's UserState.
                this.getReportDefinitionCompleted(this, new getReportDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportDefinitionInSessionReturn")]
        public ReportDefinition getReportDefinitionInSession(string reportAbsolutePath, string bipSessionToken) {
            // Session-token variant: the report path plus the token, in that order.
            object[] results = this.Invoke("getReportDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            // First result cast to ReportDefinition, as in getReportDefinition.
            return ((ReportDefinition)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetReportDefinitionInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begins the token-based request. The IAsyncResult is needed by
            // EndgetReportDefinitionInSession.
            return this.BeginInvoke("getReportDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public ReportDefinition EndgetReportDefinitionInSession(System.IAsyncResult asyncResult) {
            // Completes the call begun by BegingetReportDefinitionInSession and rethrows any error
            // from it.
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDefinition)(results[0]));
        }

        public void getReportDefinitionInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            // Forwards with a null userState.
            this.getReportDefinitionInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        public void getReportDefinitionInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            // Callback cached on first use.
            if ((this.getReportDefinitionInSessionOperationCompleted == null)) {
                this.getReportDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportDefinitionInSessionOperationCompleted);
            }
            // Queues the request; the outcome goes to
            // OngetReportDefinitionInSessionOperationCompleted.
            this.InvokeAsync("getReportDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.getReportDefinitionInSessionOperationCompleted, userState);
        }
        
        private void OngetReportDefinitionInSessionOperationCompleted(object arg) {
            // If no handler is attached to getReportDefinitionInSessionCompleted, the outcome is dropped silently.
            if ((this.getReportDefinitionInSessionCompleted != null)) {
                // Completion data for getReportDefinitionInSession, delivered on the context
                // captured when the call started.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getReportDefinitionInSessionCompleted with this proxy as sender.
                this.getReportDefinitionInSessionCompleted(this, new getReportDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportParametersInSessionReturn")]
        public ParamNameValues getReportParametersInSession(ReportRequest reportRequest, string bipSessionToken) {
            // Only a session-token form of this operation exists in this class. It takes a whole
            // ReportRequest, not a path, and returns the parameter names and values.
            object[] results = this.Invoke("getReportParametersInSession", new object[] {
                        reportRequest,
                        bipSessionToken});
            // Index 0 is cast to ParamNameValues, the response's
            // getReportParametersInSessionReturn element.
            return ((ParamNameValues)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetReportParametersInSession(ReportRequest reportRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Starts the parameter query without blocking; finish it with
            // EndgetReportParametersInSession.
            return this.BeginInvoke("getReportParametersInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public ParamNameValues EndgetReportParametersInSession(System.IAsyncResult asyncResult) {
            // Waits for and returns the outcome of the matching Begin call, rethrowing its error
            // if it failed.
            object[] results = this.EndInvoke(asyncResult);
            return ((ParamNameValues)(results[0]));
        }

        public void getReportParametersInSessionAsync(ReportRequest reportRequest, string bipSessionToken) {
            // Delegates with a null userState.
            this.getReportParametersInSessionAsync(reportRequest, bipSessionToken, null);
        }
        
        public void getReportParametersInSessionAsync(ReportRequest reportRequest, string bipSessionToken, object userState) {
            // Completion delegate built once and then reused.
            if ((this.getReportParametersInSessionOperationCompleted == null)) {
                this.getReportParametersInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportParametersInSessionOperationCompleted);
            }
            // Queues the request; parameters come back through
            // getReportParametersInSessionCompleted.
            this.InvokeAsync("getReportParametersInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, this.getReportParametersInSessionOperationCompleted, userState);
        }
        
        private void OngetReportParametersInSessionOperationCompleted(object arg) {
            // If no handler is attached to getReportParametersInSessionCompleted, the parameters and any error are discarded.
            if ((this.getReportParametersInSessionCompleted != null)) {
                // Reads the posted completion data.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers receive the raw results together with the error and cancellation state.
                this.getReportParametersInSessionCompleted(this, new getReportParametersInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateParametersReturn")]
        public ParamNameValue[] getTemplateParameters(string reportAbsolutePath, string templateID, string userID, string password) {
            // Four parts go out in this order: report path, template ID, user ID, password.
            // Reordering the array would put values into the wrong request elements.
            object[] results = this.Invoke("getTemplateParameters", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password});
            // The return is an array of ParamNameValue, not the ParamNameValues wrapper that
            // getReportParametersInSession returns.
            return ((ParamNameValue[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetTemplateParameters(string reportAbsolutePath, string templateID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begin form of getTemplateParameters, with the same four request parts followed by
            // the callback and state.
            return this.BeginInvoke("getTemplateParameters", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ParamNameValue[] EndgetTemplateParameters(System.IAsyncResult asyncResult) {
            // EndInvoke rethrows any failure of the matching BegingetTemplateParameters call.
            object[] results = this.EndInvoke(asyncResult);
            // Cast to ParamNameValue[]. A response with no array value gives null, not an empty
            // array.
            return ((ParamNameValue[])(results[0]));
        }

        public void getTemplateParametersAsync(string reportAbsolutePath, string templateID, string userID, string password) {
            // Forwards with a null userState.
            this.getTemplateParametersAsync(reportAbsolutePath, templateID, userID, password, null);
        }
        
        public void getTemplateParametersAsync(string reportAbsolutePath, string templateID, string userID, string password, object userState) {
            // Lazy, cached creation of the completion callback.
            if ((this.getTemplateParametersOperationCompleted == null)) {
                this.getTemplateParametersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateParametersOperationCompleted);
            }
            // Same four-part order as the blocking call; the outcome goes to
            // OngetTemplateParametersOperationCompleted.
            this.InvokeAsync("getTemplateParameters", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, this.getTemplateParametersOperationCompleted, userState);
        }
        
        private void OngetTemplateParametersOperationCompleted(object arg) {
            // If no handler is attached to getTemplateParametersCompleted, the outcome is dropped silently.
            if ((this.getTemplateParametersCompleted != null)) {
                // Completion args from InvokeAsync, carrying results, error and cancellation
                // state.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getTemplateParametersCompleted with the untouched results array.
                this.getTemplateParametersCompleted(this, new getTemplateParametersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateParametersInSessionReturn")]
        public ParamNameValue[] getTemplateParametersInSession(string reportAbsolutePath, string templateID, string bipSessionToken) {
            // Token form: report path, template ID and session token, in that order.
            object[] results = this.Invoke("getTemplateParametersInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken});
            // Same array cast as getTemplateParameters.
            return ((ParamNameValue[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetTemplateParametersInSession(string reportAbsolutePath, string templateID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Starts the token-based template query; EndgetTemplateParametersInSession collects
            // its result.
            return this.BeginInvoke("getTemplateParametersInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public ParamNameValue[] EndgetTemplateParametersInSession(System.IAsyncResult asyncResult) {
            // Rethrows any error of the matching Begin call.
            object[] results = this.EndInvoke(asyncResult);
            return ((ParamNameValue[])(results[0]));
        }

        public void getTemplateParametersInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken) {
            // Passes null as userState.
            this.getTemplateParametersInSessionAsync(reportAbsolutePath, templateID, bipSessionToken, null);
        }
        
        public void getTemplateParametersInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken, object userState) {
            // Callback cached after first use.
            if ((this.getTemplateParametersInSessionOperationCompleted == null)) {
                this.getTemplateParametersInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateParametersInSessionOperationCompleted);
            }
            // Queues the three-part request for asynchronous completion.
            this.InvokeAsync("getTemplateParametersInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, this.getTemplateParametersInSessionOperationCompleted, userState);
        }
        
        private void OngetTemplateParametersInSessionOperationCompleted(object arg) {
            // If no handler is attached to getTemplateParametersInSessionCompleted, the outcome is dropped silently.
            if ((this.getTemplateParametersInSessionCompleted != null)) {
                // Casts the posted completion data.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the outcome to getTemplateParametersInSessionCompleted handlers.
                this.getTemplateParametersInSessionCompleted(this, new getTemplateParametersInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getFolderContentsReturn")]
        public CatalogContents getFolderContents(string folderAbsolutePath, string userID, string password) {
            // Lists a catalog folder; the folder path precedes the credentials in the wrapped
            // request.
            object[] results = this.Invoke("getFolderContents", new object[] {
                        folderAbsolutePath,
                        userID,
                        password});
            // The CatalogContents comes from getFolderContentsReturn, or is null if the response
            // has no value.
            return ((CatalogContents)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetFolderContents(string folderAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begin form of getFolderContents.
            return this.BeginInvoke("getFolderContents", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public CatalogContents EndgetFolderContents(System.IAsyncResult asyncResult) {
            // Rethrows failures from the matching BegingetFolderContents call.
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogContents)(results[0]));
        }

        public void getFolderContentsAsync(string folderAbsolutePath, string userID, string password) {
            // Forwards with a null userState.
            this.getFolderContentsAsync(folderAbsolutePath, userID, password, null);
        }
        
        public void getFolderContentsAsync(string folderAbsolutePath, string userID, string password, object userState) {
            // Completion delegate allocated once.
            if ((this.getFolderContentsOperationCompleted == null)) {
                this.getFolderContentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFolderContentsOperationCompleted);
            }
            // The folder listing arrives later through getFolderContentsCompleted.
            this.InvokeAsync("getFolderContents", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, this.getFolderContentsOperationCompleted, userState);
        }
        
        private void OngetFolderContentsOperationCompleted(object arg) {
            // If no handler is attached to getFolderContentsCompleted, the folder contents and any error are discarded.
            if ((this.getFolderContentsCompleted != null)) {
                // Completion data as posted by InvokeAsync.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getFolderContentsCompleted, keeping the caller's UserState.
                this.getFolderContentsCompleted(this, new getFolderContentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getFolderContentsInSessionReturn")]
        public CatalogContents getFolderContentsInSession(string folderAbsolutePath, string bipSessionToken) {
            // Token form of the folder listing: folder path, then session token.
            object[] results = this.Invoke("getFolderContentsInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken});
            // First result cast to CatalogContents.
            return ((CatalogContents)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetFolderContentsInSession(string folderAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Starts the token-based folder listing.
            return this.BeginInvoke("getFolderContentsInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public CatalogContents EndgetFolderContentsInSession(System.IAsyncResult asyncResult) {
            // Completes it and rethrows any error.
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogContents)(results[0]));
        }

        public void getFolderContentsInSessionAsync(string folderAbsolutePath, string bipSessionToken) {
            // Forwards with a null userState.
            this.getFolderContentsInSessionAsync(folderAbsolutePath, bipSessionToken, null);
        }
        
        public void getFolderContentsInSessionAsync(string folderAbsolutePath, string bipSessionToken, object userState) {
            // Callback cached on first use.
            if ((this.getFolderContentsInSessionOperationCompleted == null)) {
                this.getFolderContentsInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFolderContentsInSessionOperationCompleted);
            }
            // Queues the request; the outcome goes to
            // OngetFolderContentsInSessionOperationCompleted.
            this.InvokeAsync("getFolderContentsInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, this.getFolderContentsInSessionOperationCompleted, userState);
        }
        
        private void OngetFolderContentsInSessionOperationCompleted(object arg) {
            // If no handler is attached to getFolderContentsInSessionCompleted, the outcome is dropped silently.
            if ((this.getFolderContentsInSessionCompleted != null)) {
                // Reads the completion args.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getFolderContentsInSessionCompleted.
                this.getFolderContentsInSessionCompleted(this, new getFolderContentsInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getDeliveryServiceDefinitionReturn")]
        public DeliveryServiceDefinition getDeliveryServiceDefinition(string userID, string password) {
            // The request carries only the credentials, since this operation takes no other input.
            object[] results = this.Invoke("getDeliveryServiceDefinition", new object[] {
                        userID,
                        password});
            // Returns the DeliveryServiceDefinition from getDeliveryServiceDefinitionReturn.
            return ((DeliveryServiceDefinition)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetDeliveryServiceDefinition(string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begin form: credentials, then the callback and state.
            return this.BeginInvoke("getDeliveryServiceDefinition", new object[] {
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public DeliveryServiceDefinition EndgetDeliveryServiceDefinition(System.IAsyncResult asyncResult) {
            // EndInvoke rethrows any error of the matching Begin call.
            object[] results = this.EndInvoke(asyncResult);
            return ((DeliveryServiceDefinition)(results[0]));
        }

        public void getDeliveryServiceDefinitionAsync(string userID, string password) {
            // Null userState overload.
            this.getDeliveryServiceDefinitionAsync(userID, password, null);
        }
        
        public void getDeliveryServiceDefinitionAsync(string userID, string password, object userState) {
            // Lazily created completion delegate.
            if ((this.getDeliveryServiceDefinitionOperationCompleted == null)) {
                this.getDeliveryServiceDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetDeliveryServiceDefinitionOperationCompleted);
            }
            // The definition arrives via getDeliveryServiceDefinitionCompleted.
            this.InvokeAsync("getDeliveryServiceDefinition", new object[] {
                        userID,
                        password}, this.getDeliveryServiceDefinitionOperationCompleted, userState);
        }
        
        private void OngetDeliveryServiceDefinitionOperationCompleted(object arg) {
            // If no handler is attached to getDeliveryServiceDefinitionCompleted, the definition and any error are discarded.
            if ((this.getDeliveryServiceDefinitionCompleted != null)) {
                // Casts the posted completion data.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps it for getDeliveryServiceDefinitionCompleted handlers.
                this.getDeliveryServiceDefinitionCompleted(this, new getDeliveryServiceDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getDeliveryServiceDefinitionInSessionReturn")]
        public DeliveryServiceDefinition getDeliveryServiceDefinitionInSession(string bipSessionToken) {
            // A single-element array holding only the session token, because the token replaces
            // both credentials and no other input is needed.
            object[] results = this.Invoke("getDeliveryServiceDefinitionInSession", new object[] {
                        bipSessionToken});
            // Same cast as the credential form.
            return ((DeliveryServiceDefinition)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetDeliveryServiceDefinitionInSession(string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Starts the token-only request.
            return this.BeginInvoke("getDeliveryServiceDefinitionInSession", new object[] {
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public DeliveryServiceDefinition EndgetDeliveryServiceDefinitionInSession(System.IAsyncResult asyncResult) {
            // Finishes it, rethrowing any error.
            object[] results = this.EndInvoke(asyncResult);
            return ((DeliveryServiceDefinition)(results[0]));
        }

        public void getDeliveryServiceDefinitionInSessionAsync(string bipSessionToken) {
            // Forwards with a null userState.
            this.getDeliveryServiceDefinitionInSessionAsync(bipSessionToken, null);
        }
        
        public void getDeliveryServiceDefinitionInSessionAsync(string bipSessionToken, object userState) {
            // Callback built once and reused.
            if ((this.getDeliveryServiceDefinitionInSessionOperationCompleted == null)) {
                this.getDeliveryServiceDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetDeliveryServiceDefinitionInSessionOperationCompleted);
            }
            // Queues the one-part request.
            this.InvokeAsync("getDeliveryServiceDefinitionInSession", new object[] {
                        bipSessionToken}, this.getDeliveryServiceDefinitionInSessionOperationCompleted, userState);
        }
        
        private void OngetDeliveryServiceDefinitionInSessionOperationCompleted(object arg) {
            // If no handler is attached to getDeliveryServiceDefinitionInSessionCompleted, the outcome is dropped silently.
            if ((this.getDeliveryServiceDefinitionInSessionCompleted != null)) {
                // Reads the completion args.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getDeliveryServiceDefinitionInSessionCompleted.
                this.getDeliveryServiceDefinitionInSessionCompleted(this, new getDeliveryServiceDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deliveryServiceReturn")]
        public string deliveryService(DeliveryRequest deliveryRequest, string userID, string password) {
            // Sends a DeliveryRequest with the credentials. Unlike the report calls, the response
            // is plain text rather than a typed object.
            object[] results = this.Invoke("deliveryService", new object[] {
                        deliveryRequest,
                        userID,
                        password});
            // Casts the deliveryServiceReturn value to string; it is null when the response has no
            // value.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeliveryService(DeliveryRequest deliveryRequest, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begin form of deliveryService.
            return this.BeginInvoke("deliveryService", new object[] {
                        deliveryRequest,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EnddeliveryService(System.IAsyncResult asyncResult) {
            // Rethrows any error of the matching BegindeliveryService call.
            object[] results = this.EndInvoke(asyncResult);
            // Same string extraction as the blocking form.
            return ((string)(results[0]));
        }

        public void deliveryServiceAsync(DeliveryRequest deliveryRequest, string userID, string password) {
            // Delegates with a null userState.
            this.deliveryServiceAsync(deliveryRequest, userID, password, null);
        }
        
        public void deliveryServiceAsync(DeliveryRequest deliveryRequest, string userID, string password, object userState) {
            // Completion delegate created once per instance.
            if ((this.deliveryServiceOperationCompleted == null)) {
                this.deliveryServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeliveryServiceOperationCompleted);
            }
            // The returned text reaches callers only through deliveryServiceCompleted.
            this.InvokeAsync("deliveryService", new object[] {
                        deliveryRequest,
                        userID,
                        password}, this.deliveryServiceOperationCompleted, userState);
        }
        
        private void OndeliveryServiceOperationCompleted(object arg) {
            // If no handler is attached to deliveryServiceCompleted, the returned text and any error are discarded.
            if ((this.deliveryServiceCompleted != null)) {
                // Completion args carrying results, error and cancellation state.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises deliveryServiceCompleted with the raw results.
                this.deliveryServiceCompleted(this, new deliveryServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deliveryServiceInSessionReturn")]
        public string deliveryServiceInSession(DeliveryRequest deliveryRequest, string bipSessionToken) {
            // Token form: the delivery request, then the session token.
            object[] results = this.Invoke("deliveryServiceInSession", new object[] {
                        deliveryRequest,
                        bipSessionToken});
            // The string comes from deliveryServiceInSessionReturn.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeliveryServiceInSession(DeliveryRequest deliveryRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Begin form of the token-based delivery call.
            return this.BeginInvoke("deliveryServiceInSession", new object[] {
                        deliveryRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EnddeliveryServiceInSession(System.IAsyncResult asyncResult) {
            // Completes it and rethrows any error.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        public void deliveryServiceInSessionAsync(DeliveryRequest deliveryRequest, string bipSessionToken) {
            // Forwards with a null userState.
            this.deliveryServiceInSessionAsync(deliveryRequest, bipSessionToken, null);
        }
        
        public void deliveryServiceInSessionAsync(DeliveryRequest deliveryRequest, string bipSessionToken, object userState) {
            // Callback cached after first use.
            if ((this.deliveryServiceInSessionOperationCompleted == null)) {
                this.deliveryServiceInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeliveryServiceInSessionOperationCompleted);
            }
            // Queues the two-part request.
            this.InvokeAsync("deliveryServiceInSession", new object[] {
                        deliveryRequest,
                        bipSessionToken}, this.deliveryServiceInSessionOperationCompleted, userState);
        }
        
        private void OndeliveryServiceInSessionOperationCompleted(object arg) {
            // If no handler is attached to deliveryServiceInSessionCompleted, the outcome is dropped silently.
            if ((this.deliveryServiceInSessionCompleted != null)) {
                // Reads the completion data.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises deliveryServiceInSessionCompleted.
                this.deliveryServiceInSessionCompleted(this, new deliveryServiceInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("scheduleReportReturn")]
        public string scheduleReport(ScheduleRequest scheduleRequest, string userID, string password) {
            // Submits a ScheduleRequest with the credentials; the order in the array fixes the
            // order of the request elements.
            object[] results = this.Invoke("scheduleReport", new object[] {
                        scheduleRequest,
                        userID,
                        password});
            // Returns the scheduleReportReturn text, or null when the response has no value.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginscheduleReport(ScheduleRequest scheduleRequest, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Begin form of scheduleReport; pass the IAsyncResult to EndscheduleReport.
            return this.BeginInvoke("scheduleReport", new object[] {
                        scheduleRequest,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndscheduleReport(System.IAsyncResult asyncResult) {
            // Waits for the call and rethrows any transport or SOAP error from it.
            object[] results = this.EndInvoke(asyncResult);
            // The first result is cast to string, as in the blocking form.
            return ((string)(results[0]));
        }

        public void scheduleReportAsync(ScheduleRequest scheduleRequest, string userID, string password) {
            // Delegates to the overload that also takes a userState, passing null so the call
            // carries no per-call value for completion handlers.
            this.scheduleReportAsync(scheduleRequest, userID, password, null);
        }
    }
}
