using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
namespace Selvivik.Data.Service_12C
{
	[WebServiceBinding(Name = "HtmlViewService", Namespace = "urn://oracle.bi.webservices/v12")]
	[XmlInclude(typeof(AssessmentOverrideStatus))]
	[XmlInclude(typeof(AnnotationStatus))]
	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class HtmlViewService : SoapHttpClientProtocol
	{
		private SendOrPostCallback startPageOperationCompleted;

		private SendOrPostCallback endPageOperationCompleted;

		private SendOrPostCallback addReportToPageOperationCompleted;

		private SendOrPostCallback getHeadersHtmlOperationCompleted;

		private SendOrPostCallback getCommonBodyHtmlOperationCompleted;

		private SendOrPostCallback getHtmlForReportOperationCompleted;

		private SendOrPostCallback setBridgeOperationCompleted;

		private SendOrPostCallback getHtmlForPageWithOneReportOperationCompleted;

		private startPageCompletedEventHandler startPageCompletedHandler;

		private endPageCompletedEventHandler endPageCompletedHandler;

		private addReportToPageCompletedEventHandler addReportToPageCompletedHandler;

		private getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedHandler;

		private getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedHandler;

		private getHtmlForReportCompletedEventHandler getHtmlForReportCompletedHandler;

		private setBridgeCompletedEventHandler setBridgeCompletedHandler;

		private getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedHandler;

		public HtmlViewService(string url)
		{
			base.Url = url + "?SoapImpl=htmlViewService";
		}

		public event startPageCompletedEventHandler startPageCompleted
		{
			add
			{
				startPageCompletedEventHandler startPageCompletedEventHandler = this.startPageCompletedHandler;
				startPageCompletedEventHandler startPageCompletedEventHandler2;
				do
				{
					startPageCompletedEventHandler2 = startPageCompletedEventHandler;
					startPageCompletedEventHandler startPageCompletedEventHandler3 = (startPageCompletedEventHandler)Delegate.Combine(startPageCompletedEventHandler2, value);
					startPageCompletedEventHandler = System.Threading.Interlocked.CompareExchange<startPageCompletedEventHandler>(ref this.startPageCompletedHandler, startPageCompletedEventHandler3, startPageCompletedEventHandler2);
				}
				while (startPageCompletedEventHandler != startPageCompletedEventHandler2);
			}
			remove
			{
				startPageCompletedEventHandler startPageCompletedEventHandler = this.startPageCompletedHandler;
				startPageCompletedEventHandler startPageCompletedEventHandler2;
				do
				{
					startPageCompletedEventHandler2 = startPageCompletedEventHandler;
					startPageCompletedEventHandler startPageCompletedEventHandler3 = (startPageCompletedEventHandler)Delegate.Remove(startPageCompletedEventHandler2, value);
					startPageCompletedEventHandler = System.Threading.Interlocked.CompareExchange<startPageCompletedEventHandler>(ref this.startPageCompletedHandler, startPageCompletedEventHandler3, startPageCompletedEventHandler2);
				}
				while (startPageCompletedEventHandler != startPageCompletedEventHandler2);
			}
		}

		public event endPageCompletedEventHandler endPageCompleted
		{
			add
			{
				endPageCompletedEventHandler endPageCompletedEventHandler = this.endPageCompletedHandler;
				endPageCompletedEventHandler endPageCompletedEventHandler2;
				do
				{
					endPageCompletedEventHandler2 = endPageCompletedEventHandler;
					endPageCompletedEventHandler endPageCompletedEventHandler3 = (endPageCompletedEventHandler)Delegate.Combine(endPageCompletedEventHandler2, value);
					endPageCompletedEventHandler = System.Threading.Interlocked.CompareExchange<endPageCompletedEventHandler>(ref this.endPageCompletedHandler, endPageCompletedEventHandler3, endPageCompletedEventHandler2);
				}
				while (endPageCompletedEventHandler != endPageCompletedEventHandler2);
			}
			remove
			{
				endPageCompletedEventHandler endPageCompletedEventHandler = this.endPageCompletedHandler;
				endPageCompletedEventHandler endPageCompletedEventHandler2;
				do
				{
					endPageCompletedEventHandler2 = endPageCompletedEventHandler;
					endPageCompletedEventHandler endPageCompletedEventHandler3 = (endPageCompletedEventHandler)Delegate.Remove(endPageCompletedEventHandler2, value);
					endPageCompletedEventHandler = System.Threading.Interlocked.CompareExchange<endPageCompletedEventHandler>(ref this.endPageCompletedHandler, endPageCompletedEventHandler3, endPageCompletedEventHandler2);
				}
				while (endPageCompletedEventHandler != endPageCompletedEventHandler2);
			}
		}

		public event addReportToPageCompletedEventHandler addReportToPageCompleted
		{
			add
			{
				addReportToPageCompletedEventHandler addReportToPageCompletedEventHandler = this.addReportToPageCompletedHandler;
				addReportToPageCompletedEventHandler addReportToPageCompletedEventHandler2;
				do
				{
					addReportToPageCompletedEventHandler2 = addReportToPageCompletedEventHandler;
					addReportToPageCompletedEventHandler addReportToPageCompletedEventHandler3 = (addReportToPageCompletedEventHandler)Delegate.Combine(addReportToPageCompletedEventHandler2, value);
					addReportToPageCompletedEventHandler = System.Threading.Interlocked.CompareExchange<addReportToPageCompletedEventHandler>(ref this.addReportToPageCompletedHandler, addReportToPageCompletedEventHandler3, addReportToPageCompletedEventHandler2);
				}
				while (addReportToPageCompletedEventHandler != addReportToPageCompletedEventHandler2);
			}
			remove
			{
				addReportToPageCompletedEventHandler addReportToPageCompletedEventHandler = this.addReportToPageCompletedHandler;
				addReportToPageCompletedEventHandler addReportToPageCompletedEventHandler2;
				do
				{
					addReportToPageCompletedEventHandler2 = addReportToPageCompletedEventHandler;
					addReportToPageCompletedEventHandler addReportToPageCompletedEventHandler3 = (addReportToPageCompletedEventHandler)Delegate.Remove(addReportToPageCompletedEventHandler2, value);
					addReportToPageCompletedEventHandler = System.Threading.Interlocked.CompareExchange<addReportToPageCompletedEventHandler>(ref this.addReportToPageCompletedHandler, addReportToPageCompletedEventHandler3, addReportToPageCompletedEventHandler2);
				}
				while (addReportToPageCompletedEventHandler != addReportToPageCompletedEventHandler2);
			}
		}

		public event getHeadersHtmlCompletedEventHandler getHeadersHtmlCompleted
		{
			add
			{
				getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedEventHandler = this.getHeadersHtmlCompletedHandler;
				getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedEventHandler2;
				do
				{
					getHeadersHtmlCompletedEventHandler2 = getHeadersHtmlCompletedEventHandler;
					getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedEventHandler3 = (getHeadersHtmlCompletedEventHandler)Delegate.Combine(getHeadersHtmlCompletedEventHandler2, value);
					getHeadersHtmlCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getHeadersHtmlCompletedEventHandler>(ref this.getHeadersHtmlCompletedHandler, getHeadersHtmlCompletedEventHandler3, getHeadersHtmlCompletedEventHandler2);
				}
				while (getHeadersHtmlCompletedEventHandler != getHeadersHtmlCompletedEventHandler2);
			}
			remove
			{
				getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedEventHandler = this.getHeadersHtmlCompletedHandler;
				getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedEventHandler2;
				do
				{
					getHeadersHtmlCompletedEventHandler2 = getHeadersHtmlCompletedEventHandler;
					getHeadersHtmlCompletedEventHandler getHeadersHtmlCompletedEventHandler3 = (getHeadersHtmlCompletedEventHandler)Delegate.Remove(getHeadersHtmlCompletedEventHandler2, value);
					getHeadersHtmlCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getHeadersHtmlCompletedEventHandler>(ref this.getHeadersHtmlCompletedHandler, getHeadersHtmlCompletedEventHandler3, getHeadersHtmlCompletedEventHandler2);
				}
				while (getHeadersHtmlCompletedEventHandler != getHeadersHtmlCompletedEventHandler2);
			}
		}

		public event getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompleted
		{
			add
			{
				getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedEventHandler = this.getCommonBodyHtmlCompletedHandler;
				getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedEventHandler2;
				do
				{
					getCommonBodyHtmlCompletedEventHandler2 = getCommonBodyHtmlCompletedEventHandler;
					getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedEventHandler3 = (getCommonBodyHtmlCompletedEventHandler)Delegate.Combine(getCommonBodyHtmlCompletedEventHandler2, value);
					getCommonBodyHtmlCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getCommonBodyHtmlCompletedEventHandler>(ref this.getCommonBodyHtmlCompletedHandler, getCommonBodyHtmlCompletedEventHandler3, getCommonBodyHtmlCompletedEventHandler2);
				}
				while (getCommonBodyHtmlCompletedEventHandler != getCommonBodyHtmlCompletedEventHandler2);
			}
			remove
			{
				getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedEventHandler = this.getCommonBodyHtmlCompletedHandler;
				getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedEventHandler2;
				do
				{
					getCommonBodyHtmlCompletedEventHandler2 = getCommonBodyHtmlCompletedEventHandler;
					getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompletedEventHandler3 = (getCommonBodyHtmlCompletedEventHandler)Delegate.Remove(getCommonBodyHtmlCompletedEventHandler2, value);
					getCommonBodyHtmlCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getCommonBodyHtmlCompletedEventHandler>(ref this.getCommonBodyHtmlCompletedHandler, getCommonBodyHtmlCompletedEventHandler3, getCommonBodyHtmlCompletedEventHandler2);
				}
				while (getCommonBodyHtmlCompletedEventHandler != getCommonBodyHtmlCompletedEventHandler2);
			}
		}

		public event getHtmlForReportCompletedEventHandler getHtmlForReportCompleted
		{
			add
			{
				getHtmlForReportCompletedEventHandler getHtmlForReportCompletedEventHandler = this.getHtmlForReportCompletedHandler;
				getHtmlForReportCompletedEventHandler getHtmlForReportCompletedEventHandler2;
				do
				{
					getHtmlForReportCompletedEventHandler2 = getHtmlForReportCompletedEventHandler;
					getHtmlForReportCompletedEventHandler getHtmlForReportCompletedEventHandler3 = (getHtmlForReportCompletedEventHandler)Delegate.Combine(getHtmlForReportCompletedEventHandler2, value);
					getHtmlForReportCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getHtmlForReportCompletedEventHandler>(ref this.getHtmlForReportCompletedHandler, getHtmlForReportCompletedEventHandler3, getHtmlForReportCompletedEventHandler2);
				}
				while (getHtmlForReportCompletedEventHandler != getHtmlForReportCompletedEventHandler2);
			}
			remove
			{
				getHtmlForReportCompletedEventHandler getHtmlForReportCompletedEventHandler = this.getHtmlForReportCompletedHandler;
				getHtmlForReportCompletedEventHandler getHtmlForReportCompletedEventHandler2;
				do
				{
					getHtmlForReportCompletedEventHandler2 = getHtmlForReportCompletedEventHandler;
					getHtmlForReportCompletedEventHandler getHtmlForReportCompletedEventHandler3 = (getHtmlForReportCompletedEventHandler)Delegate.Remove(getHtmlForReportCompletedEventHandler2, value);
					getHtmlForReportCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getHtmlForReportCompletedEventHandler>(ref this.getHtmlForReportCompletedHandler, getHtmlForReportCompletedEventHandler3, getHtmlForReportCompletedEventHandler2);
				}
				while (getHtmlForReportCompletedEventHandler != getHtmlForReportCompletedEventHandler2);
			}
		}

		public event setBridgeCompletedEventHandler setBridgeCompleted
		{
			add
			{
				setBridgeCompletedEventHandler setBridgeCompletedEventHandler = this.setBridgeCompletedHandler;
				setBridgeCompletedEventHandler setBridgeCompletedEventHandler2;
				do
				{
					setBridgeCompletedEventHandler2 = setBridgeCompletedEventHandler;
					setBridgeCompletedEventHandler setBridgeCompletedEventHandler3 = (setBridgeCompletedEventHandler)Delegate.Combine(setBridgeCompletedEventHandler2, value);
					setBridgeCompletedEventHandler = System.Threading.Interlocked.CompareExchange<setBridgeCompletedEventHandler>(ref this.setBridgeCompletedHandler, setBridgeCompletedEventHandler3, setBridgeCompletedEventHandler2);
				}
				while (setBridgeCompletedEventHandler != setBridgeCompletedEventHandler2);
			}
			remove
			{
				setBridgeCompletedEventHandler setBridgeCompletedEventHandler = this.setBridgeCompletedHandler;
				setBridgeCompletedEventHandler setBridgeCompletedEventHandler2;
				do
				{
					setBridgeCompletedEventHandler2 = setBridgeCompletedEventHandler;
					setBridgeCompletedEventHandler setBridgeCompletedEventHandler3 = (setBridgeCompletedEventHandler)Delegate.Remove(setBridgeCompletedEventHandler2, value);
					setBridgeCompletedEventHandler = System.Threading.Interlocked.CompareExchange<setBridgeCompletedEventHandler>(ref this.setBridgeCompletedHandler, setBridgeCompletedEventHandler3, setBridgeCompletedEventHandler2);
				}
				while (setBridgeCompletedEventHandler != setBridgeCompletedEventHandler2);
			}
		}

		public event getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompleted
		{
			add
			{
				getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedEventHandler = this.getHtmlForPageWithOneReportCompletedHandler;
				getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedEventHandler2;
				do
				{
					getHtmlForPageWithOneReportCompletedEventHandler2 = getHtmlForPageWithOneReportCompletedEventHandler;
					getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedEventHandler3 = (getHtmlForPageWithOneReportCompletedEventHandler)Delegate.Combine(getHtmlForPageWithOneReportCompletedEventHandler2, value);
					getHtmlForPageWithOneReportCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getHtmlForPageWithOneReportCompletedEventHandler>(ref this.getHtmlForPageWithOneReportCompletedHandler, getHtmlForPageWithOneReportCompletedEventHandler3, getHtmlForPageWithOneReportCompletedEventHandler2);
				}
				while (getHtmlForPageWithOneReportCompletedEventHandler != getHtmlForPageWithOneReportCompletedEventHandler2);
			}
			remove
			{
				getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedEventHandler = this.getHtmlForPageWithOneReportCompletedHandler;
				getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedEventHandler2;
				do
				{
					getHtmlForPageWithOneReportCompletedEventHandler2 = getHtmlForPageWithOneReportCompletedEventHandler;
					getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompletedEventHandler3 = (getHtmlForPageWithOneReportCompletedEventHandler)Delegate.Remove(getHtmlForPageWithOneReportCompletedEventHandler2, value);
					getHtmlForPageWithOneReportCompletedEventHandler = System.Threading.Interlocked.CompareExchange<getHtmlForPageWithOneReportCompletedEventHandler>(ref this.getHtmlForPageWithOneReportCompletedHandler, getHtmlForPageWithOneReportCompletedEventHandler3, getHtmlForPageWithOneReportCompletedEventHandler2);
				}
				while (getHtmlForPageWithOneReportCompletedEventHandler != getHtmlForPageWithOneReportCompletedEventHandler2);
			}
		}

		[SoapDocumentMethod("#startPage", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "startPageResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return")]
		public string startPage([XmlElement(IsNullable = true)] StartPageParams options, [XmlElement(IsNullable = true)] string sessionID)
		{
			object[] array = this.Invoke("startPage", new object[]
			{
				options,
				sessionID
			});
			return (string)array[0];
		}

		public IAsyncResult BeginstartPage(StartPageParams options, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("startPage", new object[]
			{
				options,
				sessionID
			}, callback, asyncState);
		}

		public string EndstartPage(IAsyncResult asyncResult)
		{
			object[] array = this.EndInvoke(asyncResult);
			return (string)array[0];
		}

		public void startPageAsync(StartPageParams options, string sessionID)
		{
			this.startPageAsync(options, sessionID, null);
		}

		public void startPageAsync(StartPageParams options, string sessionID, object userState)
		{
			if (this.startPageOperationCompleted == null)
			{
				this.startPageOperationCompleted = new SendOrPostCallback(this.OnstartPageOperationCompleted);
			}
			this.InvokeAsync("startPage", new object[]
			{
				options,
				sessionID
			}, this.startPageOperationCompleted, userState);
		}

		private void OnstartPageOperationCompleted(object arg)
		{
			if (this.startPageCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.startPageCompletedHandler(this, new startPageCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#endPage", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "endPageResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void endPage(string pageID, [XmlElement(IsNullable = true)] string sessionID)
		{
			this.Invoke("endPage", new object[]
			{
				pageID,
				sessionID
			});
		}

		public IAsyncResult BeginendPage(string pageID, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("endPage", new object[]
			{
				pageID,
				sessionID
			}, callback, asyncState);
		}

		public void EndendPage(IAsyncResult asyncResult)
		{
			this.EndInvoke(asyncResult);
		}

		public void endPageAsync(string pageID, string sessionID)
		{
			this.endPageAsync(pageID, sessionID, null);
		}

		public void endPageAsync(string pageID, string sessionID, object userState)
		{
			if (this.endPageOperationCompleted == null)
			{
				this.endPageOperationCompleted = new SendOrPostCallback(this.OnendPageOperationCompleted);
			}
			this.InvokeAsync("endPage", new object[]
			{
				pageID,
				sessionID
			}, this.endPageOperationCompleted, userState);
		}

		private void OnendPageOperationCompleted(object arg)
		{
			if (this.endPageCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.endPageCompletedHandler(this, new AsyncCompletedEventArgs(invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#addReportToPage", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "addReportToPageResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void addReportToPage(string pageID, string reportID, ReportRef report, [XmlElement(IsNullable = true)] string reportViewName, [XmlElement(IsNullable = true)] ReportParams reportParams, [XmlElement(IsNullable = true)] ReportHTMLOptions options, [XmlElement(IsNullable = true)] string sessionID)
		{
			this.Invoke("addReportToPage", new object[]
			{
				pageID,
				reportID,
				report,
				reportViewName,
				reportParams,
				options,
				sessionID
			});
		}

		public IAsyncResult BeginaddReportToPage(string pageID, string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions options, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("addReportToPage", new object[]
			{
				pageID,
				reportID,
				report,
				reportViewName,
				reportParams,
				options,
				sessionID
			}, callback, asyncState);
		}

		public void EndaddReportToPage(IAsyncResult asyncResult)
		{
			this.EndInvoke(asyncResult);
		}

		public void addReportToPageAsync(string pageID, string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions options, string sessionID)
		{
			this.addReportToPageAsync(pageID, reportID, report, reportViewName, reportParams, options, sessionID, null);
		}

		public void addReportToPageAsync(string pageID, string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions options, string sessionID, object userState)
		{
			if (this.addReportToPageOperationCompleted == null)
			{
				this.addReportToPageOperationCompleted = new SendOrPostCallback(this.OnaddReportToPageOperationCompleted);
			}
			this.InvokeAsync("addReportToPage", new object[]
			{
				pageID,
				reportID,
				report,
				reportViewName,
				reportParams,
				options,
				sessionID
			}, this.addReportToPageOperationCompleted, userState);
		}

		private void OnaddReportToPageOperationCompleted(object arg)
		{
			if (this.addReportToPageCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.addReportToPageCompletedHandler(this, new AsyncCompletedEventArgs(invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getHeadersHtml", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getHeadersHtmlResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return")]
		public string getHeadersHtml(string pageID, [XmlElement(IsNullable = true)] string sessionID)
		{
			object[] array = this.Invoke("getHeadersHtml", new object[]
			{
				pageID,
				sessionID
			});
			return (string)array[0];
		}

		public IAsyncResult BegingetHeadersHtml(string pageID, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("getHeadersHtml", new object[]
			{
				pageID,
				sessionID
			}, callback, asyncState);
		}

		public string EndgetHeadersHtml(IAsyncResult asyncResult)
		{
			object[] array = this.EndInvoke(asyncResult);
			return (string)array[0];
		}

		public void getHeadersHtmlAsync(string pageID, string sessionID)
		{
			this.getHeadersHtmlAsync(pageID, sessionID, null);
		}

		public void getHeadersHtmlAsync(string pageID, string sessionID, object userState)
		{
			if (this.getHeadersHtmlOperationCompleted == null)
			{
				this.getHeadersHtmlOperationCompleted = new SendOrPostCallback(this.OngetHeadersHtmlOperationCompleted);
			}
			this.InvokeAsync("getHeadersHtml", new object[]
			{
				pageID,
				sessionID
			}, this.getHeadersHtmlOperationCompleted, userState);
		}

		private void OngetHeadersHtmlOperationCompleted(object arg)
		{
			if (this.getHeadersHtmlCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getHeadersHtmlCompletedHandler(this, new getHeadersHtmlCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getCommonBodyHtml", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getCommonBodyHtmlResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return")]
		public string getCommonBodyHtml(string pageID, [XmlElement(IsNullable = true)] string sessionID)
		{
			object[] array = this.Invoke("getCommonBodyHtml", new object[]
			{
				pageID,
				sessionID
			});
			return (string)array[0];
		}

		public IAsyncResult BegingetCommonBodyHtml(string pageID, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("getCommonBodyHtml", new object[]
			{
				pageID,
				sessionID
			}, callback, asyncState);
		}

		public string EndgetCommonBodyHtml(IAsyncResult asyncResult)
		{
			object[] array = this.EndInvoke(asyncResult);
			return (string)array[0];
		}

		public void getCommonBodyHtmlAsync(string pageID, string sessionID)
		{
			this.getCommonBodyHtmlAsync(pageID, sessionID, null);
		}

		public void getCommonBodyHtmlAsync(string pageID, string sessionID, object userState)
		{
			if (this.getCommonBodyHtmlOperationCompleted == null)
			{
				this.getCommonBodyHtmlOperationCompleted = new SendOrPostCallback(this.OngetCommonBodyHtmlOperationCompleted);
			}
			this.InvokeAsync("getCommonBodyHtml", new object[]
			{
				pageID,
				sessionID
			}, this.getCommonBodyHtmlOperationCompleted, userState);
		}

		private void OngetCommonBodyHtmlOperationCompleted(object arg)
		{
			if (this.getCommonBodyHtmlCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getCommonBodyHtmlCompletedHandler(this, new getCommonBodyHtmlCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getHtmlForReport", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getHtmlForReportResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return")]
		public string getHtmlForReport(string pageID, string pageReportID, [XmlElement(IsNullable = true)] string sessionID)
		{
			object[] array = this.Invoke("getHtmlForReport", new object[]
			{
				pageID,
				pageReportID,
				sessionID
			});
			return (string)array[0];
		}

		public IAsyncResult BegingetHtmlForReport(string pageID, string pageReportID, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("getHtmlForReport", new object[]
			{
				pageID,
				pageReportID,
				sessionID
			}, callback, asyncState);
		}

		public string EndgetHtmlForReport(IAsyncResult asyncResult)
		{
			object[] array = this.EndInvoke(asyncResult);
			return (string)array[0];
		}

		public void getHtmlForReportAsync(string pageID, string pageReportID, string sessionID)
		{
			this.getHtmlForReportAsync(pageID, pageReportID, sessionID, null);
		}

		public void getHtmlForReportAsync(string pageID, string pageReportID, string sessionID, object userState)
		{
			if (this.getHtmlForReportOperationCompleted == null)
			{
				this.getHtmlForReportOperationCompleted = new SendOrPostCallback(this.OngetHtmlForReportOperationCompleted);
			}
			this.InvokeAsync("getHtmlForReport", new object[]
			{
				pageID,
				pageReportID,
				sessionID
			}, this.getHtmlForReportOperationCompleted, userState);
		}

		private void OngetHtmlForReportOperationCompleted(object arg)
		{
			if (this.getHtmlForReportCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getHtmlForReportCompletedHandler(this, new getHtmlForReportCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#setBridge", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "setBridgeResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void setBridge([XmlElement(IsNullable = true)] string bridge, [XmlElement(IsNullable = true)] string sessionID)
		{
			this.Invoke("setBridge", new object[]
			{
				bridge,
				sessionID
			});
		}

		public IAsyncResult BeginsetBridge(string bridge, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("setBridge", new object[]
			{
				bridge,
				sessionID
			}, callback, asyncState);
		}

		public void EndsetBridge(IAsyncResult asyncResult)
		{
			this.EndInvoke(asyncResult);
		}

		public void setBridgeAsync(string bridge, string sessionID)
		{
			this.setBridgeAsync(bridge, sessionID, null);
		}

		public void setBridgeAsync(string bridge, string sessionID, object userState)
		{
			if (this.setBridgeOperationCompleted == null)
			{
				this.setBridgeOperationCompleted = new SendOrPostCallback(this.OnsetBridgeOperationCompleted);
			}
			this.InvokeAsync("setBridge", new object[]
			{
				bridge,
				sessionID
			}, this.setBridgeOperationCompleted, userState);
		}

		private void OnsetBridgeOperationCompleted(object arg)
		{
			if (this.setBridgeCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.setBridgeCompletedHandler(this, new AsyncCompletedEventArgs(invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapDocumentMethod("#getHtmlForPageWithOneReport", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getHtmlForPageWithOneReportResult", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return")]
		public string getHtmlForPageWithOneReport(string reportID, ReportRef report, [XmlElement(IsNullable = true)] string reportViewName, [XmlElement(IsNullable = true)] ReportParams reportParams, [XmlElement(IsNullable = true)] ReportHTMLOptions reportOptions, [XmlElement(IsNullable = true)] StartPageParams pageParams, [XmlElement(IsNullable = true)] string sessionID)
		{
			object[] array = this.Invoke("getHtmlForPageWithOneReport", new object[]
			{
				reportID,
				report,
				reportViewName,
				reportParams,
				reportOptions,
				pageParams,
				sessionID
			});
			return (string)array[0];
		}

		public IAsyncResult BegingetHtmlForPageWithOneReport(string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions reportOptions, StartPageParams pageParams, string sessionID, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("getHtmlForPageWithOneReport", new object[]
			{
				reportID,
				report,
				reportViewName,
				reportParams,
				reportOptions,
				pageParams,
				sessionID
			}, callback, asyncState);
		}

		public string EndgetHtmlForPageWithOneReport(IAsyncResult asyncResult)
		{
			object[] array = this.EndInvoke(asyncResult);
			return (string)array[0];
		}

		public void getHtmlForPageWithOneReportAsync(string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions reportOptions, StartPageParams pageParams, string sessionID)
		{
			this.getHtmlForPageWithOneReportAsync(reportID, report, reportViewName, reportParams, reportOptions, pageParams, sessionID, null);
		}

		public void getHtmlForPageWithOneReportAsync(string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions reportOptions, StartPageParams pageParams, string sessionID, object userState)
		{
			if (this.getHtmlForPageWithOneReportOperationCompleted == null)
			{
				this.getHtmlForPageWithOneReportOperationCompleted = new SendOrPostCallback(this.OngetHtmlForPageWithOneReportOperationCompleted);
			}
			this.InvokeAsync("getHtmlForPageWithOneReport", new object[]
			{
				reportID,
				report,
				reportViewName,
				reportParams,
				reportOptions,
				pageParams,
				sessionID
			}, this.getHtmlForPageWithOneReportOperationCompleted, userState);
		}

		private void OngetHtmlForPageWithOneReportOperationCompleted(object arg)
		{
			if (this.getHtmlForPageWithOneReportCompletedHandler != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.getHtmlForPageWithOneReportCompletedHandler(this, new getHtmlForPageWithOneReportCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		public new void CancelAsync(object userState)
		{
			base.CancelAsync(userState);
		}
	}
}
