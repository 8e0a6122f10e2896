/*
 * Sends report-server operations on folders, report templates, whole reports, cached objects and
 * report data chunks as SOAP calls through the SoapHttpClientProtocol base class. Each operation
 * comes in three call styles. A blocking method calls Invoke. A Begin/End pair wraps BeginInvoke
 * and EndInvoke. A pair of Async overloads wraps InvokeAsync, and its completion handler raises
 * that operation's event. The Async path keeps one SendOrPostCallback field per operation, created
 * on first use and reused afterwards. A Begin call must be finished by its End method with the
 * same IAsyncResult, while the Async path reports only through the event. Operations authenticate
 * either with userID and password on each call or with a session token.
 */
namespace Selvivik.Data.BIP_PublicReportService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Finishes a call started by BeginupdateReportDefinitionInSession, so the IAsyncResult
        /// must come from that Begin call. EndInvoke waits if the response has not arrived yet and
        /// rethrows any transport error or SOAP fault here, so failures surface at End rather than
        /// at Begin.
        /// </summary>
        public bool EndupdateReportDefinitionInSession(System.IAsyncResult asyncResult) {
            // EndInvoke returns the deserialized output values in order; this operation has a
            // single bool result at index 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts the event-based call with a null userState, so overlapping calls cannot be told
        /// apart by UserState in the completion event; the overload taking userState is needed for
        /// that.
        /// </summary>
        public void updateReportDefinitionInSessionAsync(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken) {
            this.updateReportDefinitionInSessionAsync(reportAbsPath, newReportDefn, bipSessionToken, null);
        }
        
        /// <summary>
        /// Returns as soon as the request is started. The bool result arrives only through
        /// OnupdateReportDefinitionInSessionOperationCompleted and the event it raises, with
        /// userState handed back unchanged as UserState.
        /// </summary>
        public void updateReportDefinitionInSessionAsync(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken, object userState) {
            // The callback delegate is built on the first Async call and kept in the field, so
            // every later call on this instance reuses the same delegate.
            if ((this.updateReportDefinitionInSessionOperationCompleted == null)) {
                this.updateReportDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateReportDefinitionInSessionOperationCompleted);
            }
            // The array order must match the operation's parameter order, because values are
            // written by position into the wrapped request element; swapping reportAbsPath and
            // bipSessionToken would still compile but send each under the other's element.
            this.InvokeAsync("updateReportDefinitionInSession", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        bipSessionToken}, this.updateReportDefinitionInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// The base class calls this once the asynchronous call ends, posting it through the
        /// synchronization context captured when InvokeAsync ran, so in a UI application the event
        /// fires on the thread that started the call.
        /// </summary>
        private void OnupdateReportDefinitionInSessionOperationCompleted(object arg) {
            if ((this.updateReportDefinitionInSessionCompleted != null)) {
                // The cast holds because this method is registered only as the callback handed to
                // InvokeAsync, which delivers InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // If updateReportDefinitionInSessionCompleted is null, the completed call is dropped without notice, including any
                // Error it carries. Error and Cancelled are passed on in the new args rather than
                // thrown here, so whatever receives them has to check them before reading the
                // result.
                this.updateReportDefinitionInSessionCompleted(this, new updateReportDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sets the wire shape used by all three call styles of this operation: an empty
        /// SOAPAction, literal XML, and parameters wrapped in one element named after the operation
        /// in this namespace. The base class finds these attributes through the operation name
        /// string, so renaming the method without changing that string breaks the Begin and Async
        /// forms too.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeObjectFromCacheInSessionReturn")]
        public bool removeObjectFromCacheInSession(string objectPath, string bipSessionToken) {
            // Blocks the calling thread until the response is parsed. A SOAP fault from the
            // service is thrown here as an exception, so a false result means the service itself
            // answered false.
            object[] results = this.Invoke("removeObjectFromCacheInSession", new object[] {
                        objectPath,
                        bipSessionToken});
            // The removeObjectFromCacheInSessionReturn element is read into results[0] and unboxed
            // to bool.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends the request and returns at once. callback runs when the response is ready, and
        /// asyncState is available on the returned IAsyncResult, which must then go to
        /// EndremoveObjectFromCacheInSession to get the value or the error.
        /// </summary>
        public System.IAsyncResult BeginremoveObjectFromCacheInSession(string objectPath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeObjectFromCacheInSession", new object[] {
                        objectPath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the matching Begin call if needed and rethrows its error, if any, before
        /// unboxing the bool.
        /// </summary>
        public bool EndremoveObjectFromCacheInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState, so the completion event cannot say which of several overlapping
        /// removals finished.
        /// </summary>
        public void removeObjectFromCacheInSessionAsync(string objectPath, string bipSessionToken) {
            this.removeObjectFromCacheInSessionAsync(objectPath, bipSessionToken, null);
        }
        
        /// <summary>
        /// The request runs in the background, and the bool result reaches callers only through
        /// removeObjectFromCacheInSessionCompleted.
        /// </summary>
        public void removeObjectFromCacheInSessionAsync(string objectPath, string bipSessionToken, object userState) {
            // One delegate per operation per instance, created on the first call and shared by all
            // later ones.
            if ((this.removeObjectFromCacheInSessionOperationCompleted == null)) {
                this.removeObjectFromCacheInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveObjectFromCacheInSessionOperationCompleted);
            }
            // objectPath comes before bipSessionToken, following the parameter order of the
            // blocking method whose attributes drive serialization.
            this.InvokeAsync("removeObjectFromCacheInSession", new object[] {
                        objectPath,
                        bipSessionToken}, this.removeObjectFromCacheInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the base-class completion data in this operation's own event args type, passing
        /// Results, Error, Cancelled and UserState on unchanged.
        /// </summary>
        private void OnremoveObjectFromCacheInSessionOperationCompleted(object arg) {
            // If removeObjectFromCacheInSessionCompleted is null, the completion, including any Error, is discarded.
            if ((this.removeObjectFromCacheInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeObjectFromCacheInSessionCompleted(this, new removeObjectFromCacheInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends the createReportFolder operation with userID and password on this one request
        /// instead of a session token; the password is written as an ordinary element in the SOAP
        /// body.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportFolderReturn")]
        public string createReportFolder(string folderAbsolutePath, string userID, string password) {
            // No argument is checked here; each of the three values goes to the serializer exactly
            // as given.
            object[] results = this.Invoke("createReportFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password});
            // The string result is cast rather than unboxed, so a null results[0] comes back as
            // null instead of throwing.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Carries the same path and credentials as the blocking form; the string result is
        /// available only from EndcreateReportFolder with the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegincreateReportFolder(string folderAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createReportFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the same string the blocking createReportFolder would, or rethrows the error the
        /// request ended with.
        /// </summary>
        public string EndcreateReportFolder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Uses a null userState, so completions of overlapping folder creations carry no
        /// identifying state.
        /// </summary>
        public void createReportFolderAsync(string folderAbsolutePath, string userID, string password) {
            this.createReportFolderAsync(folderAbsolutePath, userID, password, null);
        }
        
        /// <summary>
        /// The argument array is built at call time, so reassigning the caller's path or credential
        /// variables afterwards does not change the request already started.
        /// </summary>
        public void createReportFolderAsync(string folderAbsolutePath, string userID, string password, object userState) {
            // Created once per instance and reused by every later createReportFolderAsync call.
            if ((this.createReportFolderOperationCompleted == null)) {
                this.createReportFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportFolderOperationCompleted);
            }
            // Same three values in the same order as the blocking form, plus userState returned
            // later as UserState.
            this.InvokeAsync("createReportFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, this.createReportFolderOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once for each finished createReportFolderAsync call, whether it succeeded, failed
        /// or was cancelled.
        /// </summary>
        private void OncreateReportFolderOperationCompleted(object arg) {
            // If createReportFolderCompleted is null, nothing is raised, and a failed folder creation goes unnoticed.
            if ((this.createReportFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportFolderCompleted(this, new createReportFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session-token form of createReportFolder: the same folder path, with bipSessionToken in
        /// place of userID and password, so two arguments instead of three. This client only
        /// forwards the token and never obtains, checks or refreshes it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportFolderInSessionReturn")]
        public string createReportFolderInSession(string folderAbsolutePath, string bipSessionToken) {
            // folderAbsolutePath first, then bipSessionToken, in the order of the parameter list
            // above.
            object[] results = this.Invoke("createReportFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken});
            // A null string result passes through the cast as null.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Pair with EndcreateReportFolderInSession, passing back this IAsyncResult, to read the
        /// string result or the error.
        /// </summary>
        public System.IAsyncResult BegincreateReportFolderInSession(string folderAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createReportFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the matching Begin call completes and rethrows any error it ended with.
        /// </summary>
        public string EndcreateReportFolderInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Null userState: concurrent calls cannot be distinguished in
        /// createReportFolderInSessionCompleted.
        /// </summary>
        public void createReportFolderInSessionAsync(string folderAbsolutePath, string bipSessionToken) {
            this.createReportFolderInSessionAsync(folderAbsolutePath, bipSessionToken, null);
        }
        
        /// <summary>
        /// Starts the call and returns; the result reaches callers through
        /// createReportFolderInSessionCompleted.
        /// </summary>
        public void createReportFolderInSessionAsync(string folderAbsolutePath, string bipSessionToken, object userState) {
            // Lazily created callback, shared by all createReportFolderInSessionAsync calls on
            // this instance.
            if ((this.createReportFolderInSessionOperationCompleted == null)) {
                this.createReportFolderInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportFolderInSessionOperationCompleted);
            }
            this.InvokeAsync("createReportFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, this.createReportFolderInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Repackages the base-class completion into createReportFolderInSessionCompletedEventArgs
        /// before raising the event.
        /// </summary>
        private void OncreateReportFolderInSessionOperationCompleted(object arg) {
            // If createReportFolderInSessionCompleted is null, the result and any Error are dropped.
            if ((this.createReportFolderInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportFolderInSessionCompleted(this, new createReportFolderInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends a template as binary content with per-call credentials. Because of the
        /// base64Binary data type, templateData is written as base64 text, which grows it by a
        /// third: a 30,000-byte template becomes 40,000 characters. The whole array travels in this
        /// one request.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadTemplateForReportReturn")]
        public bool uploadTemplateForReport(string reportAbsolutePath, string templateName, string templateType, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string userID, string password) {
            // Seven values in fixed order. templateData sits fifth, between locale and userID, and
            // must stay there to land in its element.
            object[] results = this.Invoke("uploadTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        userID,
                        password});
            // The uploadTemplateForReportReturn element, unboxed to bool; faults are thrown by
            // Invoke rather than returned as false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// This overload has no base64Binary attribute on templateData. The base class builds the
        /// request from the attributes on uploadTemplateForReport, found by the operation name, so
        /// the encoding is the same.
        /// </summary>
        public System.IAsyncResult BeginuploadTemplateForReport(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes the matching BeginuploadTemplateForReport call and rethrows its error, if any.
        /// </summary>
        public bool EnduploadTemplateForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards all seven values with a null userState.
        /// </summary>
        public void uploadTemplateForReportAsync(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string userID, string password) {
            this.uploadTemplateForReportAsync(reportAbsolutePath, templateName, templateType, locale, templateData, userID, password, null);
        }
        
        /// <summary>
        /// The same seven values as the blocking call, plus userState, which comes back as
        /// UserState in uploadTemplateForReportCompleted.
        /// </summary>
        public void uploadTemplateForReportAsync(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string userID, string password, object userState) {
            // Created on the first upload and reused by later ones on this instance.
            if ((this.uploadTemplateForReportOperationCompleted == null)) {
                this.uploadTemplateForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadTemplateForReportOperationCompleted);
            }
            this.InvokeAsync("uploadTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        userID,
                        password}, this.uploadTemplateForReportOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the base-class completion data as uploadTemplateForReportCompletedEventArgs.
        /// </summary>
        private void OnuploadTemplateForReportOperationCompleted(object arg) {
            // If uploadTemplateForReportCompleted is null, an upload failure reported through Error is dropped.
            if ((this.uploadTemplateForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadTemplateForReportCompleted(this, new uploadTemplateForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session-token upload of a template. Its parameters differ from uploadTemplateForReport
        /// beyond the credentials: it takes templateFileName and templateName but no templateType,
        /// so moving a caller between the two forms needs more than swapping credentials for a
        /// token.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadTemplateForReportInSessionReturn")]
        public bool uploadTemplateForReportInSession(string reportAbsolutePath, string templateFileName, string templateName, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string bipSessionToken) {
            // Six values. templateFileName is second and templateName third, both strings, so
            // swapping them compiles but sends each under the other's element.
            object[] results = this.Invoke("uploadTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Pair with EnduploadTemplateForReportInSession using the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginuploadTemplateForReportInSession(string reportAbsolutePath, string templateFileName, string templateName, string locale, byte[] templateData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the upload if it is still running, rethrows its error, then unboxes the bool.
        /// </summary>
        public bool EnduploadTemplateForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Null userState variant; completions carry no identifying state.
        /// </summary>
        public void uploadTemplateForReportInSessionAsync(string reportAbsolutePath, string templateFileName, string templateName, string locale, byte[] templateData, string bipSessionToken) {
            this.uploadTemplateForReportInSessionAsync(reportAbsolutePath, templateFileName, templateName, locale, templateData, bipSessionToken, null);
        }
        
        /// <summary>
        /// Returns immediately; the result comes only through
        /// uploadTemplateForReportInSessionCompleted.
        /// </summary>
        public void uploadTemplateForReportInSessionAsync(string reportAbsolutePath, string templateFileName, string templateName, string locale, byte[] templateData, string bipSessionToken, object userState) {
            // One shared delegate per instance for this operation.
            if ((this.uploadTemplateForReportInSessionOperationCompleted == null)) {
                this.uploadTemplateForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadTemplateForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken}, this.uploadTemplateForReportInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the base-class completion in uploadTemplateForReportInSessionCompletedEventArgs.
        /// </summary>
        private void OnuploadTemplateForReportInSessionOperationCompleted(object arg) {
            // If uploadTemplateForReportInSessionCompleted is null, the completed call and its Error are discarded.
            if ((this.uploadTemplateForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadTemplateForReportInSessionCompleted(this, new uploadTemplateForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Removes the template named by templateFileName from the report at reportAbsolutePath,
        /// authenticating with userID and password on this request. The bool is the service's
        /// answer, while faults are thrown.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeTemplateForReportReturn")]
        public bool removeTemplateForReport(string reportAbsolutePath, string templateFileName, string userID, string password) {
            // Four values in declared order: path, file name, then the two credentials.
            object[] results = this.Invoke("removeTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Begin form of the removal; the outcome is read with EndremoveTemplateForReport.
        /// </summary>
        public System.IAsyncResult BeginremoveTemplateForReport(string reportAbsolutePath, string templateFileName, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any error from the matching Begin call before unboxing the result.
        /// </summary>
        public bool EndremoveTemplateForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Null userState variant of the removal.
        /// </summary>
        public void removeTemplateForReportAsync(string reportAbsolutePath, string templateFileName, string userID, string password) {
            this.removeTemplateForReportAsync(reportAbsolutePath, templateFileName, userID, password, null);
        }
        
        /// <summary>
        /// Starts the removal and returns; the outcome arrives through
        /// removeTemplateForReportCompleted.
        /// </summary>
        public void removeTemplateForReportAsync(string reportAbsolutePath, string templateFileName, string userID, string password, object userState) {
            // Built once per instance and reused.
            if ((this.removeTemplateForReportOperationCompleted == null)) {
                this.removeTemplateForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveTemplateForReportOperationCompleted);
            }
            this.InvokeAsync("removeTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        userID,
                        password}, this.removeTemplateForReportOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raised once per finished removal, with Results, Error, Cancelled and UserState passed
        /// through.
        /// </summary>
        private void OnremoveTemplateForReportOperationCompleted(object arg) {
            // If removeTemplateForReportCompleted is null, the completed removal is dropped without notice.
            if ((this.removeTemplateForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeTemplateForReportCompleted(this, new removeTemplateForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session-token form of removeTemplateForReport: the same path and file name, with
        /// bipSessionToken replacing the credentials.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeTemplateForReportInSessionReturn")]
        public bool removeTemplateForReportInSession(string reportAbsolutePath, string templateFileName, string bipSessionToken) {
            // Three values; bipSessionToken is last.
            object[] results = this.Invoke("removeTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Pair with EndremoveTemplateForReportInSession to read the bool or the error.
        /// </summary>
        public System.IAsyncResult BeginremoveTemplateForReportInSession(string reportAbsolutePath, string templateFileName, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the matching call ends and rethrows its error, if any.
        /// </summary>
        public bool EndremoveTemplateForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void removeTemplateForReportInSessionAsync(string reportAbsolutePath, string templateFileName, string bipSessionToken) {
            this.removeTemplateForReportInSessionAsync(reportAbsolutePath, templateFileName, bipSessionToken, null);
        }
        
        /// <summary>
        /// The result is reported only through removeTemplateForReportInSessionCompleted.
        /// </summary>
        public void removeTemplateForReportInSessionAsync(string reportAbsolutePath, string templateFileName, string bipSessionToken, object userState) {
            // Lazily created callback shared by all calls on this instance.
            if ((this.removeTemplateForReportInSessionOperationCompleted == null)) {
                this.removeTemplateForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveTemplateForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("removeTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        bipSessionToken}, this.removeTemplateForReportInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Repackages the completion data into this operation's event args.
        /// </summary>
        private void OnremoveTemplateForReportInSessionOperationCompleted(object arg) {
            // If removeTemplateForReportInSessionCompleted is null, the result and any Error are discarded.
            if ((this.removeTemplateForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeTemplateForReportInSessionCompleted(this, new removeTemplateForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends one data chunk for fileID. A base64 byte array and a plain string are both sent in
        /// the same request, and neither is checked for null here. No credentials or token travel
        /// with this call; fileID is the only identifier sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadReportDataChunkReturn")]
        public string uploadReportDataChunk(string fileID, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] reportDataChunk, string reportRawDataChunk) {
            // Order is fileID, reportDataChunk, reportRawDataChunk. Because of base64, a
            // 6,000-byte reportDataChunk adds 8,000 characters to the request body.
            object[] results = this.Invoke("uploadReportDataChunk", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk});
            // The string result is cast, so a null value is returned as null.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Begin form of the chunk upload; the string result is read with EnduploadReportDataChunk.
        /// </summary>
        public System.IAsyncResult BeginuploadReportDataChunk(string fileID, byte[] reportDataChunk, string reportRawDataChunk, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadReportDataChunk", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any error from the matching Begin call, then returns the string result.
        /// </summary>
        public string EnduploadReportDataChunk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Null userState, so overlapping chunk uploads cannot be matched to their completions by
        /// state.
        /// </summary>
        public void uploadReportDataChunkAsync(string fileID, byte[] reportDataChunk, string reportRawDataChunk) {
            this.uploadReportDataChunkAsync(fileID, reportDataChunk, reportRawDataChunk, null);
        }
        
        /// <summary>
        /// A distinct userState per chunk is what lets the completion event tell which chunk
        /// finished.
        /// </summary>
        public void uploadReportDataChunkAsync(string fileID, byte[] reportDataChunk, string reportRawDataChunk, object userState) {
            // Created once per instance and reused for every chunk.
            if ((this.uploadReportDataChunkOperationCompleted == null)) {
                this.uploadReportDataChunkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportDataChunkOperationCompleted);
            }
            this.InvokeAsync("uploadReportDataChunk", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk}, this.uploadReportDataChunkOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the base-class completion data as uploadReportDataChunkCompletedEventArgs.
        /// </summary>
        private void OnuploadReportDataChunkOperationCompleted(object arg) {
            // If uploadReportDataChunkCompleted is null, the chunk upload result is lost. A caller sending chunks in order
            // then has no signal to send the next one.
            if ((this.uploadReportDataChunkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadReportDataChunkCompleted(this, new uploadReportDataChunkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Asks for the data of fileID starting at beginIdx with length size. Both ints are sent as
        /// given with no range check here, so negative or oversized values reach the service
        /// unchanged. The response is deserialized into a ReportDataChunk.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadReportDataChunkReturn")]
        public ReportDataChunk downloadReportDataChunk(string fileID, int beginIdx, int size) {
            // beginIdx and size are boxed into the array and written as XML integers, so beginIdx
            // 0 and size 4096 appear as the text 0 and 4096 in their elements.
            object[] results = this.Invoke("downloadReportDataChunk", new object[] {
                        fileID,
                        beginIdx,
                        size});
            // A reference-type cast, so a null results[0] passes through as null instead of
            // throwing.
            return ((ReportDataChunk)(results[0]));
        }
        
        /// <summary>
        /// Begin form of the chunk download; the ReportDataChunk comes from
        /// EnddownloadReportDataChunk.
        /// </summary>
        public System.IAsyncResult BegindownloadReportDataChunk(string fileID, int beginIdx, int size, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadReportDataChunk", new object[] {
                        fileID,
                        beginIdx,
                        size}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the matching download, rethrows its error, then returns the deserialized
        /// chunk.
        /// </summary>
        public ReportDataChunk EnddownloadReportDataChunk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDataChunk)(results[0]));
        }
        
        /// <summary>
        /// Null userState, so overlapping downloads cannot be told apart in the event by state.
        /// </summary>
        public void downloadReportDataChunkAsync(string fileID, int beginIdx, int size) {
            this.downloadReportDataChunkAsync(fileID, beginIdx, size, null);
        }
        
        /// <summary>
        /// Passing, for example, the beginIdx value as userState lets the completion event show
        /// which slice arrived.
        /// </summary>
        public void downloadReportDataChunkAsync(string fileID, int beginIdx, int size, object userState) {
            // One delegate per instance, built on the first download.
            if ((this.downloadReportDataChunkOperationCompleted == null)) {
                this.downloadReportDataChunkOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadReportDataChunkOperationCompleted);
            }
            this.InvokeAsync("downloadReportDataChunk", new object[] {
                        fileID,
                        beginIdx,
                        size}, this.downloadReportDataChunkOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the completion in downloadReportDataChunkCompletedEventArgs before raising the
        /// event.
        /// </summary>
        private void OndownloadReportDataChunkOperationCompleted(object arg) {
            // If downloadReportDataChunkCompleted is null, the downloaded chunk is discarded with the rest of the completion.
            if ((this.downloadReportDataChunkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadReportDataChunkCompleted(this, new downloadReportDataChunkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends a report as one zipped byte array to the folder given by folderAbsolutePathURL,
        /// with per-call credentials. The archive is base64-encoded in full in this single request,
        /// so a 3,000,000-byte archive becomes 4,000,000 characters of body text. The returned
        /// string is passed back as-is.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadReportReturn")]
        public string uploadReport(string reportName, string folderAbsolutePathURL, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] reportZippedData, string userID, string password) {
            // reportName comes first and the zipped data third, with userID and password last.
            object[] results = this.Invoke("uploadReport", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        reportZippedData,
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Begin form of the report upload; the string result comes from EnduploadReport.
        /// </summary>
        public System.IAsyncResult BeginuploadReport(string reportName, string folderAbsolutePathURL, byte[] reportZippedData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadReport", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        reportZippedData,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any error from the upload, then returns the string result.
        /// </summary>
        public string EnduploadReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Null userState variant of the report upload.
        /// </summary>
        public void uploadReportAsync(string reportName, string folderAbsolutePathURL, byte[] reportZippedData, string userID, string password) {
            this.uploadReportAsync(reportName, folderAbsolutePathURL, reportZippedData, userID, password, null);
        }
        
        /// <summary>
        /// The call returns at once; the result and any error are reported through
        /// uploadReportCompleted.
        /// </summary>
        public void uploadReportAsync(string reportName, string folderAbsolutePathURL, byte[] reportZippedData, string userID, string password, object userState) {
            // Created once per instance and reused by later uploads.
            if ((this.uploadReportOperationCompleted == null)) {
                this.uploadReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportOperationCompleted);
            }
            this.InvokeAsync("uploadReport", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        reportZippedData,
                        userID,
                        password}, this.uploadReportOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards Results, Error, Cancelled and UserState as uploadReportCompletedEventArgs.
        /// </summary>
        private void OnuploadReportOperationCompleted(object arg) {
            // If uploadReportCompleted is null, the upload result and any Error are dropped.
            if ((this.uploadReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadReportCompleted(this, new uploadReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Session form of uploadReport: the same name, folder and archive, with bipSessionToken in
        /// place of userID and password.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadReportInSessionReturn")]
        public string uploadReportInSession(string reportName, string folderAbsolutePathURL, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] reportZippedData, string bipSessionToken) {
            // Four values; the token takes the place of the two credential elements at the end.
            object[] results = this.Invoke("uploadReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        reportZippedData,
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Pair with EnduploadReportInSession to get the string result or the error.
        /// </summary>
        public System.IAsyncResult BeginuploadReportInSession(string reportName, string folderAbsolutePathURL, byte[] reportZippedData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        reportZippedData,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the matching upload finishes and rethrows its error, if any.
        /// </summary>
        public string EnduploadReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void uploadReportInSessionAsync(string reportName, string folderAbsolutePathURL, byte[] reportZippedData, string bipSessionToken) {
            this.uploadReportInSessionAsync(reportName, folderAbsolutePathURL, reportZippedData, bipSessionToken, null);
        }
        
        /// <summary>
        /// Returns at once; the result reaches callers only through uploadReportInSessionCompleted.
        /// </summary>
        public void uploadReportInSessionAsync(string reportName, string folderAbsolutePathURL, byte[] reportZippedData, string bipSessionToken, object userState) {
            // One shared delegate per instance.
            if ((this.uploadReportInSessionOperationCompleted == null)) {
                this.uploadReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        reportZippedData,
                        bipSessionToken}, this.uploadReportInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Repackages the base-class completion for uploadReportInSessionCompleted.
        /// </summary>
        private void OnuploadReportInSessionOperationCompleted(object arg) {
            // If uploadReportInSessionCompleted is null, the completed upload is discarded.
            if ((this.uploadReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadReportInSessionCompleted(this, new uploadReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends the deleteReportInSession operation for reportAbsolutePath under the session
        /// token. A false result is the service's answer, while faults are thrown by Invoke.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteReportInSessionReturn")]
        public bool deleteReportInSession(string reportAbsolutePath, string bipSessionToken) {
            // Path first, then token, in the order of the parameter list.
            object[] results = this.Invoke("deleteReportInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Begin form of the deletion; read the outcome with EnddeleteReportInSession.
        /// </summary>
        public System.IAsyncResult BegindeleteReportInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteReportInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any error from the matching Begin call before unboxing the bool.
        /// </summary>
        public bool EnddeleteReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Null userState variant of the deletion.
        /// </summary>
        public void deleteReportInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            this.deleteReportInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        /// <summary>
        /// The outcome is reported only through deleteReportInSessionCompleted.
        /// </summary>
        public void deleteReportInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            // Created on the first deletion and reused afterwards.
            if ((this.deleteReportInSessionOperationCompleted == null)) {
                this.deleteReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteReportInSessionOperationCompleted);
            }
            this.InvokeAsync("deleteReportInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.deleteReportInSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the completion data in deleteReportInSessionCompletedEventArgs.
        /// </summary>
        private void OndeleteReportInSessionOperationCompleted(object arg) {
            // If deleteReportInSessionCompleted is null, the deletion result and any Error are dropped.
            if ((this.deleteReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteReportInSessionCompleted(this, new deleteReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends the deleteFolder operation for folderAbsolutePath with userID and password on this
        /// request; the password is written as an ordinary element of the SOAP body.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", ResponseNamespace="http://xmlns.oracle.com/oxp/service/PublicReportService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteFolderReturn")]
        public bool deleteFolder(string folderAbsolutePath, string userID, string password) {
            // Three values in declared order: path, then the two credentials.
            object[] results = this.Invoke("deleteFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password});
            // Unboxes the deleteFolderReturn element; an error is thrown by Invoke rather than
            // returned as false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Begin form of the folder deletion; finish it with EnddeleteFolder and this IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegindeleteFolder(string folderAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the deletion if it is still running and rethrows its error, if any.
        /// </summary>
        public bool EnddeleteFolder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the userState overload with null, so completions of overlapping deletions
        /// carry no identifying state.
        /// </summary>
        public void deleteFolderAsync(string folderAbsolutePath, string userID, string password) {
            this.deleteFolderAsync(folderAbsolutePath, userID, password, null);
        }
    }
}
