using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selvivik.Data.Service_11G
{
	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[DebuggerStepThrough]
	[WebServiceBinding(Name = "JobManagementService", Namespace = "urn://oracle.bi.webservices/v6")]
	[DesignerCategory("code")]
	public class JobManagementService : SoapHttpClientProtocol
	{
		private SendOrPostCallback writeListFilesOperationCompleted;

		private SendOrPostCallback getJobInfoOperationCompleted;

		private SendOrPostCallback cancelJobOperationCompleted;

		private SendOrPostCallback getCountsOperationCompleted;

		private SendOrPostCallback getPromptedColumnsOperationCompleted;

		private SendOrPostCallback purgeCacheOperationCompleted;

		private SendOrPostCallback prepareCacheOperationCompleted;

		private SendOrPostCallback saveResultSetOperationCompleted;

		private SendOrPostCallback deleteResultSetOperationCompleted;

		private writeListFilesCompletedEventHandler writeListFilesCompletedEvent;

		private getJobInfoCompletedEventHandler getJobInfoCompletedEvent;

		private cancelJobCompletedEventHandler cancelJobCompletedEvent;

		private getCountsCompletedEventHandler getCountsCompletedEvent;

		private getPromptedColumnsCompletedEventHandler getPromptedColumnsCompletedEvent;

		private purgeCacheCompletedEventHandler purgeCacheCompletedEvent;

		private prepareCacheCompletedEventHandler prepareCacheCompletedEvent;

		private saveResultSetCompletedEventHandler saveResultSetCompletedEvent;

		private deleteResultSetCompletedEventHandler deleteResultSetCompletedEvent;

		public event writeListFilesCompletedEventHandler writeListFilesCompleted
		{
			add
			{
				writeListFilesCompletedEventHandler writeListFilesCompletedEventHandler = writeListFilesCompletedEvent;
				writeListFilesCompletedEventHandler writeListFilesCompletedEventHandler2;
				do
				{
					writeListFilesCompletedEventHandler2 = writeListFilesCompletedEventHandler;
					writeListFilesCompletedEventHandler value2 = (writeListFilesCompletedEventHandler)Delegate.Combine(writeListFilesCompletedEventHandler2, value);
					writeListFilesCompletedEventHandler = Interlocked.CompareExchange(ref writeListFilesCompletedEvent, value2, writeListFilesCompletedEventHandler2);
				}
				while (writeListFilesCompletedEventHandler != writeListFilesCompletedEventHandler2);
			}
			remove
			{
				writeListFilesCompletedEventHandler writeListFilesCompletedEventHandler = writeListFilesCompletedEvent;
				writeListFilesCompletedEventHandler writeListFilesCompletedEventHandler2;
				do
				{
					writeListFilesCompletedEventHandler2 = writeListFilesCompletedEventHandler;
					writeListFilesCompletedEventHandler value2 = (writeListFilesCompletedEventHandler)Delegate.Remove(writeListFilesCompletedEventHandler2, value);
					writeListFilesCompletedEventHandler = Interlocked.CompareExchange(ref writeListFilesCompletedEvent, value2, writeListFilesCompletedEventHandler2);
				}
				while (writeListFilesCompletedEventHandler != writeListFilesCompletedEventHandler2);
			}
		}

		public event getJobInfoCompletedEventHandler getJobInfoCompleted
		{
			add
			{
				getJobInfoCompletedEventHandler getJobInfoCompletedEventHandler = getJobInfoCompletedEvent;
				getJobInfoCompletedEventHandler getJobInfoCompletedEventHandler2;
				do
				{
					getJobInfoCompletedEventHandler2 = getJobInfoCompletedEventHandler;
					getJobInfoCompletedEventHandler value2 = (getJobInfoCompletedEventHandler)Delegate.Combine(getJobInfoCompletedEventHandler2, value);
					getJobInfoCompletedEventHandler = Interlocked.CompareExchange(ref getJobInfoCompletedEvent, value2, getJobInfoCompletedEventHandler2);
				}
				while (getJobInfoCompletedEventHandler != getJobInfoCompletedEventHandler2);
			}
			remove
			{
				getJobInfoCompletedEventHandler getJobInfoCompletedEventHandler = getJobInfoCompletedEvent;
				getJobInfoCompletedEventHandler getJobInfoCompletedEventHandler2;
				do
				{
					getJobInfoCompletedEventHandler2 = getJobInfoCompletedEventHandler;
					getJobInfoCompletedEventHandler value2 = (getJobInfoCompletedEventHandler)Delegate.Remove(getJobInfoCompletedEventHandler2, value);
					getJobInfoCompletedEventHandler = Interlocked.CompareExchange(ref getJobInfoCompletedEvent, value2, getJobInfoCompletedEventHandler2);
				}
				while (getJobInfoCompletedEventHandler != getJobInfoCompletedEventHandler2);
			}
		}

		public event cancelJobCompletedEventHandler cancelJobCompleted
		{
			add
			{
				cancelJobCompletedEventHandler cancelJobCompletedEventHandler = cancelJobCompletedEvent;
				cancelJobCompletedEventHandler cancelJobCompletedEventHandler2;
				do
				{
					cancelJobCompletedEventHandler2 = cancelJobCompletedEventHandler;
					cancelJobCompletedEventHandler value2 = (cancelJobCompletedEventHandler)Delegate.Combine(cancelJobCompletedEventHandler2, value);
					cancelJobCompletedEventHandler = Interlocked.CompareExchange(ref cancelJobCompletedEvent, value2, cancelJobCompletedEventHandler2);
				}
				while (cancelJobCompletedEventHandler != cancelJobCompletedEventHandler2);
			}
			remove
			{
				cancelJobCompletedEventHandler cancelJobCompletedEventHandler = cancelJobCompletedEvent;
				cancelJobCompletedEventHandler cancelJobCompletedEventHandler2;
				do
				{
					cancelJobCompletedEventHandler2 = cancelJobCompletedEventHandler;
					cancelJobCompletedEventHandler value2 = (cancelJobCompletedEventHandler)Delegate.Remove(cancelJobCompletedEventHandler2, value);
					cancelJobCompletedEventHandler = Interlocked.CompareExchange(ref cancelJobCompletedEvent, value2, cancelJobCompletedEventHandler2);
				}
				while (cancelJobCompletedEventHandler != cancelJobCompletedEventHandler2);
			}
		}

		public event getCountsCompletedEventHandler getCountsCompleted
		{
			add
			{
				getCountsCompletedEventHandler getCountsCompletedEventHandler = getCountsCompletedEvent;
				getCountsCompletedEventHandler getCountsCompletedEventHandler2;
				do
				{
					getCountsCompletedEventHandler2 = getCountsCompletedEventHandler;
					getCountsCompletedEventHandler value2 = (getCountsCompletedEventHandler)Delegate.Combine(getCountsCompletedEventHandler2, value);
					getCountsCompletedEventHandler = Interlocked.CompareExchange(ref getCountsCompletedEvent, value2, getCountsCompletedEventHandler2);
				}
				while (getCountsCompletedEventHandler != getCountsCompletedEventHandler2);
			}
			remove
			{
				getCountsCompletedEventHandler getCountsCompletedEventHandler = getCountsCompletedEvent;
				getCountsCompletedEventHandler getCountsCompletedEventHandler2;
				do
				{
					getCountsCompletedEventHandler2 = getCountsCompletedEventHandler;
					getCountsCompletedEventHandler value2 = (getCountsCompletedEventHandler)Delegate.Remove(getCountsCompletedEventHandler2, value);
					getCountsCompletedEventHandler = Interlocked.CompareExchange(ref getCountsCompletedEvent, value2, getCountsCompletedEventHandler2);
				}
				while (getCountsCompletedEventHandler != getCountsCompletedEventHandler2);
			}
		}

		public event getPromptedColumnsCompletedEventHandler getPromptedColumnsCompleted
		{
			add
			{
				getPromptedColumnsCompletedEventHandler getPromptedColumnsCompletedEventHandler = getPromptedColumnsCompletedEvent;
				getPromptedColumnsCompletedEventHandler getPromptedColumnsCompletedEventHandler2;
				do
				{
					getPromptedColumnsCompletedEventHandler2 = getPromptedColumnsCompletedEventHandler;
					getPromptedColumnsCompletedEventHandler value2 = (getPromptedColumnsCompletedEventHandler)Delegate.Combine(getPromptedColumnsCompletedEventHandler2, value);
					getPromptedColumnsCompletedEventHandler = Interlocked.CompareExchange(ref getPromptedColumnsCompletedEvent, value2, getPromptedColumnsCompletedEventHandler2);
				}
				while (getPromptedColumnsCompletedEventHandler != getPromptedColumnsCompletedEventHandler2);
			}
			remove
			{
				getPromptedColumnsCompletedEventHandler getPromptedColumnsCompletedEventHandler = getPromptedColumnsCompletedEvent;
				getPromptedColumnsCompletedEventHandler getPromptedColumnsCompletedEventHandler2;
				do
				{
					getPromptedColumnsCompletedEventHandler2 = getPromptedColumnsCompletedEventHandler;
					getPromptedColumnsCompletedEventHandler value2 = (getPromptedColumnsCompletedEventHandler)Delegate.Remove(getPromptedColumnsCompletedEventHandler2, value);
					getPromptedColumnsCompletedEventHandler = Interlocked.CompareExchange(ref getPromptedColumnsCompletedEvent, value2, getPromptedColumnsCompletedEventHandler2);
				}
				while (getPromptedColumnsCompletedEventHandler != getPromptedColumnsCompletedEventHandler2);
			}
		}

		public event purgeCacheCompletedEventHandler purgeCacheCompleted
		{
			add
			{
				purgeCacheCompletedEventHandler purgeCacheCompletedEventHandler = purgeCacheCompletedEvent;
				purgeCacheCompletedEventHandler purgeCacheCompletedEventHandler2;
				do
				{
					purgeCacheCompletedEventHandler2 = purgeCacheCompletedEventHandler;
					purgeCacheCompletedEventHandler value2 = (purgeCacheCompletedEventHandler)Delegate.Combine(purgeCacheCompletedEventHandler2, value);
					purgeCacheCompletedEventHandler = Interlocked.CompareExchange(ref purgeCacheCompletedEvent, value2, purgeCacheCompletedEventHandler2);
				}
				while (purgeCacheCompletedEventHandler != purgeCacheCompletedEventHandler2);
			}
			remove
			{
				purgeCacheCompletedEventHandler purgeCacheCompletedEventHandler = purgeCacheCompletedEvent;
				purgeCacheCompletedEventHandler purgeCacheCompletedEventHandler2;
				do
				{
					purgeCacheCompletedEventHandler2 = purgeCacheCompletedEventHandler;
					purgeCacheCompletedEventHandler value2 = (purgeCacheCompletedEventHandler)Delegate.Remove(purgeCacheCompletedEventHandler2, value);
					purgeCacheCompletedEventHandler = Interlocked.CompareExchange(ref purgeCacheCompletedEvent, value2, purgeCacheCompletedEventHandler2);
				}
				while (purgeCacheCompletedEventHandler != purgeCacheCompletedEventHandler2);
			}
		}

		public event prepareCacheCompletedEventHandler prepareCacheCompleted
		{
			add
			{
				prepareCacheCompletedEventHandler prepareCacheCompletedEventHandler = prepareCacheCompletedEvent;
				prepareCacheCompletedEventHandler prepareCacheCompletedEventHandler2;
				do
				{
					prepareCacheCompletedEventHandler2 = prepareCacheCompletedEventHandler;
					prepareCacheCompletedEventHandler value2 = (prepareCacheCompletedEventHandler)Delegate.Combine(prepareCacheCompletedEventHandler2, value);
					prepareCacheCompletedEventHandler = Interlocked.CompareExchange(ref prepareCacheCompletedEvent, value2, prepareCacheCompletedEventHandler2);
				}
				while (prepareCacheCompletedEventHandler != prepareCacheCompletedEventHandler2);
			}
			remove
			{
				prepareCacheCompletedEventHandler prepareCacheCompletedEventHandler = prepareCacheCompletedEvent;
				prepareCacheCompletedEventHandler prepareCacheCompletedEventHandler2;
				do
				{
					prepareCacheCompletedEventHandler2 = prepareCacheCompletedEventHandler;
					prepareCacheCompletedEventHandler value2 = (prepareCacheCompletedEventHandler)Delegate.Remove(prepareCacheCompletedEventHandler2, value);
					prepareCacheCompletedEventHandler = Interlocked.CompareExchange(ref prepareCacheCompletedEvent, value2, prepareCacheCompletedEventHandler2);
				}
				while (prepareCacheCompletedEventHandler != prepareCacheCompletedEventHandler2);
			}
		}

		public event saveResultSetCompletedEventHandler saveResultSetCompleted
		{
			add
			{
				saveResultSetCompletedEventHandler saveResultSetCompletedEventHandler = saveResultSetCompletedEvent;
				saveResultSetCompletedEventHandler saveResultSetCompletedEventHandler2;
				do
				{
					saveResultSetCompletedEventHandler2 = saveResultSetCompletedEventHandler;
					saveResultSetCompletedEventHandler value2 = (saveResultSetCompletedEventHandler)Delegate.Combine(saveResultSetCompletedEventHandler2, value);
					saveResultSetCompletedEventHandler = Interlocked.CompareExchange(ref saveResultSetCompletedEvent, value2, saveResultSetCompletedEventHandler2);
				}
				while (saveResultSetCompletedEventHandler != saveResultSetCompletedEventHandler2);
			}
			remove
			{
				saveResultSetCompletedEventHandler saveResultSetCompletedEventHandler = saveResultSetCompletedEvent;
				saveResultSetCompletedEventHandler saveResultSetCompletedEventHandler2;
				do
				{
					saveResultSetCompletedEventHandler2 = saveResultSetCompletedEventHandler;
					saveResultSetCompletedEventHandler value2 = (saveResultSetCompletedEventHandler)Delegate.Remove(saveResultSetCompletedEventHandler2, value);
					saveResultSetCompletedEventHandler = Interlocked.CompareExchange(ref saveResultSetCompletedEvent, value2, saveResultSetCompletedEventHandler2);
				}
				while (saveResultSetCompletedEventHandler != saveResultSetCompletedEventHandler2);
			}
		}

		public event deleteResultSetCompletedEventHandler deleteResultSetCompleted
		{
			add
			{
				deleteResultSetCompletedEventHandler deleteResultSetCompletedEventHandler = deleteResultSetCompletedEvent;
				deleteResultSetCompletedEventHandler deleteResultSetCompletedEventHandler2;
				do
				{
					deleteResultSetCompletedEventHandler2 = deleteResultSetCompletedEventHandler;
					deleteResultSetCompletedEventHandler value2 = (deleteResultSetCompletedEventHandler)Delegate.Combine(deleteResultSetCompletedEventHandler2, value);
					deleteResultSetCompletedEventHandler = Interlocked.CompareExchange(ref deleteResultSetCompletedEvent, value2, deleteResultSetCompletedEventHandler2);
				}
				while (deleteResultSetCompletedEventHandler != deleteResultSetCompletedEventHandler2);
			}
			remove
			{
				deleteResultSetCompletedEventHandler deleteResultSetCompletedEventHandler = deleteResultSetCompletedEvent;
				deleteResultSetCompletedEventHandler deleteResultSetCompletedEventHandler2;
				do
				{
					deleteResultSetCompletedEventHandler2 = deleteResultSetCompletedEventHandler;
					deleteResultSetCompletedEventHandler value2 = (deleteResultSetCompletedEventHandler)Delegate.Remove(deleteResultSetCompletedEventHandler2, value);
					deleteResultSetCompletedEventHandler = Interlocked.CompareExchange(ref deleteResultSetCompletedEvent, value2, deleteResultSetCompletedEventHandler2);
				}
				while (deleteResultSetCompletedEventHandler != deleteResultSetCompletedEventHandler2);
			}
		}

		public JobManagementService(string url)
		{
			Url = url + "?SoapImpl=jobManagementService";
		}

		[SoapDocumentMethod("#writeListFiles", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "writeListFilesResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo writeListFiles(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, [XmlElement(DataType = "integer")] string timeout, string sessionID)
		{
			object[] array = Invoke("writeListFiles", new object[8] { report, reportParams, segmentPath, treeNodePath, segmentationOptions, filesystem, timeout, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BeginwriteListFiles(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, string timeout, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("writeListFiles", new object[8] { report, reportParams, segmentPath, treeNodePath, segmentationOptions, filesystem, timeout, sessionID }, callback, asyncState);
		}

		public JobInfo EndwriteListFiles(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void writeListFilesAsync(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, string timeout, string sessionID)
		{
			writeListFilesAsync(report, reportParams, segmentPath, treeNodePath, segmentationOptions, filesystem, timeout, sessionID, null);
		}

		public void writeListFilesAsync(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, string timeout, string sessionID, object userState)
		{
			if (writeListFilesOperationCompleted == null)
			{
				writeListFilesOperationCompleted = OnwriteListFilesOperationCompleted;
			}
			InvokeAsync("writeListFiles", new object[8] { report, reportParams, segmentPath, treeNodePath, segmentationOptions, filesystem, timeout, sessionID }, writeListFilesOperationCompleted, userState);
		}

		private void OnwriteListFilesOperationCompleted(object arg)
		{
			if (writeListFilesCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				writeListFilesCompletedEvent(this, new writeListFilesCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getJobInfo", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "getJobInfoResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo getJobInfo([XmlElement(DataType = "integer")] string jobID, string sessionID)
		{
			object[] array = Invoke("getJobInfo", new object[2] { jobID, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BegingetJobInfo(string jobID, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("getJobInfo", new object[2] { jobID, sessionID }, callback, asyncState);
		}

		public JobInfo EndgetJobInfo(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void getJobInfoAsync(string jobID, string sessionID)
		{
			getJobInfoAsync(jobID, sessionID, null);
		}

		public void getJobInfoAsync(string jobID, string sessionID, object userState)
		{
			if (getJobInfoOperationCompleted == null)
			{
				getJobInfoOperationCompleted = OngetJobInfoOperationCompleted;
			}
			InvokeAsync("getJobInfo", new object[2] { jobID, sessionID }, getJobInfoOperationCompleted, userState);
		}

		private void OngetJobInfoOperationCompleted(object arg)
		{
			if (getJobInfoCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				getJobInfoCompletedEvent(this, new getJobInfoCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#cancelJob", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "cancelJobResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo cancelJob([XmlElement(DataType = "integer")] string jobID, string sessionID)
		{
			object[] array = Invoke("cancelJob", new object[2] { jobID, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BegincancelJob(string jobID, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("cancelJob", new object[2] { jobID, sessionID }, callback, asyncState);
		}

		public JobInfo EndcancelJob(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void cancelJobAsync(string jobID, string sessionID)
		{
			cancelJobAsync(jobID, sessionID, null);
		}

		public void cancelJobAsync(string jobID, string sessionID, object userState)
		{
			if (cancelJobOperationCompleted == null)
			{
				cancelJobOperationCompleted = OncancelJobOperationCompleted;
			}
			InvokeAsync("cancelJob", new object[2] { jobID, sessionID }, cancelJobOperationCompleted, userState);
		}

		private void OncancelJobOperationCompleted(object arg)
		{
			if (cancelJobCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				cancelJobCompletedEvent(this, new cancelJobCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getCounts", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "getCountsResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo getCounts(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID)
		{
			object[] array = Invoke("getCounts", new object[4] { segmentPath, treePath, segmentationOptions, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BegingetCounts(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("getCounts", new object[4] { segmentPath, treePath, segmentationOptions, sessionID }, callback, asyncState);
		}

		public JobInfo EndgetCounts(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void getCountsAsync(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID)
		{
			getCountsAsync(segmentPath, treePath, segmentationOptions, sessionID, null);
		}

		public void getCountsAsync(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID, object userState)
		{
			if (getCountsOperationCompleted == null)
			{
				getCountsOperationCompleted = OngetCountsOperationCompleted;
			}
			InvokeAsync("getCounts", new object[4] { segmentPath, treePath, segmentationOptions, sessionID }, getCountsOperationCompleted, userState);
		}

		private void OngetCountsOperationCompleted(object arg)
		{
			if (getCountsCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				getCountsCompletedEvent(this, new getCountsCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getPromptedColumns", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "getPromptedColumnsResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlArray("ColumnInfo")]
		[return: XmlArrayItem("Columns", IsNullable = false)]
		public string[] getPromptedColumns(string segmentPath, string treePath, string sessionID)
		{
			object[] array = Invoke("getPromptedColumns", new object[3] { segmentPath, treePath, sessionID });
			return (string[])array[0];
		}

		public IAsyncResult BegingetPromptedColumns(string segmentPath, string treePath, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("getPromptedColumns", new object[3] { segmentPath, treePath, sessionID }, callback, asyncState);
		}

		public string[] EndgetPromptedColumns(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (string[])array[0];
		}

		public void getPromptedColumnsAsync(string segmentPath, string treePath, string sessionID)
		{
			getPromptedColumnsAsync(segmentPath, treePath, sessionID, null);
		}

		public void getPromptedColumnsAsync(string segmentPath, string treePath, string sessionID, object userState)
		{
			if (getPromptedColumnsOperationCompleted == null)
			{
				getPromptedColumnsOperationCompleted = OngetPromptedColumnsOperationCompleted;
			}
			InvokeAsync("getPromptedColumns", new object[3] { segmentPath, treePath, sessionID }, getPromptedColumnsOperationCompleted, userState);
		}

		private void OngetPromptedColumnsOperationCompleted(object arg)
		{
			if (getPromptedColumnsCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				getPromptedColumnsCompletedEvent(this, new getPromptedColumnsCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#purgeCache", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "purgeCacheResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo purgeCache(string segmentPath, string treePath, [DefaultValue(false)] bool ignoreCacheRef, string sessionID)
		{
			object[] array = Invoke("purgeCache", new object[4] { segmentPath, treePath, ignoreCacheRef, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BeginpurgeCache(string segmentPath, string treePath, bool ignoreCacheRef, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("purgeCache", new object[4] { segmentPath, treePath, ignoreCacheRef, sessionID }, callback, asyncState);
		}

		public JobInfo EndpurgeCache(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void purgeCacheAsync(string segmentPath, string treePath, bool ignoreCacheRef, string sessionID)
		{
			purgeCacheAsync(segmentPath, treePath, ignoreCacheRef, sessionID, null);
		}

		public void purgeCacheAsync(string segmentPath, string treePath, bool ignoreCacheRef, string sessionID, object userState)
		{
			if (purgeCacheOperationCompleted == null)
			{
				purgeCacheOperationCompleted = OnpurgeCacheOperationCompleted;
			}
			InvokeAsync("purgeCache", new object[4] { segmentPath, treePath, ignoreCacheRef, sessionID }, purgeCacheOperationCompleted, userState);
		}

		private void OnpurgeCacheOperationCompleted(object arg)
		{
			if (purgeCacheCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				purgeCacheCompletedEvent(this, new purgeCacheCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#prepareCache", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "prepareCacheResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo prepareCache(string segmentPath, string treePath, [DefaultValue(false)] bool refresh, string sessionID)
		{
			object[] array = Invoke("prepareCache", new object[4] { segmentPath, treePath, refresh, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BeginprepareCache(string segmentPath, string treePath, bool refresh, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("prepareCache", new object[4] { segmentPath, treePath, refresh, sessionID }, callback, asyncState);
		}

		public JobInfo EndprepareCache(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void prepareCacheAsync(string segmentPath, string treePath, bool refresh, string sessionID)
		{
			prepareCacheAsync(segmentPath, treePath, refresh, sessionID, null);
		}

		public void prepareCacheAsync(string segmentPath, string treePath, bool refresh, string sessionID, object userState)
		{
			if (prepareCacheOperationCompleted == null)
			{
				prepareCacheOperationCompleted = OnprepareCacheOperationCompleted;
			}
			InvokeAsync("prepareCache", new object[4] { segmentPath, treePath, refresh, sessionID }, prepareCacheOperationCompleted, userState);
		}

		private void OnprepareCacheOperationCompleted(object arg)
		{
			if (prepareCacheCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				prepareCacheCompletedEvent(this, new prepareCacheCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#saveResultSet", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "saveResultSetResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo saveResultSet(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, [DefaultValue(false)] bool appendStaticSegment, string sessionID)
		{
			object[] array = Invoke("saveResultSet", new object[7] { segmentPath, treeNodePath, savedSegmentPath, segmentationOptions, SRCustomLabel, appendStaticSegment, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BeginsaveResultSet(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, bool appendStaticSegment, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("saveResultSet", new object[7] { segmentPath, treeNodePath, savedSegmentPath, segmentationOptions, SRCustomLabel, appendStaticSegment, sessionID }, callback, asyncState);
		}

		public JobInfo EndsaveResultSet(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void saveResultSetAsync(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, bool appendStaticSegment, string sessionID)
		{
			saveResultSetAsync(segmentPath, treeNodePath, savedSegmentPath, segmentationOptions, SRCustomLabel, appendStaticSegment, sessionID, null);
		}

		public void saveResultSetAsync(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, bool appendStaticSegment, string sessionID, object userState)
		{
			if (saveResultSetOperationCompleted == null)
			{
				saveResultSetOperationCompleted = OnsaveResultSetOperationCompleted;
			}
			InvokeAsync("saveResultSet", new object[7] { segmentPath, treeNodePath, savedSegmentPath, segmentationOptions, SRCustomLabel, appendStaticSegment, sessionID }, saveResultSetOperationCompleted, userState);
		}

		private void OnsaveResultSetOperationCompleted(object arg)
		{
			if (saveResultSetCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				saveResultSetCompletedEvent(this, new saveResultSetCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#deleteResultSet", RequestNamespace = "urn://oracle.bi.webservices/v6", ResponseElementName = "deleteResultSetResult", ResponseNamespace = "urn://oracle.bi.webservices/v6", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("jobInfo")]
		public JobInfo deleteResultSet(string targetLevel, [XmlArrayItem("GUID", IsNullable = false)] string[] GUIDs, string segmentPath, string sessionID)
		{
			object[] array = Invoke("deleteResultSet", new object[4] { targetLevel, GUIDs, segmentPath, sessionID });
			return (JobInfo)array[0];
		}

		public IAsyncResult BegindeleteResultSet(string targetLevel, string[] GUIDs, string segmentPath, string sessionID, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("deleteResultSet", new object[4] { targetLevel, GUIDs, segmentPath, sessionID }, callback, asyncState);
		}

		public JobInfo EnddeleteResultSet(IAsyncResult asyncResult)
		{
			object[] array = EndInvoke(asyncResult);
			return (JobInfo)array[0];
		}

		public void deleteResultSetAsync(string targetLevel, string[] GUIDs, string segmentPath, string sessionID)
		{
			deleteResultSetAsync(targetLevel, GUIDs, segmentPath, sessionID, null);
		}

		public void deleteResultSetAsync(string targetLevel, string[] GUIDs, string segmentPath, string sessionID, object userState)
		{
			if (deleteResultSetOperationCompleted == null)
			{
				deleteResultSetOperationCompleted = OndeleteResultSetOperationCompleted;
			}
			InvokeAsync("deleteResultSet", new object[4] { targetLevel, GUIDs, segmentPath, sessionID }, deleteResultSetOperationCompleted, userState);
		}

		private void OndeleteResultSetOperationCompleted(object arg)
		{
			if (deleteResultSetCompletedEvent != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				deleteResultSetCompletedEvent(this, new deleteResultSetCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		public new void CancelAsync(object userState)
		{
			base.CancelAsync(userState);
		}
	}
}
