namespace Selvivik.Data.Service_12C
{
#pragma warning disable
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="AnalysisExportViewsService", Namespace="urn://oracle.bi.webservices/v12")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
	public class AnalysisExportViewsService : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		private System.Threading.SendOrPostCallback initiateAnalysisExportOperationCompleted;
		
		private System.Threading.SendOrPostCallback completeAnalysisExportOperationCompleted;

		private initiateAnalysisExportCompletedEventHandler initiateAnalysisExportCompletedEvent;
		
		private completeAnalysisExportCompletedEventHandler completeAnalysisExportCompletedEvent;

		public AnalysisExportViewsService(string url) {
			string urlSoapImpl = "?SoapImpl=analysisExportViewsService";
			this.Url = url + urlSoapImpl;
		}
		
		/// <remarks/>
		public event initiateAnalysisExportCompletedEventHandler initiateAnalysisExportCompleted {
			add {
				initiateAnalysisExportCompletedEventHandler handler = initiateAnalysisExportCompletedEvent;
				initiateAnalysisExportCompletedEventHandler handler2;
				do 
				{
					handler2 = handler;
					initiateAnalysisExportCompletedEventHandler value2 = (initiateAnalysisExportCompletedEventHandler)System.Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref initiateAnalysisExportCompletedEvent, value2, handler2);
				}
				while (handler != handler2);
			}
			remove {
				initiateAnalysisExportCompletedEventHandler handler = initiateAnalysisExportCompletedEvent;
				initiateAnalysisExportCompletedEventHandler handler2;
				do 
				{
					handler2 = handler;
					initiateAnalysisExportCompletedEventHandler value2 = (initiateAnalysisExportCompletedEventHandler)System.Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref initiateAnalysisExportCompletedEvent, value2, handler2);
				}
				while (handler != handler2);
			}
		}
		
		/// <remarks/>
		public event completeAnalysisExportCompletedEventHandler completeAnalysisExportCompleted {
			add {
				completeAnalysisExportCompletedEventHandler handler = completeAnalysisExportCompletedEvent;
				completeAnalysisExportCompletedEventHandler handler2;
				do 
				{
					handler2 = handler;
					completeAnalysisExportCompletedEventHandler value2 = (completeAnalysisExportCompletedEventHandler)System.Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref completeAnalysisExportCompletedEvent, value2, handler2);
				}
				while (handler != handler2);
			}
			remove {
				completeAnalysisExportCompletedEventHandler handler = completeAnalysisExportCompletedEvent;
				completeAnalysisExportCompletedEventHandler handler2;
				do 
				{
					handler2 = handler;
					completeAnalysisExportCompletedEventHandler value2 = (completeAnalysisExportCompletedEventHandler)System.Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref completeAnalysisExportCompletedEvent, value2, handler2);
				}
				while (handler != handler2);
			}
		}
				
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("#initiateAnalysisExport", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="initiateAnalysisExportResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("return")]
		public AnalysisExportResult initiateAnalysisExport(ReportRef report, AnalysisExportOutputFormat outputFormat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] AnalysisExportExecutionOptions executionOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportParams reportParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string reportViewName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
			object[] results = this.Invoke("initiateAnalysisExport", new object[] {
						report,
						outputFormat,
						executionOptions,
						reportParams,
						reportViewName,
						sessionID});
			return ((AnalysisExportResult)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BegininitiateAnalysisExport(ReportRef report, AnalysisExportOutputFormat outputFormat, AnalysisExportExecutionOptions executionOptions, ReportParams reportParams, string reportViewName, string sessionID, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("initiateAnalysisExport", new object[] {
						report,
						outputFormat,
						executionOptions,
						reportParams,
						reportViewName,
						sessionID}, callback, asyncState);
		}
		
		/// <remarks/>
		public AnalysisExportResult EndinitiateAnalysisExport(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((AnalysisExportResult)(results[0]));
		}
		
		/// <remarks/>
		public void initiateAnalysisExportAsync(ReportRef report, AnalysisExportOutputFormat outputFormat, AnalysisExportExecutionOptions executionOptions, ReportParams reportParams, string reportViewName, string sessionID) {
			this.initiateAnalysisExportAsync(report, outputFormat, executionOptions, reportParams, reportViewName, sessionID, null);
		}
		
		/// <remarks/>
		public void initiateAnalysisExportAsync(ReportRef report, AnalysisExportOutputFormat outputFormat, AnalysisExportExecutionOptions executionOptions, ReportParams reportParams, string reportViewName, string sessionID, object userState) {
			if ((this.initiateAnalysisExportOperationCompleted == null)) 
			{
				this.initiateAnalysisExportOperationCompleted = new System.Threading.SendOrPostCallback(this.OninitiateAnalysisExportOperationCompleted);
			}
			this.InvokeAsync("initiateAnalysisExport", new object[] {
						report,
						outputFormat,
						executionOptions,
						reportParams,
						reportViewName,
						sessionID}, this.initiateAnalysisExportOperationCompleted, userState);
		}
		
		private void OninitiateAnalysisExportOperationCompleted(object arg) {
			if ((this.initiateAnalysisExportCompletedEvent != null)) 
			{
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.initiateAnalysisExportCompletedEvent(this, new initiateAnalysisExportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("#completeAnalysisExport", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="completeAnalysisExportResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("return")]
		public AnalysisExportResult completeAnalysisExport(string queryID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
			object[] results = this.Invoke("completeAnalysisExport", new object[] {
						queryID,
						sessionID});
			return ((AnalysisExportResult)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BegincompleteAnalysisExport(string queryID, string sessionID, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("completeAnalysisExport", new object[] {
						queryID,
						sessionID}, callback, asyncState);
		}
		
		/// <remarks/>
		public AnalysisExportResult EndcompleteAnalysisExport(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((AnalysisExportResult)(results[0]));
		}
		
		/// <remarks/>
		public void completeAnalysisExportAsync(string queryID, string sessionID) {
			this.completeAnalysisExportAsync(queryID, sessionID, null);
		}
		
		/// <remarks/>
		public void completeAnalysisExportAsync(string queryID, string sessionID, object userState) {
			if ((this.completeAnalysisExportOperationCompleted == null)) 
			{
				this.completeAnalysisExportOperationCompleted = new System.Threading.SendOrPostCallback(this.OncompleteAnalysisExportOperationCompleted);
			}
			this.InvokeAsync("completeAnalysisExport", new object[] {
						queryID,
						sessionID}, this.completeAnalysisExportOperationCompleted, userState);
		}
		
		private void OncompleteAnalysisExportOperationCompleted(object arg) {
			if ((this.completeAnalysisExportCompletedEvent != null)) 
			{
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.completeAnalysisExportCompletedEvent(this, new completeAnalysisExportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		/// <remarks/>
		public new void CancelAsync(object userState) {
			base.CancelAsync(userState);
		}
	}
#pragma warning restore
}
