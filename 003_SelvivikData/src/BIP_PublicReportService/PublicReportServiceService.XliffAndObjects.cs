/*
 * Wraps a remote SOAP report service as client calls on a SoapHttpClientProtocol proxy. The
 * operations cover uploading and updating XLIFF translation data for a report layout, uploading
 * and downloading report objects, and fetching an object's security XML. Each operation is offered
 * four ways: a blocking call through Invoke, a Begin/End pair built on IAsyncResult, and
 * event-based Async overloads. The Async overloads complete through a lazily created
 * SendOrPostCallback field and a private handler that raises the matching Completed event. Every
 * path sends the same ordered object array and reads the single return value from results[0]. Most
 * operations come in pairs, one taking a user ID and password on each call and one taking a
 * session token instead.
 */
namespace Selvivik.Data.BIP_PublicReportService {
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Document/literal wrapped style: the arguments are written as child elements of a wrapper
        /// element in the request namespace, and the reply is read from a wrapper in the response
        /// namespace. Renaming a parameter or changing either namespace changes the XML the service
        /// receives.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("updateXLIFFForReportInSessionReturn")]
        public bool updateXLIFFForReportInSession(string reportAbsolutePath, [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            // Invoke blocks until the reply arrives and throws on a SOAP fault or transport
            // failure. The array must list the arguments in the method's parameter order, because
            // the serializer maps each position onto the matching wrapped element. xliffData is
            // sent as base64 text because of its base64Binary element type.
            object[] results = this.Invoke("updateXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken});
            // The reply carries one value, the updateXLIFFForReportInSessionReturn element, read
            // as a boolean. It is passed back without checking, so callers decide what false
            // means.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking the caller. The callback fires when the request
        /// finishes, and asyncState travels back on the IAsyncResult. The matching End method must
        /// be called to obtain the value or the error.
        /// </summary>
        public System.IAsyncResult BeginupdateXLIFFForReportInSession(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // The operation name string must equal the name of the attributed synchronous method.
            // The protocol looks up the serialization settings by that name, which is why this
            // method needs no attributes of its own.
            return this.BeginInvoke("updateXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndupdateXLIFFForReportInSession(System.IAsyncResult asyncResult) {
            // EndInvoke hands back the deserialized reply values, or throws the exception the
            // request produced, so errors from the Begin path surface here rather than in the
            // callback.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            // Forwards with a null user state, for callers who never need to tell concurrent calls
            // apart or cancel one by its state.
            this.updateXLIFFForReportInSessionAsync(reportAbsolutePath, xliffData, layoutFileName, locale, bipSessionToken, null);
        }
        
        public void updateXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, object userState) {
            // The completion delegate is created on the first event-based call and cached in the
            // field, so later calls reuse one instance instead of allocating a new one each time.
            if ((this.updateXLIFFForReportInSessionOperationCompleted == null)) {
                this.updateXLIFFForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateXLIFFForReportInSessionOperationCompleted);
            }
            // InvokeAsync returns at once. Completion is posted through the cached callback to the
            // synchronization context that was current when the call started, so on a UI thread
            // the Completed event is raised back on that thread. userState is the key CancelAsync
            // uses to find the pending call.
            this.InvokeAsync("updateXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, this.updateXLIFFForReportInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when an event-based call ends. The base class passes in an InvokeCompletedEventArgs
        /// holding the reply values, any error, the cancel flag and the caller's state.
        /// </summary>
        private void OnupdateXLIFFForReportInSessionOperationCompleted(object arg) {
            // With no subscriber, the outcome, including any exception, is dropped silently,
            // because event-based calls never throw to the caller.
            if ((this.updateXLIFFForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Repackages the generic results into this operation's own event args, so handlers
                // receive a type specific to the operation, with the error and cancellation state
                // carried unchanged.
                this.updateXLIFFForReportInSessionCompleted(this, new updateXLIFFForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same wrapped literal binding as the session variant, but the request authenticates per
        /// call with userID and password. These are sent as ordinary body elements alongside the
        /// report path and XLIFF bytes.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("updateXLIFFForReportReturn")]
        public bool updateXLIFFForReport(string reportAbsolutePath, [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            // Six arguments, in declared order, with the credentials last. Reordering this array
            // without reordering the parameters would silently send the password in the wrong
            // element.
            object[] results = this.Invoke("updateXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password});
            // Reads the updateXLIFFForReportReturn element as a boolean. As with the session
            // variant, a false result is returned rather than raised.
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateXLIFFForReport(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Uses the same operation name and argument order as the blocking call, since the
            // serialization settings come from the attributed synchronous method.
            return this.BeginInvoke("updateXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateXLIFFForReport(System.IAsyncResult asyncResult) {
            // Must receive the IAsyncResult returned by BeginupdateXLIFFForReport. It blocks the
            // caller if the request is still running.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            // Convenience overload that passes a null user state.
            this.updateXLIFFForReportAsync(reportAbsolutePath, xliffData, layoutFileName, locale, userID, password, null);
        }
        
        public void updateXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, object userState) {
            // Lazily builds and caches the completion delegate for this operation, separate from
            // the session variant's field, so each operation's completions go to its own handler.
            if ((this.updateXLIFFForReportOperationCompleted == null)) {
                this.updateXLIFFForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateXLIFFForReportOperationCompleted);
            }
            // Queues the request on the event-based path. The result arrives only through
            // updateXLIFFForReportCompleted, raised from the handler below.
            this.InvokeAsync("updateXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, this.updateXLIFFForReportOperationCompleted, userState);
        }
        
        private void OnupdateXLIFFForReportOperationCompleted(object arg) {
            // Skips the work when nobody has subscribed, which also discards any error from the
            // call.
            if ((this.updateXLIFFForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results, error, cancel flag and user state in
                // updateXLIFFForReportCompletedEventArgs for subscribers.
                this.updateXLIFFForReportCompleted(this, new updateXLIFFForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes the same five arguments as updateXLIFFForReportInSession and differs only in
        /// operation name and return element name. Any difference between uploading and updating
        /// lies with the service, not in this proxy.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("uploadXLIFFForReportInSessionReturn")]
        public bool uploadXLIFFForReportInSession(string reportAbsolutePath, [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            // Sends the report path, base64-encoded XLIFF bytes, layout file name, locale and
            // session token, in that order, and blocks until the service answers or faults.
            object[] results = this.Invoke("uploadXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken});
            // Reads the uploadXLIFFForReportInSessionReturn element as a boolean.
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadXLIFFForReportInSession(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start of the same upload. The string name ties it to the synchronous
            // method's serialization settings.
            return this.BeginInvoke("uploadXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnduploadXLIFFForReportInSession(System.IAsyncResult asyncResult) {
            // Collects the reply for a call started by BeginuploadXLIFFForReportInSession, or
            // rethrows its failure.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            // Forwards with a null user state.
            this.uploadXLIFFForReportInSessionAsync(reportAbsolutePath, xliffData, layoutFileName, locale, bipSessionToken, null);
        }
        
        public void uploadXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, object userState) {
            // Caches the completion delegate on first use so repeated uploads share it.
            if ((this.uploadXLIFFForReportInSessionOperationCompleted == null)) {
                this.uploadXLIFFForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadXLIFFForReportInSessionOperationCompleted);
            }
            // Event-based upload. The outcome is delivered only through
            // uploadXLIFFForReportInSessionCompleted, on the context captured when this call
            // started.
            this.InvokeAsync("uploadXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, this.uploadXLIFFForReportInSessionOperationCompleted, userState);
        }
        
        private void OnuploadXLIFFForReportInSessionOperationCompleted(object arg) {
            // A missing subscriber means the upload's result and any error are ignored.
            if ((this.uploadXLIFFForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the operation-specific event args from the base class's completion data.
                this.uploadXLIFFForReportInSessionCompleted(this, new uploadXLIFFForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Uploads a report object. The path is passed as a URL-style string, objectType as free
        /// text, and objectZippedData as base64-encoded bytes. The proxy does no zipping or type
        /// checking; the bytes and type string go out as given.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("uploadReportObjectReturn")]
        public string uploadReportObject(string reportObjectAbsolutePathURL, string objectType, [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectZippedData, string userID, string password) {
            // Credentials come after the payload in this array, matching the parameter list, and
            // the element order on the wire follows it.
            object[] results = this.Invoke("uploadReportObject", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        userID,
                        password});
            // Unlike the XLIFF calls, the reply is a string read from the uploadReportObjectReturn
            // element and returned unchanged.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadReportObject(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Starts the upload without blocking, with the same argument order as the blocking
            // call.
            return this.BeginInvoke("uploadReportObject", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EnduploadReportObject(System.IAsyncResult asyncResult) {
            // Returns the string reply of a call begun with BeginuploadReportObject, or throws its
            // error.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void uploadReportObjectAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string userID, string password) {
            // Forwards with a null user state.
            this.uploadReportObjectAsync(reportObjectAbsolutePathURL, objectType, objectZippedData, userID, password, null);
        }
        
        public void uploadReportObjectAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string userID, string password, object userState) {
            // Creates the completion delegate once and keeps it in its own field.
            if ((this.uploadReportObjectOperationCompleted == null)) {
                this.uploadReportObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportObjectOperationCompleted);
            }
            // Event-based upload. The string result reaches callers only through
            // uploadReportObjectCompleted.
            this.InvokeAsync("uploadReportObject", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        userID,
                        password}, this.uploadReportObjectOperationCompleted, userState);
        }
        
        private void OnuploadReportObjectOperationCompleted(object arg) {
            // Completion is discarded when uploadReportObjectCompleted has no handlers.
            if ((this.uploadReportObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Repackages the completion data as uploadReportObjectCompletedEventArgs.
                this.uploadReportObjectCompleted(this, new uploadReportObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session-token form of uploadReportObject. It takes four arguments, the token replacing
        /// userID and password, and still returns the service's string reply.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("uploadReportObjectInSessionReturn")]
        public string uploadReportObjectInSession(string reportObjectAbsolutePathURL, string objectType, [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectZippedData, string bipSessionToken) {
            // The token is the last element, after the path, type and zipped bytes.
            object[] results = this.Invoke("uploadReportObjectInSession", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        bipSessionToken});
            // Reads the uploadReportObjectInSessionReturn element as a string.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadReportObjectInSession(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start with the same four arguments.
            return this.BeginInvoke("uploadReportObjectInSession", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EnduploadReportObjectInSession(System.IAsyncResult asyncResult) {
            // Completes a call begun with BeginuploadReportObjectInSession.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void uploadReportObjectInSessionAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string bipSessionToken) {
            // Forwards with a null user state.
            this.uploadReportObjectInSessionAsync(reportObjectAbsolutePathURL, objectType, objectZippedData, bipSessionToken, null);
        }
        
        public void uploadReportObjectInSessionAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string bipSessionToken, object userState) {
            // Lazily caches this operation's completion delegate.
            if ((this.uploadReportObjectInSessionOperationCompleted == null)) {
                this.uploadReportObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportObjectInSessionOperationCompleted);
            }
            // Queues the session upload. Its result surfaces through
            // uploadReportObjectInSessionCompleted.
            this.InvokeAsync("uploadReportObjectInSession", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        bipSessionToken}, this.uploadReportObjectInSessionOperationCompleted, userState);
        }
        
        private void OnuploadReportObjectInSessionOperationCompleted(object arg) {
            // Nothing is raised, and errors are lost, without a subscriber.
            if ((this.uploadReportObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the completion data for subscribers of the session upload.
                this.uploadReportObjectInSessionCompleted(this, new uploadReportObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The return element is declared base64Binary, so the serializer decodes the reply text
        /// into raw bytes before it reaches the caller. The proxy does not unzip or inspect them.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("downloadReportObjectReturn", DataType="base64Binary")]
        public byte[] downloadReportObject(string reportAbsolutePath, string userID, string password) {
            // Three arguments: the report path, then the credentials.
            object[] results = this.Invoke("downloadReportObject", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            // The decoded byte array from downloadReportObjectReturn is returned as is.
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegindownloadReportObject(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            // Starts the download without blocking; the bytes come back from
            // EnddownloadReportObject.
            return this.BeginInvoke("downloadReportObject", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EnddownloadReportObject(System.IAsyncResult asyncResult) {
            // EndInvoke yields the decoded bytes or throws the download's error.
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void downloadReportObjectAsync(string reportAbsolutePath, string userID, string password) {
            // Forwards with a null user state.
            this.downloadReportObjectAsync(reportAbsolutePath, userID, password, null);
        }
        
        public void downloadReportObjectAsync(string reportAbsolutePath, string userID, string password, object userState) {
            // Caches the download's completion delegate on first use.
            if ((this.downloadReportObjectOperationCompleted == null)) {
                this.downloadReportObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadReportObjectOperationCompleted);
            }
            // Event-based download. The byte result is delivered through
            // downloadReportObjectCompleted.
            this.InvokeAsync("downloadReportObject", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.downloadReportObjectOperationCompleted, userState);
        }
        
        private void OndownloadReportObjectOperationCompleted(object arg) {
            // With no handler attached, the downloaded bytes and any error are discarded.
            if ((this.downloadReportObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds downloadReportObjectCompletedEventArgs from the base completion data.
                this.downloadReportObjectCompleted(this, new downloadReportObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session-token download. It sends only the path and the token, and gets back
        /// base64-decoded bytes like the credential variant.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("downloadReportObjectInSessionReturn", DataType="base64Binary")]
        public byte[] downloadReportObjectInSession(string reportAbsolutePath, string bipSessionToken) {
            // Two-element array: path first, token second, matching the wrapped request order.
            object[] results = this.Invoke("downloadReportObjectInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            // Returns the bytes decoded from downloadReportObjectInSessionReturn.
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegindownloadReportObjectInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start of the session download.
            return this.BeginInvoke("downloadReportObjectInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EnddownloadReportObjectInSession(System.IAsyncResult asyncResult) {
            // Completes a call from BegindownloadReportObjectInSession, returning its bytes or
            // throwing.
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void downloadReportObjectInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            // Forwards with a null user state.
            this.downloadReportObjectInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        public void downloadReportObjectInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            // Lazily caches this operation's completion delegate.
            if ((this.downloadReportObjectInSessionOperationCompleted == null)) {
                this.downloadReportObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadReportObjectInSessionOperationCompleted);
            }
            // Queues the session download. The result arrives through
            // downloadReportObjectInSessionCompleted.
            this.InvokeAsync("downloadReportObjectInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.downloadReportObjectInSessionOperationCompleted, userState);
        }
        
        private void OndownloadReportObjectInSessionOperationCompleted(object arg) {
            // Completion is dropped when no one listens.
            if ((this.downloadReportObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps results for downloadReportObjectInSessionCompleted subscribers.
                this.downloadReportObjectInSessionCompleted(this, new downloadReportObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Fetches security settings for an object path. Unlike the other operations, the
        /// credentials come first, named as admin credentials. isRecursive is sent as an XML
        /// boolean, and the reply is base64-decoded into bytes that the caller must parse as XML
        /// itself.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("getObjectSecurityXMLReturn", DataType="base64Binary")]
        public byte[] getObjectSecurityXML(string adminUsername, string adminPassword, string objectAbsolutePath, bool isRecursive) {
            // The credentials-first order here must stay in step with the parameter list. Moving
            // them to the end, as in the other operations, would put values in the wrong elements.
            object[] results = this.Invoke("getObjectSecurityXML", new object[] {
                        adminUsername,
                        adminPassword,
                        objectAbsolutePath,
                        isRecursive});
            // Returns the decoded bytes of getObjectSecurityXMLReturn without parsing them.
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetObjectSecurityXML(string adminUsername, string adminPassword, string objectAbsolutePath, bool isRecursive, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start with the same four arguments, including the recursion flag.
            return this.BeginInvoke("getObjectSecurityXML", new object[] {
                        adminUsername,
                        adminPassword,
                        objectAbsolutePath,
                        isRecursive}, callback, asyncState);
        }
        
        public byte[] EndgetObjectSecurityXML(System.IAsyncResult asyncResult) {
            // Returns the security XML bytes for a call begun with BegingetObjectSecurityXML, or
            // throws its error.
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getObjectSecurityXMLAsync(string adminUsername, string adminPassword, string objectAbsolutePath, bool isRecursive) {
            // Forwards with a null user state.
            this.getObjectSecurityXMLAsync(adminUsername, adminPassword, objectAbsolutePath, isRecursive, null);
        }
        
        public void getObjectSecurityXMLAsync(string adminUsername, string adminPassword, string objectAbsolutePath, bool isRecursive, object userState) {
            // Caches the completion delegate for this operation on first use.
            if ((this.getObjectSecurityXMLOperationCompleted == null)) {
                this.getObjectSecurityXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectSecurityXMLOperationCompleted);
            }
            // Event-based request. The bytes arrive through getObjectSecurityXMLCompleted on the
            // captured context.
            this.InvokeAsync("getObjectSecurityXML", new object[] {
                        adminUsername,
                        adminPassword,
                        objectAbsolutePath,
                        isRecursive}, this.getObjectSecurityXMLOperationCompleted, userState);
        }
        
        private void OngetObjectSecurityXMLOperationCompleted(object arg) {
            // If getObjectSecurityXMLCompleted has no handlers, the result and any error are
            // ignored.
            if ((this.getObjectSecurityXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Packages the completion data as getObjectSecurityXMLCompletedEventArgs.
                this.getObjectSecurityXMLCompleted(this, new getObjectSecurityXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Hides the base method with new and simply forwards to it. userState must be the same
        /// object passed to an Async overload, because the base class matches the pending call by
        /// that state. A cancelled call still completes through its handler, with Cancelled set in
        /// the event args.
        /// </summary>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
