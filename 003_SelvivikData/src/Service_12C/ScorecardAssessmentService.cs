namespace Selvivik.Data.Service_12C {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ScorecardAssessmentService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    public class ScorecardAssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback executeScorecardOperationCompleted;
        
        private System.Threading.SendOrPostCallback fetchScorecardAssessmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback cancelScorecardAssessmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback closeScorecardAssessmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback generateKPIDrillToOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScorecardKPIDimensionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScorecardViewDimensionsOperationCompleted;
        
        /// <remarks/>
        public ScorecardAssessmentService(string url) {
            this.Url = url + "?SoapImpl=scorecardAssessmentService";
        }
        
        /// <remarks/>
        public event executeScorecardCompletedEventHandler executeScorecardCompleted;
        
        /// <remarks/>
        public event fetchScorecardAssessmentCompletedEventHandler fetchScorecardAssessmentCompleted;
        
        /// <remarks/>
        public event cancelScorecardAssessmentCompletedEventHandler cancelScorecardAssessmentCompleted;
        
        /// <remarks/>
        public event closeScorecardAssessmentCompletedEventHandler closeScorecardAssessmentCompleted;
        
        /// <remarks/>
        public event generateKPIDrillToCompletedEventHandler generateKPIDrillToCompleted;
        
        /// <remarks/>
        public event getScorecardKPIDimensionsCompletedEventHandler getScorecardKPIDimensionsCompleted;
        
        /// <remarks/>
        public event getScorecardViewDimensionsCompletedEventHandler getScorecardViewDimensionsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeScorecard", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="executeScorecardResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ScorecardExecutionStatus executeScorecard(ScorecardExecutionOptions executionOptions, string scorecardPath, [System.Xml.Serialization.XmlArrayItemAttribute("scorecardNode", IsNullable=false)] ScorecardNode[] nodeList, [System.Xml.Serialization.XmlArrayItemAttribute("variable", IsNullable=false)] ScorecardVariable[] variableList, [System.Xml.Serialization.XmlArrayItemAttribute("kpiColumnName", IsNullable=false)] KPIColumnName[] kpiColumnList, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeScorecard", new object[] {
                        executionOptions,
                        scorecardPath,
                        nodeList,
                        variableList,
                        kpiColumnList,
                        sessionID});
            return ((ScorecardExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexecuteScorecard(ScorecardExecutionOptions executionOptions, string scorecardPath, ScorecardNode[] nodeList, ScorecardVariable[] variableList, KPIColumnName[] kpiColumnList, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeScorecard", new object[] {
                        executionOptions,
                        scorecardPath,
                        nodeList,
                        variableList,
                        kpiColumnList,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardExecutionStatus EndexecuteScorecard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public void executeScorecardAsync(ScorecardExecutionOptions executionOptions, string scorecardPath, ScorecardNode[] nodeList, ScorecardVariable[] variableList, KPIColumnName[] kpiColumnList, string sessionID) {
            this.executeScorecardAsync(executionOptions, scorecardPath, nodeList, variableList, kpiColumnList, sessionID, null);
        }
        
        /// <remarks/>
        public void executeScorecardAsync(ScorecardExecutionOptions executionOptions, string scorecardPath, ScorecardNode[] nodeList, ScorecardVariable[] variableList, KPIColumnName[] kpiColumnList, string sessionID, object userState) {
            if ((this.executeScorecardOperationCompleted == null)) {
                this.executeScorecardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteScorecardOperationCompleted);
            }
            this.InvokeAsync("executeScorecard", new object[] {
                        executionOptions,
                        scorecardPath,
                        nodeList,
                        variableList,
                        kpiColumnList,
                        sessionID}, this.executeScorecardOperationCompleted, userState);
        }
        
        private void OnexecuteScorecardOperationCompleted(object arg) {
            if ((this.executeScorecardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeScorecardCompleted(this, new executeScorecardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#fetchScorecardAssessment", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="fetchScorecardAssessmentResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ScorecardExecutionStatus fetchScorecardAssessment(string scorecardExecutionID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("fetchScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID});
            return ((ScorecardExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginfetchScorecardAssessment(string scorecardExecutionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("fetchScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardExecutionStatus EndfetchScorecardAssessment(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public void fetchScorecardAssessmentAsync(string scorecardExecutionID, string sessionID) {
            this.fetchScorecardAssessmentAsync(scorecardExecutionID, sessionID, null);
        }
        
        /// <remarks/>
        public void fetchScorecardAssessmentAsync(string scorecardExecutionID, string sessionID, object userState) {
            if ((this.fetchScorecardAssessmentOperationCompleted == null)) {
                this.fetchScorecardAssessmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfetchScorecardAssessmentOperationCompleted);
            }
            this.InvokeAsync("fetchScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID}, this.fetchScorecardAssessmentOperationCompleted, userState);
        }
        
        private void OnfetchScorecardAssessmentOperationCompleted(object arg) {
            if ((this.fetchScorecardAssessmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.fetchScorecardAssessmentCompleted(this, new fetchScorecardAssessmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#cancelScorecardAssessment", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="cancelScorecardAssessmentResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ScorecardCancelationStatus cancelScorecardAssessment(string scorecardExecutionID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("cancelScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID});
            return ((ScorecardCancelationStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincancelScorecardAssessment(string scorecardExecutionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("cancelScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardCancelationStatus EndcancelScorecardAssessment(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardCancelationStatus)(results[0]));
        }
        
        /// <remarks/>
        public void cancelScorecardAssessmentAsync(string scorecardExecutionID, string sessionID) {
            this.cancelScorecardAssessmentAsync(scorecardExecutionID, sessionID, null);
        }
        
        /// <remarks/>
        public void cancelScorecardAssessmentAsync(string scorecardExecutionID, string sessionID, object userState) {
            if ((this.cancelScorecardAssessmentOperationCompleted == null)) {
                this.cancelScorecardAssessmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OncancelScorecardAssessmentOperationCompleted);
            }
            this.InvokeAsync("cancelScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID}, this.cancelScorecardAssessmentOperationCompleted, userState);
        }
        
        private void OncancelScorecardAssessmentOperationCompleted(object arg) {
            if ((this.cancelScorecardAssessmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.cancelScorecardAssessmentCompleted(this, new cancelScorecardAssessmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#closeScorecardAssessment", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="closeScorecardAssessmentResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ScorecardCloseStatus closeScorecardAssessment(string scorecardExecutionID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("closeScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID});
            return ((ScorecardCloseStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincloseScorecardAssessment(string scorecardExecutionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("closeScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardCloseStatus EndcloseScorecardAssessment(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardCloseStatus)(results[0]));
        }
        
        /// <remarks/>
        public void closeScorecardAssessmentAsync(string scorecardExecutionID, string sessionID) {
            this.closeScorecardAssessmentAsync(scorecardExecutionID, sessionID, null);
        }
        
        /// <remarks/>
        public void closeScorecardAssessmentAsync(string scorecardExecutionID, string sessionID, object userState) {
            if ((this.closeScorecardAssessmentOperationCompleted == null)) {
                this.closeScorecardAssessmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OncloseScorecardAssessmentOperationCompleted);
            }
            this.InvokeAsync("closeScorecardAssessment", new object[] {
                        scorecardExecutionID,
                        sessionID}, this.closeScorecardAssessmentOperationCompleted, userState);
        }
        
        private void OncloseScorecardAssessmentOperationCompleted(object arg) {
            if ((this.closeScorecardAssessmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.closeScorecardAssessmentCompleted(this, new closeScorecardAssessmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#generateKPIDrillTo", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="generateKPIDrillToResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ScorecardGenerateDrillToStatus generateKPIDrillTo(string scorecardPath, string nodeID, string nodeType, string reportPath, [System.Xml.Serialization.XmlArrayItemAttribute("variable", IsNullable=false)] ScorecardVariable[] variableList, [System.Xml.Serialization.XmlArrayItemAttribute("kpiColumnName", IsNullable=false)] KPIColumnName[] kpiColumnList, bool isDrillTo, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("generateKPIDrillTo", new object[] {
                        scorecardPath,
                        nodeID,
                        nodeType,
                        reportPath,
                        variableList,
                        kpiColumnList,
                        isDrillTo,
                        sessionID});
            return ((ScorecardGenerateDrillToStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingenerateKPIDrillTo(string scorecardPath, string nodeID, string nodeType, string reportPath, ScorecardVariable[] variableList, KPIColumnName[] kpiColumnList, bool isDrillTo, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("generateKPIDrillTo", new object[] {
                        scorecardPath,
                        nodeID,
                        nodeType,
                        reportPath,
                        variableList,
                        kpiColumnList,
                        isDrillTo,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardGenerateDrillToStatus EndgenerateKPIDrillTo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardGenerateDrillToStatus)(results[0]));
        }
        
        /// <remarks/>
        public void generateKPIDrillToAsync(string scorecardPath, string nodeID, string nodeType, string reportPath, ScorecardVariable[] variableList, KPIColumnName[] kpiColumnList, bool isDrillTo, string sessionID) {
            this.generateKPIDrillToAsync(scorecardPath, nodeID, nodeType, reportPath, variableList, kpiColumnList, isDrillTo, sessionID, null);
        }
        
        /// <remarks/>
        public void generateKPIDrillToAsync(string scorecardPath, string nodeID, string nodeType, string reportPath, ScorecardVariable[] variableList, KPIColumnName[] kpiColumnList, bool isDrillTo, string sessionID, object userState) {
            if ((this.generateKPIDrillToOperationCompleted == null)) {
                this.generateKPIDrillToOperationCompleted = new System.Threading.SendOrPostCallback(this.OngenerateKPIDrillToOperationCompleted);
            }
            this.InvokeAsync("generateKPIDrillTo", new object[] {
                        scorecardPath,
                        nodeID,
                        nodeType,
                        reportPath,
                        variableList,
                        kpiColumnList,
                        isDrillTo,
                        sessionID}, this.generateKPIDrillToOperationCompleted, userState);
        }
        
        private void OngenerateKPIDrillToOperationCompleted(object arg) {
            if ((this.generateKPIDrillToCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.generateKPIDrillToCompleted(this, new generateKPIDrillToCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getScorecardKPIDimensions", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getScorecardKPIDimensionsResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ScorecardDimensionReference", IsNullable=false)]
        [return: System.Xml.Serialization.XmlArray("return")]
        public ScorecardDimensionReferencesScorecardDimensionReference[] getScorecardKPIDimensions(string scorecardPath, [System.ComponentModel.DefaultValueAttribute(false)] bool getFresh, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getScorecardKPIDimensions", new object[] {
                        scorecardPath,
                        getFresh,
                        sessionID});
            return ((ScorecardDimensionReferencesScorecardDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScorecardKPIDimensions(string scorecardPath, bool getFresh, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getScorecardKPIDimensions", new object[] {
                        scorecardPath,
                        getFresh,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardDimensionReferencesScorecardDimensionReference[] EndgetScorecardKPIDimensions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardDimensionReferencesScorecardDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public void getScorecardKPIDimensionsAsync(string scorecardPath, bool getFresh, string sessionID) {
            this.getScorecardKPIDimensionsAsync(scorecardPath, getFresh, sessionID, null);
        }
        
        /// <remarks/>
        public void getScorecardKPIDimensionsAsync(string scorecardPath, bool getFresh, string sessionID, object userState) {
            if ((this.getScorecardKPIDimensionsOperationCompleted == null)) {
                this.getScorecardKPIDimensionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScorecardKPIDimensionsOperationCompleted);
            }
            this.InvokeAsync("getScorecardKPIDimensions", new object[] {
                        scorecardPath,
                        getFresh,
                        sessionID}, this.getScorecardKPIDimensionsOperationCompleted, userState);
        }
        
        private void OngetScorecardKPIDimensionsOperationCompleted(object arg) {
            if ((this.getScorecardKPIDimensionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getScorecardKPIDimensionsCompleted(this, new getScorecardKPIDimensionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getScorecardViewDimensions", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getScorecardViewDimensionsResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("ScorecardDimensionReference", IsNullable=false)]
        [return: System.Xml.Serialization.XmlArray("return")]
        public ScorecardDimensionReferencesScorecardDimensionReference[] getScorecardViewDimensions(ScorecardViewType type, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string scorecardViewPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string scorecardViewXML, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getScorecardViewDimensions", new object[] {
                        type,
                        scorecardViewPath,
                        scorecardViewXML,
                        sessionID});
            return ((ScorecardDimensionReferencesScorecardDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScorecardViewDimensions(ScorecardViewType type, string scorecardViewPath, string scorecardViewXML, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getScorecardViewDimensions", new object[] {
                        type,
                        scorecardViewPath,
                        scorecardViewXML,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardDimensionReferencesScorecardDimensionReference[] EndgetScorecardViewDimensions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ScorecardDimensionReferencesScorecardDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public void getScorecardViewDimensionsAsync(ScorecardViewType type, string scorecardViewPath, string scorecardViewXML, string sessionID) {
            this.getScorecardViewDimensionsAsync(type, scorecardViewPath, scorecardViewXML, sessionID, null);
        }
        
        /// <remarks/>
        public void getScorecardViewDimensionsAsync(ScorecardViewType type, string scorecardViewPath, string scorecardViewXML, string sessionID, object userState) {
            if ((this.getScorecardViewDimensionsOperationCompleted == null)) {
                this.getScorecardViewDimensionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScorecardViewDimensionsOperationCompleted);
            }
            this.InvokeAsync("getScorecardViewDimensions", new object[] {
                        type,
                        scorecardViewPath,
                        scorecardViewXML,
                        sessionID}, this.getScorecardViewDimensionsOperationCompleted, userState);
        }
        
        private void OngetScorecardViewDimensionsOperationCompleted(object arg) {
            if ((this.getScorecardViewDimensionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getScorecardViewDimensionsCompleted(this, new getScorecardViewDimensionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
