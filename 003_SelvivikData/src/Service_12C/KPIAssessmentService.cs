namespace Selvivik.Data.Service_12C {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="KPIAssessmentService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlInclude(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlInclude(typeof(AssessmentOverrideStatus))]
    public class KPIAssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback executeKPIOperationCompleted;
        
        private System.Threading.SendOrPostCallback generateDrillToOperationCompleted;
        
        private System.Threading.SendOrPostCallback fetchKPIAssessmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback cancelKPIExecutionOperationCompleted;
        
        private System.Threading.SendOrPostCallback executeKPIDimensionLOVQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback fetchNextKPIDimensionLOVOperationCompleted;
        
        private System.Threading.SendOrPostCallback getKPIWatchlistDimensionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getKPIContributionWheelDimensionsOperationCompleted;

        /// <remarks/>
        public KPIAssessmentService(string url)
        {
            this.Url = url+"?SoapImpl=kpiAssessmentService";
        }
        
        /// <remarks/>
        public event executeKPICompletedEventHandler executeKPICompleted;
        
        /// <remarks/>
        public event generateDrillToCompletedEventHandler generateDrillToCompleted;
        
        /// <remarks/>
        public event fetchKPIAssessmentCompletedEventHandler fetchKPIAssessmentCompleted;
        
        /// <remarks/>
        public event cancelKPIExecutionCompletedEventHandler cancelKPIExecutionCompleted;
        
        /// <remarks/>
        public event executeKPIDimensionLOVQueryCompletedEventHandler executeKPIDimensionLOVQueryCompleted;
        
        /// <remarks/>
        public event fetchNextKPIDimensionLOVCompletedEventHandler fetchNextKPIDimensionLOVCompleted;
        
        /// <remarks/>
        public event getKPIWatchlistDimensionsCompletedEventHandler getKPIWatchlistDimensionsCompleted;
        
        /// <remarks/>
        public event getKPIContributionWheelDimensionsCompletedEventHandler getKPIContributionWheelDimensionsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeKPI", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="executeKPIResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public KPIExecutionStatus executeKPI(KPIExecutionOptions executionOptions, [System.Xml.Serialization.XmlArrayItemAttribute("kpiRequest", IsNullable=false)] KPIRequest[] kpiRequestList, [System.Xml.Serialization.XmlArrayItemAttribute("kpiColumnName", IsNullable=false)] KPIColumnName[] kpiColumnList, [System.Xml.Serialization.XmlArrayItemAttribute("variable", IsNullable=false)] KPIVariable[] kpiVariableList, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeKPI", new object[] {
                        executionOptions,
                        kpiRequestList,
                        kpiColumnList,
                        kpiVariableList,
                        sessionID});
            return ((KPIExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexecuteKPI(KPIExecutionOptions executionOptions, KPIRequest[] kpiRequestList, KPIColumnName[] kpiColumnList, KPIVariable[] kpiVariableList, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeKPI", new object[] {
                        executionOptions,
                        kpiRequestList,
                        kpiColumnList,
                        kpiVariableList,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIExecutionStatus EndexecuteKPI(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public void executeKPIAsync(KPIExecutionOptions executionOptions, KPIRequest[] kpiRequestList, KPIColumnName[] kpiColumnList, KPIVariable[] kpiVariableList, string sessionID) {
            this.executeKPIAsync(executionOptions, kpiRequestList, kpiColumnList, kpiVariableList, sessionID, null);
        }
        
        /// <remarks/>
        public void executeKPIAsync(KPIExecutionOptions executionOptions, KPIRequest[] kpiRequestList, KPIColumnName[] kpiColumnList, KPIVariable[] kpiVariableList, string sessionID, object userState) {
            if ((this.executeKPIOperationCompleted == null)) {
                this.executeKPIOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteKPIOperationCompleted);
            }
            this.InvokeAsync("executeKPI", new object[] {
                        executionOptions,
                        kpiRequestList,
                        kpiColumnList,
                        kpiVariableList,
                        sessionID}, this.executeKPIOperationCompleted, userState);
        }
        
        private void OnexecuteKPIOperationCompleted(object arg) {
            if ((this.executeKPICompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeKPICompleted(this, new executeKPICompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#generateDrillTo", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="generateDrillToResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public KPIGenerateDrillToStatus generateDrillTo(KPIRequest kpiRequest, [System.Xml.Serialization.XmlArrayItemAttribute("kpiColumnName", IsNullable=false)] KPIColumnName[] kpiColumnList, [System.Xml.Serialization.XmlArrayItemAttribute("variable", IsNullable=false)] KPIVariable[] kpiVariableList, string reportPath, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("generateDrillTo", new object[] {
                        kpiRequest,
                        kpiColumnList,
                        kpiVariableList,
                        reportPath,
                        sessionID});
            return ((KPIGenerateDrillToStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingenerateDrillTo(KPIRequest kpiRequest, KPIColumnName[] kpiColumnList, KPIVariable[] kpiVariableList, string reportPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("generateDrillTo", new object[] {
                        kpiRequest,
                        kpiColumnList,
                        kpiVariableList,
                        reportPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIGenerateDrillToStatus EndgenerateDrillTo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIGenerateDrillToStatus)(results[0]));
        }
        
        /// <remarks/>
        public void generateDrillToAsync(KPIRequest kpiRequest, KPIColumnName[] kpiColumnList, KPIVariable[] kpiVariableList, string reportPath, string sessionID) {
            this.generateDrillToAsync(kpiRequest, kpiColumnList, kpiVariableList, reportPath, sessionID, null);
        }
        
        /// <remarks/>
        public void generateDrillToAsync(KPIRequest kpiRequest, KPIColumnName[] kpiColumnList, KPIVariable[] kpiVariableList, string reportPath, string sessionID, object userState) {
            if ((this.generateDrillToOperationCompleted == null)) {
                this.generateDrillToOperationCompleted = new System.Threading.SendOrPostCallback(this.OngenerateDrillToOperationCompleted);
            }
            this.InvokeAsync("generateDrillTo", new object[] {
                        kpiRequest,
                        kpiColumnList,
                        kpiVariableList,
                        reportPath,
                        sessionID}, this.generateDrillToOperationCompleted, userState);
        }
        
        private void OngenerateDrillToOperationCompleted(object arg) {
            if ((this.generateDrillToCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.generateDrillToCompleted(this, new generateDrillToCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#fetchKPIAssessment", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="fetchKPIAssessmentResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public KPIExecutionStatus fetchKPIAssessment(string kpiExecutionID, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("fetchKPIAssessment", new object[] {
                        kpiExecutionID,
                        sessionID});
            return ((KPIExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginfetchKPIAssessment(string kpiExecutionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("fetchKPIAssessment", new object[] {
                        kpiExecutionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIExecutionStatus EndfetchKPIAssessment(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public void fetchKPIAssessmentAsync(string kpiExecutionID, string sessionID) {
            this.fetchKPIAssessmentAsync(kpiExecutionID, sessionID, null);
        }
        
        /// <remarks/>
        public void fetchKPIAssessmentAsync(string kpiExecutionID, string sessionID, object userState) {
            if ((this.fetchKPIAssessmentOperationCompleted == null)) {
                this.fetchKPIAssessmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfetchKPIAssessmentOperationCompleted);
            }
            this.InvokeAsync("fetchKPIAssessment", new object[] {
                        kpiExecutionID,
                        sessionID}, this.fetchKPIAssessmentOperationCompleted, userState);
        }
        
        private void OnfetchKPIAssessmentOperationCompleted(object arg) {
            if ((this.fetchKPIAssessmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.fetchKPIAssessmentCompleted(this, new fetchKPIAssessmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#cancelKPIExecution", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="cancelKPIExecutionResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public KPICancelationStatus cancelKPIExecution(string kpiExecutionID, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("cancelKPIExecution", new object[] {
                        kpiExecutionID,
                        sessionID});
            return ((KPICancelationStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincancelKPIExecution(string kpiExecutionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("cancelKPIExecution", new object[] {
                        kpiExecutionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPICancelationStatus EndcancelKPIExecution(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPICancelationStatus)(results[0]));
        }
        
        /// <remarks/>
        public void cancelKPIExecutionAsync(string kpiExecutionID, string sessionID) {
            this.cancelKPIExecutionAsync(kpiExecutionID, sessionID, null);
        }
        
        /// <remarks/>
        public void cancelKPIExecutionAsync(string kpiExecutionID, string sessionID, object userState) {
            if ((this.cancelKPIExecutionOperationCompleted == null)) {
                this.cancelKPIExecutionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncancelKPIExecutionOperationCompleted);
            }
            this.InvokeAsync("cancelKPIExecution", new object[] {
                        kpiExecutionID,
                        sessionID}, this.cancelKPIExecutionOperationCompleted, userState);
        }
        
        private void OncancelKPIExecutionOperationCompleted(object arg) {
            if ((this.cancelKPIExecutionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.cancelKPIExecutionCompleted(this, new cancelKPIExecutionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeKPIDimensionLOVQuery", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="executeKPIDimensionLOVQueryResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public KPIDimensionLOVExecutionStatus executeKPIDimensionLOVQuery([System.Xml.Serialization.XmlElementAttribute(DataType="integer")] string rowsPerFetch, string kpiPath, string dimensionID, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeKPIDimensionLOVQuery", new object[] {
                        rowsPerFetch,
                        kpiPath,
                        dimensionID,
                        sessionID});
            return ((KPIDimensionLOVExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexecuteKPIDimensionLOVQuery(string rowsPerFetch, string kpiPath, string dimensionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeKPIDimensionLOVQuery", new object[] {
                        rowsPerFetch,
                        kpiPath,
                        dimensionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIDimensionLOVExecutionStatus EndexecuteKPIDimensionLOVQuery(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIDimensionLOVExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public void executeKPIDimensionLOVQueryAsync(string rowsPerFetch, string kpiPath, string dimensionID, string sessionID) {
            this.executeKPIDimensionLOVQueryAsync(rowsPerFetch, kpiPath, dimensionID, sessionID, null);
        }
        
        /// <remarks/>
        public void executeKPIDimensionLOVQueryAsync(string rowsPerFetch, string kpiPath, string dimensionID, string sessionID, object userState) {
            if ((this.executeKPIDimensionLOVQueryOperationCompleted == null)) {
                this.executeKPIDimensionLOVQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteKPIDimensionLOVQueryOperationCompleted);
            }
            this.InvokeAsync("executeKPIDimensionLOVQuery", new object[] {
                        rowsPerFetch,
                        kpiPath,
                        dimensionID,
                        sessionID}, this.executeKPIDimensionLOVQueryOperationCompleted, userState);
        }
        
        private void OnexecuteKPIDimensionLOVQueryOperationCompleted(object arg) {
            if ((this.executeKPIDimensionLOVQueryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeKPIDimensionLOVQueryCompleted(this, new executeKPIDimensionLOVQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#fetchNextKPIDimensionLOV", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="fetchNextKPIDimensionLOVResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public KPIDimensionLOVExecutionStatus fetchNextKPIDimensionLOV(string kpiLOVExecutionID, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("fetchNextKPIDimensionLOV", new object[] {
                        kpiLOVExecutionID,
                        sessionID});
            return ((KPIDimensionLOVExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginfetchNextKPIDimensionLOV(string kpiLOVExecutionID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("fetchNextKPIDimensionLOV", new object[] {
                        kpiLOVExecutionID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIDimensionLOVExecutionStatus EndfetchNextKPIDimensionLOV(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIDimensionLOVExecutionStatus)(results[0]));
        }
        
        /// <remarks/>
        public void fetchNextKPIDimensionLOVAsync(string kpiLOVExecutionID, string sessionID) {
            this.fetchNextKPIDimensionLOVAsync(kpiLOVExecutionID, sessionID, null);
        }
        
        /// <remarks/>
        public void fetchNextKPIDimensionLOVAsync(string kpiLOVExecutionID, string sessionID, object userState) {
            if ((this.fetchNextKPIDimensionLOVOperationCompleted == null)) {
                this.fetchNextKPIDimensionLOVOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfetchNextKPIDimensionLOVOperationCompleted);
            }
            this.InvokeAsync("fetchNextKPIDimensionLOV", new object[] {
                        kpiLOVExecutionID,
                        sessionID}, this.fetchNextKPIDimensionLOVOperationCompleted, userState);
        }
        
        private void OnfetchNextKPIDimensionLOVOperationCompleted(object arg) {
            if ((this.fetchNextKPIDimensionLOVCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.fetchNextKPIDimensionLOVCompleted(this, new fetchNextKPIDimensionLOVCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getKPIWatchlistDimensions", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getKPIWatchlistDimensionsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("KPIDimensionReference", IsNullable=false)]
        [return: System.Xml.Serialization.XmlArrayAttribute("return")]
        public KPIDimensionReferencesKPIDimensionReference[] getKPIWatchlistDimensions([System.Xml.Serialization.XmlElement(IsNullable=true)] string kpiWatchlistPath, [System.Xml.Serialization.XmlElement(IsNullable=true)] string kpiWatchlistXML, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getKPIWatchlistDimensions", new object[] {
                        kpiWatchlistPath,
                        kpiWatchlistXML,
                        sessionID});
            return ((KPIDimensionReferencesKPIDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetKPIWatchlistDimensions(string kpiWatchlistPath, string kpiWatchlistXML, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getKPIWatchlistDimensions", new object[] {
                        kpiWatchlistPath,
                        kpiWatchlistXML,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIDimensionReferencesKPIDimensionReference[] EndgetKPIWatchlistDimensions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIDimensionReferencesKPIDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public void getKPIWatchlistDimensionsAsync(string kpiWatchlistPath, string kpiWatchlistXML, string sessionID) {
            this.getKPIWatchlistDimensionsAsync(kpiWatchlistPath, kpiWatchlistXML, sessionID, null);
        }
        
        /// <remarks/>
        public void getKPIWatchlistDimensionsAsync(string kpiWatchlistPath, string kpiWatchlistXML, string sessionID, object userState) {
            if ((this.getKPIWatchlistDimensionsOperationCompleted == null)) {
                this.getKPIWatchlistDimensionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetKPIWatchlistDimensionsOperationCompleted);
            }
            this.InvokeAsync("getKPIWatchlistDimensions", new object[] {
                        kpiWatchlistPath,
                        kpiWatchlistXML,
                        sessionID}, this.getKPIWatchlistDimensionsOperationCompleted, userState);
        }
        
        private void OngetKPIWatchlistDimensionsOperationCompleted(object arg) {
            if ((this.getKPIWatchlistDimensionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getKPIWatchlistDimensionsCompleted(this, new getKPIWatchlistDimensionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getKPIContributionWheelDimensions", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getKPIContributionWheelDimensionsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("KPIDimensionReference", IsNullable=false)]
        [return: System.Xml.Serialization.XmlArrayAttribute("return")]
        public KPIDimensionReferencesKPIDimensionReference[] getKPIContributionWheelDimensions([System.Xml.Serialization.XmlElement(IsNullable=true)] string kpiContributionWheelPath, [System.Xml.Serialization.XmlElement(IsNullable=true)] string kpiContributionWheelXML, [System.Xml.Serialization.XmlElement(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getKPIContributionWheelDimensions", new object[] {
                        kpiContributionWheelPath,
                        kpiContributionWheelXML,
                        sessionID});
            return ((KPIDimensionReferencesKPIDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetKPIContributionWheelDimensions(string kpiContributionWheelPath, string kpiContributionWheelXML, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getKPIContributionWheelDimensions", new object[] {
                        kpiContributionWheelPath,
                        kpiContributionWheelXML,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public KPIDimensionReferencesKPIDimensionReference[] EndgetKPIContributionWheelDimensions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KPIDimensionReferencesKPIDimensionReference[])(results[0]));
        }
        
        /// <remarks/>
        public void getKPIContributionWheelDimensionsAsync(string kpiContributionWheelPath, string kpiContributionWheelXML, string sessionID) {
            this.getKPIContributionWheelDimensionsAsync(kpiContributionWheelPath, kpiContributionWheelXML, sessionID, null);
        }
        
        /// <remarks/>
        public void getKPIContributionWheelDimensionsAsync(string kpiContributionWheelPath, string kpiContributionWheelXML, string sessionID, object userState) {
            if ((this.getKPIContributionWheelDimensionsOperationCompleted == null)) {
                this.getKPIContributionWheelDimensionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetKPIContributionWheelDimensionsOperationCompleted);
            }
            this.InvokeAsync("getKPIContributionWheelDimensions", new object[] {
                        kpiContributionWheelPath,
                        kpiContributionWheelXML,
                        sessionID}, this.getKPIContributionWheelDimensionsOperationCompleted, userState);
        }
        
        private void OngetKPIContributionWheelDimensionsOperationCompleted(object arg) {
            if ((this.getKPIContributionWheelDimensionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getKPIContributionWheelDimensionsCompleted(this, new getKPIContributionWheelDimensionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
