namespace Selvivik.Data.BIP_PublicReportService {
    /// <remarks/>
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public void deleteFolderAsync(string folderAbsolutePath, string userID, string password, object userState) {
            // The callback delegate is built on first use and kept in the field. Every later
            // deleteFolderAsync call on this instance reuses that one SendOrPostCallback instead
            // of allocating a new one.
            if ((this.deleteFolderOperationCompleted == null)) {
                // InvokeAsync passes this callback to the event-based async machinery. That
                // machinery posts it through the synchronization context current when the call was
                // started, so in a UI application the completed event runs on the thread that
                // issued the call.
                this.deleteFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteFolderOperationCompleted);
            }
            // The first argument names the proxy method whose SOAP attributes describe the
            // message. The array must follow that method's parameter order. Swapping userID and
            // password here would send each value under the other's element.
            this.InvokeAsync("deleteFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, this.deleteFolderOperationCompleted, userState);
        }

        /// <summary>
        /// Runs once for each finished deleteFolderAsync call, whether it succeeded, failed or was
        /// cancelled. All three outcomes arrive in the same InvokeCompletedEventArgs.
        /// </summary>
        private void OndeleteFolderOperationCompleted(object arg) {
            // With no subscriber the outcome is dropped here, including any error, because nothing
            // else reads invokeArgs.
            if ((this.deleteFolderCompleted != null)) {
                // The cast relies on InvokeAsync completing with an InvokeCompletedEventArgs. Any
                // other object passed to this method would throw InvalidCastException.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are passed on unchanged, so a handler has to check them
                // before it trusts the result.
                this.deleteFolderCompleted(this, new deleteFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteFolderInSessionReturn")]
        public bool deleteFolderInSession(string folderAbsolutePath, string bipSessionToken) {
            // Blocks the calling thread until the response arrives. A SOAP fault or a transport
            // failure surfaces as an exception from Invoke, never as a false return.
            object[] results = this.Invoke("deleteFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken});
            // The return value is the first element of Results. Unboxing to bool means a null
            // there would throw NullReferenceException rather than read as false.
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegindeleteFolderInSession(string folderAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Returns at once. The IAsyncResult must later be given to EnddeleteFolderInSession,
            // which is where the outcome and any exception are obtained.
            return this.BeginInvoke("deleteFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }

        /// <remarks/>
        public bool EnddeleteFolderInSession(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the call has not finished yet and rethrows any failure from the
            // request. This is the point where errors from BegindeleteFolderInSession show up.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void deleteFolderInSessionAsync(string folderAbsolutePath, string bipSessionToken) {
            // With a null userState the completed event's UserState is null, so a handler cannot
            // tell overlapping calls apart. Use the other overload when several calls may be in
            // flight.
            this.deleteFolderInSessionAsync(folderAbsolutePath, bipSessionToken, null);
        }

        /// <remarks/>
        public void deleteFolderInSessionAsync(string folderAbsolutePath, string bipSessionToken, object userState) {
            // Each operation has its own cached callback field, so the delegate created here
            // serves only deleteFolderInSession completions.
            if ((this.deleteFolderInSessionOperationCompleted == null)) {
                this.deleteFolderInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteFolderInSessionOperationCompleted);
            }
            // Only two arguments go out. The session token takes the place of the userID and
            // password pair used by deleteFolder.
            this.InvokeAsync("deleteFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, this.deleteFolderInSessionOperationCompleted, userState);
        }

        /// <summary>
        /// A missing subscriber means the boolean result and any error of the call are discarded
        /// without notice.
        /// </summary>
        private void OndeleteFolderInSessionOperationCompleted(object arg) {
            if ((this.deleteFolderInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteFolderInSessionCompleted(this, new deleteFolderInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateReturn", DataType="base64Binary")]
        public byte[] getTemplate(string reportAbsolutePath, string templateID, string locale, string userID, string password) {
            // Five arguments in the order of getTemplate's parameters. templateID and locale are
            // not checked on this side, so empty values reach the server as they are.
            object[] results = this.Invoke("getTemplate", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        userID,
                        password});
            // The response element is declared base64Binary, so the template travels as base64
            // text and is decoded into this array. The text is about 4/3 of the byte size: a
            // 30,000-byte template crosses the wire as 40,000 characters. A null in Results passes
            // the cast as a null array.
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetTemplate(string reportAbsolutePath, string templateID, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Same argument order as getTemplate. A mismatch here would not be caught at compile
            // time because the values travel in an object array.
            return this.BeginInvoke("getTemplate", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndgetTemplate(System.IAsyncResult asyncResult) {
            // The byte[] cast matches getTemplateReturn. A null in Results yields a null array
            // rather than an exception.
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void getTemplateAsync(string reportAbsolutePath, string templateID, string locale, string userID, string password) {
            // Forwards with a null userState, so overlapping getTemplate calls started this way
            // share one indistinguishable UserState.
            this.getTemplateAsync(reportAbsolutePath, templateID, locale, userID, password, null);
        }

        /// <remarks/>
        public void getTemplateAsync(string reportAbsolutePath, string templateID, string locale, string userID, string password, object userState) {
            if ((this.getTemplateOperationCompleted == null)) {
                // Created once and kept, like the other completion callbacks. Replacing the field
                // would only affect calls started afterwards.
                this.getTemplateOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateOperationCompleted);
            }
            this.InvokeAsync("getTemplate", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        userID,
                        password}, this.getTemplateOperationCompleted, userState);
        }

        /// <summary>
        /// Results, Error, Cancelled and UserState are copied across in that order to match the
        /// constructor of getTemplateCompletedEventArgs.
        /// </summary>
        private void OngetTemplateOperationCompleted(object arg) {
            if ((this.getTemplateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateCompleted(this, new getTemplateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportSampleDataReturn", DataType="base64Binary")]
        public byte[] getReportSampleData(string reportAbsolutePath, string userID, string password) {
            // Only the report path and credentials are sent. No locale or template is chosen for
            // sample data.
            object[] results = this.Invoke("getReportSampleData", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            // The sample data arrives base64-encoded and decoded into a byte array. A null in
            // Results gives a null array, not a failure, so callers see no data instead of an
            // exception.
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetReportSampleData(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // The caller's callback and asyncState are passed straight through. asyncState comes
            // back on the IAsyncResult, not inside the SOAP message.
            return this.BeginInvoke("getReportSampleData", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndgetReportSampleData(System.IAsyncResult asyncResult) {
            // Must be called with the IAsyncResult from BegingetReportSampleData. It blocks until
            // that call completes.
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void getReportSampleDataAsync(string reportAbsolutePath, string userID, string password) {
            this.getReportSampleDataAsync(reportAbsolutePath, userID, password, null);
        }

        /// <remarks/>
        public void getReportSampleDataAsync(string reportAbsolutePath, string userID, string password, object userState) {
            if ((this.getReportSampleDataOperationCompleted == null)) {
                this.getReportSampleDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportSampleDataOperationCompleted);
            }
            this.InvokeAsync("getReportSampleData", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.getReportSampleDataOperationCompleted, userState);
        }

        private void OngetReportSampleDataOperationCompleted(object arg) {
            if ((this.getReportSampleDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportSampleDataCompleted(this, new getReportSampleDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportSampleDataInSessionReturn", DataType="base64Binary")]
        public byte[] getReportSampleDataInSession(string reportAbsolutePath, string bipSessionToken) {
            // The session token replaces userID and password, so this list is one element shorter
            // than getReportSampleData's. The order must still follow this method's parameters.
            object[] results = this.Invoke("getReportSampleDataInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            // Same base64Binary decoding and null handling as getReportSampleData.
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetReportSampleDataInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportSampleDataInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndgetReportSampleDataInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void getReportSampleDataInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            this.getReportSampleDataInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }

        /// <remarks/>
        public void getReportSampleDataInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            // Callback cached per operation. The InSession and credential variants never share a
            // field.
            if ((this.getReportSampleDataInSessionOperationCompleted == null)) {
                this.getReportSampleDataInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportSampleDataInSessionOperationCompleted);
            }
            this.InvokeAsync("getReportSampleDataInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.getReportSampleDataInSessionOperationCompleted, userState);
        }

        private void OngetReportSampleDataInSessionOperationCompleted(object arg) {
            if ((this.getReportSampleDataInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportSampleDataInSessionCompleted(this, new getReportSampleDataInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getXDOSchemaReturn", DataType="base64Binary")]
        public byte[] getXDOSchema(string reportAbsolutePath, string locale, string userID, string password) {
            // locale sits between the report path and the credentials. The array order must stay
            // aligned with the method's parameters because values are matched by position.
            object[] results = this.Invoke("getXDOSchema", new object[] {
                        reportAbsolutePath,
                        locale,
                        userID,
                        password});
            // The schema comes back as decoded base64 bytes. Any text encoding inside them is left
            // for the caller to interpret.
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetXDOSchema(string reportAbsolutePath, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getXDOSchema", new object[] {
                        reportAbsolutePath,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndgetXDOSchema(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void getXDOSchemaAsync(string reportAbsolutePath, string locale, string userID, string password) {
            this.getXDOSchemaAsync(reportAbsolutePath, locale, userID, password, null);
        }

        /// <remarks/>
        public void getXDOSchemaAsync(string reportAbsolutePath, string locale, string userID, string password, object userState) {
            if ((this.getXDOSchemaOperationCompleted == null)) {
                this.getXDOSchemaOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetXDOSchemaOperationCompleted);
            }
            this.InvokeAsync("getXDOSchema", new object[] {
                        reportAbsolutePath,
                        locale,
                        userID,
                        password}, this.getXDOSchemaOperationCompleted, userState);
        }

        private void OngetXDOSchemaOperationCompleted(object arg) {
            if ((this.getXDOSchemaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getXDOSchemaCompleted(this, new getXDOSchemaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getXDOSchemaInSessionReturn", DataType="base64Binary")]
        public byte[] getXDOSchemaInSession(string reportAbsolutePath, string locale, string bipSessionToken) {
            // Three arguments: the path, locale and session token, in the order of
            // getXDOSchemaInSession's parameters.
            object[] results = this.Invoke("getXDOSchemaInSession", new object[] {
                        reportAbsolutePath,
                        locale,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetXDOSchemaInSession(string reportAbsolutePath, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getXDOSchemaInSession", new object[] {
                        reportAbsolutePath,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndgetXDOSchemaInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void getXDOSchemaInSessionAsync(string reportAbsolutePath, string locale, string bipSessionToken) {
            this.getXDOSchemaInSessionAsync(reportAbsolutePath, locale, bipSessionToken, null);
        }

        /// <remarks/>
        public void getXDOSchemaInSessionAsync(string reportAbsolutePath, string locale, string bipSessionToken, object userState) {
            if ((this.getXDOSchemaInSessionOperationCompleted == null)) {
                this.getXDOSchemaInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetXDOSchemaInSessionOperationCompleted);
            }
            this.InvokeAsync("getXDOSchemaInSession", new object[] {
                        reportAbsolutePath,
                        locale,
                        bipSessionToken}, this.getXDOSchemaInSessionOperationCompleted, userState);
        }

        private void OngetXDOSchemaInSessionOperationCompleted(object arg) {
            if ((this.getXDOSchemaInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getXDOSchemaInSessionCompleted(this, new getXDOSchemaInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateInSessionReturn", DataType="base64Binary")]
        public byte[] getTemplateInSession(string reportAbsolutePath, string templateID, string locale, string bipSessionToken) {
            // templateID precedes locale here as in getTemplate, and the session token takes the
            // last place where userID and password stood.
            object[] results = this.Invoke("getTemplateInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        bipSessionToken});
            // A null in Results gives a null array. The base64 size rule from getTemplate applies
            // to this payload too.
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetTemplateInSession(string reportAbsolutePath, string templateID, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndgetTemplateInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void getTemplateInSessionAsync(string reportAbsolutePath, string templateID, string locale, string bipSessionToken) {
            this.getTemplateInSessionAsync(reportAbsolutePath, templateID, locale, bipSessionToken, null);
        }

        /// <remarks/>
        public void getTemplateInSessionAsync(string reportAbsolutePath, string templateID, string locale, string bipSessionToken, object userState) {
            if ((this.getTemplateInSessionOperationCompleted == null)) {
                this.getTemplateInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateInSessionOperationCompleted);
            }
            this.InvokeAsync("getTemplateInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        bipSessionToken}, this.getTemplateInSessionOperationCompleted, userState);
        }

        private void OngetTemplateInSessionOperationCompleted(object arg) {
            if ((this.getTemplateInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateInSessionCompleted(this, new getTemplateInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportWithDataModelReturn")]
        public string createReportWithDataModel(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string XLIFFFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XLIFFData, bool updateFlag, string userID, string password) {
            // Ten arguments, matched by position to the method's parameters. templateData and
            // XLIFFData are written as base64 elements because of their parameter attributes.
            // updateFlag is boxed into the array as a bool.
            object[] results = this.Invoke("createReportWithDataModel", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        userID,
                        password});
            // The server answers with a string. A null in Results passes the cast as null.
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegincreateReportWithDataModel(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // The async path has no base64 attributes on its own parameters. The encoding comes
            // from the synchronous createReportWithDataModel, which BeginInvoke looks up by this
            // name.
            return this.BeginInvoke("createReportWithDataModel", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        userID,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public string EndcreateReportWithDataModel(System.IAsyncResult asyncResult) {
            // Blocks until BegincreateReportWithDataModel's call ends and rethrows its failure, if
            // any.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void createReportWithDataModelAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string userID, string password) {
            // Forwards with a null userState.
            this.createReportWithDataModelAsync(reportName, folderAbsolutePathURL, dataModelURL, templateFileName, templateData, XLIFFFileName, XLIFFData, updateFlag, userID, password, null);
        }

        /// <remarks/>
        public void createReportWithDataModelAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string userID, string password, object userState) {
            if ((this.createReportWithDataModelOperationCompleted == null)) {
                this.createReportWithDataModelOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportWithDataModelOperationCompleted);
            }
            // Both byte arrays go out base64-encoded, which adds about a third to their size. A
            // 9,000-byte template plus a 3,000-byte XLIFF file add about 16,000 characters to the
            // request body.
            this.InvokeAsync("createReportWithDataModel", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        userID,
                        password}, this.createReportWithDataModelOperationCompleted, userState);
        }

        /// <summary>
        /// With no handler attached, the returned string and any error are lost.
        /// </summary>
        private void OncreateReportWithDataModelOperationCompleted(object arg) {
            if ((this.createReportWithDataModelCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportWithDataModelCompleted(this, new createReportWithDataModelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportWithDataModelInSessionReturn")]
        public string createReportWithDataModelInSession(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string XLIFFFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XLIFFData, bool updateFlag, string bipSessionToken) {
            // Nine arguments. It has the same layout as createReportWithDataModel, with the
            // session token at the end in place of userID and password.
            object[] results = this.Invoke("createReportWithDataModelInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken});
            // A null in Results gives null rather than an exception.
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegincreateReportWithDataModelInSession(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // The argument order must match createReportWithDataModelInSession's parameters,
            // because the message layout is read from that method.
            return this.BeginInvoke("createReportWithDataModelInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken}, callback, asyncState);
        }

        /// <remarks/>
        public string EndcreateReportWithDataModelInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void createReportWithDataModelInSessionAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken) {
            this.createReportWithDataModelInSessionAsync(reportName, folderAbsolutePathURL, dataModelURL, templateFileName, templateData, XLIFFFileName, XLIFFData, updateFlag, bipSessionToken, null);
        }

        /// <remarks/>
        public void createReportWithDataModelInSessionAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken, object userState) {
            if ((this.createReportWithDataModelInSessionOperationCompleted == null)) {
                this.createReportWithDataModelInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportWithDataModelInSessionOperationCompleted);
            }
            this.InvokeAsync("createReportWithDataModelInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken}, this.createReportWithDataModelInSessionOperationCompleted, userState);
        }

        private void OncreateReportWithDataModelInSessionOperationCompleted(object arg) {
            if ((this.createReportWithDataModelInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportWithDataModelInSessionCompleted(this, new createReportWithDataModelInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateTemplateForReportReturn")]
        public bool updateTemplateForReport(string reportAbsolutePath, string templateName, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string userID, string password) {
            // templateData comes fourth, after locale, and is sent as base64 because of its
            // parameter attribute.
            object[] results = this.Invoke("updateTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        userID,
                        password});
            // Unboxing to bool means a null in Results would throw NullReferenceException instead
            // of reading as false.
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginupdateTemplateForReport(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Same six arguments in the same order as updateTemplateForReport. Only callback and
            // asyncState are added.
            return this.BeginInvoke("updateTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        userID,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public bool EndupdateTemplateForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void updateTemplateForReportAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string userID, string password) {
            this.updateTemplateForReportAsync(reportAbsolutePath, templateName, locale, templateData, userID, password, null);
        }

        /// <remarks/>
        public void updateTemplateForReportAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string userID, string password, object userState) {
            if ((this.updateTemplateForReportOperationCompleted == null)) {
                this.updateTemplateForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateTemplateForReportOperationCompleted);
            }
            this.InvokeAsync("updateTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        userID,
                        password}, this.updateTemplateForReportOperationCompleted, userState);
        }

        private void OnupdateTemplateForReportOperationCompleted(object arg) {
            if ((this.updateTemplateForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateTemplateForReportCompleted(this, new updateTemplateForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateTemplateForReportInSessionReturn")]
        public bool updateTemplateForReportInSession(string reportAbsolutePath, string templateName, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string bipSessionToken) {
            // Five arguments, with the session token last, after templateData.
            object[] results = this.Invoke("updateTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken});
            // Same unboxing rule as updateTemplateForReport: a null result throws.
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginupdateTemplateForReportInSession(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken}, callback, asyncState);
        }

        /// <remarks/>
        public bool EndupdateTemplateForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void updateTemplateForReportInSessionAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string bipSessionToken) {
            this.updateTemplateForReportInSessionAsync(reportAbsolutePath, templateName, locale, templateData, bipSessionToken, null);
        }

        /// <remarks/>
        public void updateTemplateForReportInSessionAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string bipSessionToken, object userState) {
            if ((this.updateTemplateForReportInSessionOperationCompleted == null)) {
                this.updateTemplateForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateTemplateForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("updateTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken}, this.updateTemplateForReportInSessionOperationCompleted, userState);
        }

        private void OnupdateTemplateForReportInSessionOperationCompleted(object arg) {
            if ((this.updateTemplateForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateTemplateForReportInSessionCompleted(this, new updateTemplateForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadXLIFFForReportReturn")]
        public bool uploadXLIFFForReport(string reportAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            // xliffData comes second here, before layoutFileName. In createReportWithDataModel,
            // XLIFFData follows its file name instead. Keep each array in its own method's order
            // when editing.
            object[] results = this.Invoke("uploadXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password});
            // A boolean reply. A SOAP fault arrives as an exception from Invoke, never as false.
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginuploadXLIFFForReport(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Argument order identical to uploadXLIFFForReport, with xliffData second.
            return this.BeginInvoke("uploadXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public bool EnduploadXLIFFForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void uploadXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            this.uploadXLIFFForReportAsync(reportAbsolutePath, xliffData, layoutFileName, locale, userID, password, null);
        }

        /// <remarks/>
        public void uploadXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, object userState) {
            if ((this.uploadXLIFFForReportOperationCompleted == null)) {
                this.uploadXLIFFForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadXLIFFForReportOperationCompleted);
            }
            // xliffData is passed as a reference in the array. The bytes are read only when the
            // request is written, after this method returns.
            this.InvokeAsync("uploadXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, this.uploadXLIFFForReportOperationCompleted, userState);
        }

        /// <summary>
        /// Without a subscriber the upload's result and any error go unreported.
        /// </summary>
        private void OnuploadXLIFFForReportOperationCompleted(object arg) {
            if ((this.uploadXLIFFForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadXLIFFForReportCompleted(this, new uploadXLIFFForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
