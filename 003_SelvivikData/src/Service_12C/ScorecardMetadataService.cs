using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace Selvivik.Data.Service_12C
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Web.Services.WebServiceBindingAttribute(Name = "ScorecardMetadataService", Namespace = "urn://oracle.bi.webservices/v12")]
    public class ScorecardMetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private System.Threading.SendOrPostCallback createScorecardOperationCompleted;

        private System.Threading.SendOrPostCallback openScorecardOperationCompleted;

        private System.Threading.SendOrPostCallback closeScorecardOperationCompleted;

        private System.Threading.SendOrPostCallback editScorecardOperationCompleted;

        private System.Threading.SendOrPostCallback getScorecardDetailsOperationCompleted;

        private System.Threading.SendOrPostCallback updateScorecardSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback addStrategyNodeOperationCompleted;

        private System.Threading.SendOrPostCallback deleteStrategyNodeOperationCompleted;

        private System.Threading.SendOrPostCallback updateStrategyNodeOperationCompleted;

        private System.Threading.SendOrPostCallback addInitiativeNodeOperationCompleted;

        private System.Threading.SendOrPostCallback updateInitiativeNodeOperationCompleted;

        private System.Threading.SendOrPostCallback openTreeNodeOperationCompleted;

        private System.Threading.SendOrPostCallback deleteInitiativeNodeOperationCompleted;

        private System.Threading.SendOrPostCallback addPerspectiveOperationCompleted;

        private System.Threading.SendOrPostCallback updatePerspectiveOperationCompleted;

        private System.Threading.SendOrPostCallback deletePerspectiveOperationCompleted;

        private System.Threading.SendOrPostCallback addScorecardViewOperationCompleted;

        private System.Threading.SendOrPostCallback updateScorecardViewOperationCompleted;

        private System.Threading.SendOrPostCallback deleteScorecardViewOperationCompleted;

        private System.Threading.SendOrPostCallback updateCauseAndEffectLinkagesOperationCompleted;

        private System.Threading.SendOrPostCallback updateScorecardItemACLOperationCompleted;
        
        /// <remarks/>
        public ScorecardMetadataService(string url)
        {
            this.Url = url + "?SoapImpl=scorecardMetadataService";
        }
        
        /// <remarks/>
        public event createScorecardCompletedEventHandler createScorecardCompleted;
        
        /// <remarks/>
        public event openScorecardCompletedEventHandler openScorecardCompleted;
        
        /// <remarks/>
        public event closeScorecardCompletedEventHandler closeScorecardCompleted;
        
        /// <remarks/>
        public event editScorecardCompletedEventHandler editScorecardCompleted;
        
        /// <remarks/>
        public event getScorecardDetailsCompletedEventHandler getScorecardDetailsCompleted;
        
        /// <remarks/>
        public event updateScorecardSettingsCompletedEventHandler updateScorecardSettingsCompleted;
        
        /// <remarks/>
        public event addStrategyNodeCompletedEventHandler addStrategyNodeCompleted;
        
        /// <remarks/>
        public event deleteStrategyNodeCompletedEventHandler deleteStrategyNodeCompleted;
        
        /// <remarks/>
        public event updateStrategyNodeCompletedEventHandler updateStrategyNodeCompleted;
        
        /// <remarks/>
        public event addInitiativeNodeCompletedEventHandler addInitiativeNodeCompleted;
        
        /// <remarks/>
        public event updateInitiativeNodeCompletedEventHandler updateInitiativeNodeCompleted;
        
        /// <remarks/>
        public event openTreeNodeCompletedEventHandler openTreeNodeCompleted;
        
        /// <remarks/>
        public event deleteInitiativeNodeCompletedEventHandler deleteInitiativeNodeCompleted;
        
        /// <remarks/>
        public event addPerspectiveCompletedEventHandler addPerspectiveCompleted;
        
        /// <remarks/>
        public event updatePerspectiveCompletedEventHandler updatePerspectiveCompleted;
        
        /// <remarks/>
        public event deletePerspectiveCompletedEventHandler deletePerspectiveCompleted;
        
        /// <remarks/>
        public event addScorecardViewCompletedEventHandler addScorecardViewCompleted;
        
        /// <remarks/>
        public event updateScorecardViewCompletedEventHandler updateScorecardViewCompleted;
        
        /// <remarks/>
        public event deleteScorecardViewCompletedEventHandler deleteScorecardViewCompleted;
        
        /// <remarks/>
        public event updateCauseAndEffectLinkagesCompletedEventHandler updateCauseAndEffectLinkagesCompleted;
        
        /// <remarks/>
        public event updateScorecardItemACLCompletedEventHandler updateScorecardItemACLCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#createScorecard", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "createScorecardResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("scorecardID")]
        public string createScorecard(string name, string description, string path, string rootNodeName, bool useDefaultPerspectives, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("createScorecard", new object[] {
                        name,
                        description,
                        path,
                        rootNodeName,
                        useDefaultPerspectives,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincreateScorecard(string name, string description, string path, string rootNodeName, bool useDefaultPerspectives, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("createScorecard", new object[] {
                        name,
                        description,
                        path,
                        rootNodeName,
                        useDefaultPerspectives,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndcreateScorecard(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void createScorecardAsync(string name, string description, string path, string rootNodeName, bool useDefaultPerspectives, string sessionID)
        {
            this.createScorecardAsync(name, description, path, rootNodeName, useDefaultPerspectives, sessionID, null);
        }
        
        /// <remarks/>
        public void createScorecardAsync(string name, string description, string path, string rootNodeName, bool useDefaultPerspectives, string sessionID, object userState)
        {
            if ((this.createScorecardOperationCompleted == null))
            {
                this.createScorecardOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateScorecardOperationCompleted);
            }
            this.InvokeAsync("createScorecard", new object[] {
                        name,
                        description,
                        path,
                        rootNodeName,
                        useDefaultPerspectives,
                        sessionID}, this.createScorecardOperationCompleted, userState);
        }
        
        private void OncreateScorecardOperationCompleted(object arg)
        {
            if ((this.createScorecardCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createScorecardCompleted(this, new createScorecardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#openScorecard", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "openScorecardResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("scorecardID")]
        public string openScorecard(string path, bool readWrite, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("openScorecard", new object[] {
                        path,
                        readWrite,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginopenScorecard(string path, bool readWrite, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("openScorecard", new object[] {
                        path,
                        readWrite,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndopenScorecard(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void openScorecardAsync(string path, bool readWrite, string sessionID)
        {
            this.openScorecardAsync(path, readWrite, sessionID, null);
        }
        
        /// <remarks/>
        public void openScorecardAsync(string path, bool readWrite, string sessionID, object userState)
        {
            if ((this.openScorecardOperationCompleted == null))
            {
                this.openScorecardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnopenScorecardOperationCompleted);
            }
            this.InvokeAsync("openScorecard", new object[] {
                        path,
                        readWrite,
                        sessionID}, this.openScorecardOperationCompleted, userState);
        }
        
        private void OnopenScorecardOperationCompleted(object arg)
        {
            if ((this.openScorecardCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.openScorecardCompleted(this, new openScorecardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#closeScorecard", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "closeScorecardResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void closeScorecard(string scorecardID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            this.Invoke("closeScorecard", new object[] {
                        scorecardID,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincloseScorecard(string scorecardID, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("closeScorecard", new object[] {
                        scorecardID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndcloseScorecard(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void closeScorecardAsync(string scorecardID, string sessionID)
        {
            this.closeScorecardAsync(scorecardID, sessionID, null);
        }
        
        /// <remarks/>
        public void closeScorecardAsync(string scorecardID, string sessionID, object userState)
        {
            if ((this.closeScorecardOperationCompleted == null))
            {
                this.closeScorecardOperationCompleted = new System.Threading.SendOrPostCallback(this.OncloseScorecardOperationCompleted);
            }
            this.InvokeAsync("closeScorecard", new object[] {
                        scorecardID,
                        sessionID}, this.closeScorecardOperationCompleted, userState);
        }
        
        private void OncloseScorecardOperationCompleted(object arg)
        {
            if ((this.closeScorecardCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.closeScorecardCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#editScorecard", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "editScorecardResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void editScorecard(string scorecardID, bool edit, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            this.Invoke("editScorecard", new object[] {
                        scorecardID,
                        edit,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegineditScorecard(string scorecardID, bool edit, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("editScorecard", new object[] {
                        scorecardID,
                        edit,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndeditScorecard(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void editScorecardAsync(string scorecardID, bool edit, string sessionID)
        {
            this.editScorecardAsync(scorecardID, edit, sessionID, null);
        }
        
        /// <remarks/>
        public void editScorecardAsync(string scorecardID, bool edit, string sessionID, object userState)
        {
            if ((this.editScorecardOperationCompleted == null))
            {
                this.editScorecardOperationCompleted = new System.Threading.SendOrPostCallback(this.OneditScorecardOperationCompleted);
            }
            this.InvokeAsync("editScorecard", new object[] {
                        scorecardID,
                        edit,
                        sessionID}, this.editScorecardOperationCompleted, userState);
        }
        
        private void OneditScorecardOperationCompleted(object arg)
        {
            if ((this.editScorecardCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.editScorecardCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getScorecardDetails", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getScorecardDetailsResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("scorecardSettings")]
        public ScorecardSettings getScorecardDetails(string scorecardID, int details, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] ScorecardDetailsOptions options, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID, [System.Xml.Serialization.XmlArrayItemAttribute("perspective", IsNullable = false)] out Perspective[] perspectives, [System.Xml.Serialization.XmlArrayItemAttribute("node", IsNullable = false)] out StrategyNode[] strategyNodes, [System.Xml.Serialization.XmlArrayItemAttribute("node", IsNullable = false)] out InitiativeNode[] initiativeNodes, [System.Xml.Serialization.XmlArrayItemAttribute("linkage", IsNullable = false)] out CauseAndEffectLinkage[] causeEffectLinkages, [System.Xml.Serialization.XmlArrayItemAttribute("scorecardView", IsNullable = false)] out ScorecardView[] viewDocuments)
        {
            object[] results = this.Invoke("getScorecardDetails", new object[] {
                        scorecardID,
                        details,
                        options,
                        sessionID});
            perspectives = ((Perspective[])(results[1]));
            strategyNodes = ((StrategyNode[])(results[2]));
            initiativeNodes = ((InitiativeNode[])(results[3]));
            causeEffectLinkages = ((CauseAndEffectLinkage[])(results[4]));
            viewDocuments = ((ScorecardView[])(results[5]));
            return ((ScorecardSettings)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetScorecardDetails(string scorecardID, int details, ScorecardDetailsOptions options, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getScorecardDetails", new object[] {
                        scorecardID,
                        details,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ScorecardSettings EndgetScorecardDetails(System.IAsyncResult asyncResult, out Perspective[] perspectives, out StrategyNode[] strategyNodes, out InitiativeNode[] initiativeNodes, out CauseAndEffectLinkage[] causeEffectLinkages, out ScorecardView[] viewDocuments)
        {
            object[] results = this.EndInvoke(asyncResult);
            perspectives = ((Perspective[])(results[1]));
            strategyNodes = ((StrategyNode[])(results[2]));
            initiativeNodes = ((InitiativeNode[])(results[3]));
            causeEffectLinkages = ((CauseAndEffectLinkage[])(results[4]));
            viewDocuments = ((ScorecardView[])(results[5]));
            return ((ScorecardSettings)(results[0]));
        }
        
        /// <remarks/>
        public void getScorecardDetailsAsync(string scorecardID, int details, ScorecardDetailsOptions options, string sessionID)
        {
            this.getScorecardDetailsAsync(scorecardID, details, options, sessionID, null);
        }
        
        /// <remarks/>
        public void getScorecardDetailsAsync(string scorecardID, int details, ScorecardDetailsOptions options, string sessionID, object userState)
        {
            if ((this.getScorecardDetailsOperationCompleted == null))
            {
                this.getScorecardDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetScorecardDetailsOperationCompleted);
            }
            this.InvokeAsync("getScorecardDetails", new object[] {
                        scorecardID,
                        details,
                        options,
                        sessionID}, this.getScorecardDetailsOperationCompleted, userState);
        }
        
        private void OngetScorecardDetailsOperationCompleted(object arg)
        {
            if ((this.getScorecardDetailsCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getScorecardDetailsCompleted(this, new getScorecardDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateScorecardSettings", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateScorecardSettingsResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateScorecardSettings(string scorecardID, ScorecardSettings scorecardSettings, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            this.Invoke("updateScorecardSettings", new object[] {
                        scorecardID,
                        scorecardSettings,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateScorecardSettings(string scorecardID, ScorecardSettings scorecardSettings, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateScorecardSettings", new object[] {
                        scorecardID,
                        scorecardSettings,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateScorecardSettings(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateScorecardSettingsAsync(string scorecardID, ScorecardSettings scorecardSettings, string sessionID)
        {
            this.updateScorecardSettingsAsync(scorecardID, scorecardSettings, sessionID, null);
        }
        
        /// <remarks/>
        public void updateScorecardSettingsAsync(string scorecardID, ScorecardSettings scorecardSettings, string sessionID, object userState)
        {
            if ((this.updateScorecardSettingsOperationCompleted == null))
            {
                this.updateScorecardSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateScorecardSettingsOperationCompleted);
            }
            this.InvokeAsync("updateScorecardSettings", new object[] {
                        scorecardID,
                        scorecardSettings,
                        sessionID}, this.updateScorecardSettingsOperationCompleted, userState);
        }
        
        private void OnupdateScorecardSettingsOperationCompleted(object arg)
        {
            if ((this.updateScorecardSettingsCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateScorecardSettingsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addStrategyNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "addStrategyNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("nodeID")]
        public string addStrategyNode(string scorecardID, StrategyNode strategyNode, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] out StrategyNode node)
        {
            object[] results = this.Invoke("addStrategyNode", new object[] {
                        scorecardID,
                        strategyNode,
                        sessionID});
            node = ((StrategyNode)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddStrategyNode(string scorecardID, StrategyNode strategyNode, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("addStrategyNode", new object[] {
                        scorecardID,
                        strategyNode,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndaddStrategyNode(System.IAsyncResult asyncResult, out StrategyNode node)
        {
            object[] results = this.EndInvoke(asyncResult);
            node = ((StrategyNode)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void addStrategyNodeAsync(string scorecardID, StrategyNode strategyNode, string sessionID)
        {
            this.addStrategyNodeAsync(scorecardID, strategyNode, sessionID, null);
        }
        
        /// <remarks/>
        public void addStrategyNodeAsync(string scorecardID, StrategyNode strategyNode, string sessionID, object userState)
        {
            if ((this.addStrategyNodeOperationCompleted == null))
            {
                this.addStrategyNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddStrategyNodeOperationCompleted);
            }
            this.InvokeAsync("addStrategyNode", new object[] {
                        scorecardID,
                        strategyNode,
                        sessionID}, this.addStrategyNodeOperationCompleted, userState);
        }
        
        private void OnaddStrategyNodeOperationCompleted(object arg)
        {
            if ((this.addStrategyNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addStrategyNodeCompleted(this, new addStrategyNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteStrategyNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "deleteStrategyNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteStrategyNode(string scorecardID, ref string nodeID, bool removeLinkedObject, bool recursive, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("deleteStrategyNode", new object[] {
                        scorecardID,
                        nodeID,
                        removeLinkedObject,
                        recursive,
                        sessionID});
            nodeID = ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteStrategyNode(string scorecardID, string nodeID, bool removeLinkedObject, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("deleteStrategyNode", new object[] {
                        scorecardID,
                        nodeID,
                        removeLinkedObject,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteStrategyNode(System.IAsyncResult asyncResult, out string nodeID)
        {
            object[] results = this.EndInvoke(asyncResult);
            nodeID = ((string)(results[0]));
        }
        
        /// <remarks/>
        public void deleteStrategyNodeAsync(string scorecardID, string nodeID, bool removeLinkedObject, bool recursive, string sessionID)
        {
            this.deleteStrategyNodeAsync(scorecardID, nodeID, removeLinkedObject, recursive, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteStrategyNodeAsync(string scorecardID, string nodeID, bool removeLinkedObject, bool recursive, string sessionID, object userState)
        {
            if ((this.deleteStrategyNodeOperationCompleted == null))
            {
                this.deleteStrategyNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteStrategyNodeOperationCompleted);
            }
            this.InvokeAsync("deleteStrategyNode", new object[] {
                        scorecardID,
                        nodeID,
                        removeLinkedObject,
                        recursive,
                        sessionID}, this.deleteStrategyNodeOperationCompleted, userState);
        }
        
        private void OndeleteStrategyNodeOperationCompleted(object arg)
        {
            if ((this.deleteStrategyNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteStrategyNodeCompleted(this, new deleteStrategyNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateStrategyNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateStrategyNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("node", IsNullable = true)]
        public StrategyNode updateStrategyNode(string scorecardID, StrategyNode strategyNode, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("updateStrategyNode", new object[] {
                        scorecardID,
                        strategyNode,
                        sessionID});
            return ((StrategyNode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateStrategyNode(string scorecardID, StrategyNode strategyNode, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateStrategyNode", new object[] {
                        scorecardID,
                        strategyNode,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public StrategyNode EndupdateStrategyNode(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((StrategyNode)(results[0]));
        }
        
        /// <remarks/>
        public void updateStrategyNodeAsync(string scorecardID, StrategyNode strategyNode, string sessionID)
        {
            this.updateStrategyNodeAsync(scorecardID, strategyNode, sessionID, null);
        }
        
        /// <remarks/>
        public void updateStrategyNodeAsync(string scorecardID, StrategyNode strategyNode, string sessionID, object userState)
        {
            if ((this.updateStrategyNodeOperationCompleted == null))
            {
                this.updateStrategyNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateStrategyNodeOperationCompleted);
            }
            this.InvokeAsync("updateStrategyNode", new object[] {
                        scorecardID,
                        strategyNode,
                        sessionID}, this.updateStrategyNodeOperationCompleted, userState);
        }
        
        private void OnupdateStrategyNodeOperationCompleted(object arg)
        {
            if ((this.updateStrategyNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateStrategyNodeCompleted(this, new updateStrategyNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addInitiativeNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "addInitiativeNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("nodeID")]
        public string addInitiativeNode(string scorecardID, InitiativeNode initiativeNode, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] out InitiativeNode node)
        {
            object[] results = this.Invoke("addInitiativeNode", new object[] {
                        scorecardID,
                        initiativeNode,
                        sessionID});
            node = ((InitiativeNode)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddInitiativeNode(string scorecardID, InitiativeNode initiativeNode, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("addInitiativeNode", new object[] {
                        scorecardID,
                        initiativeNode,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndaddInitiativeNode(System.IAsyncResult asyncResult, out InitiativeNode node)
        {
            object[] results = this.EndInvoke(asyncResult);
            node = ((InitiativeNode)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void addInitiativeNodeAsync(string scorecardID, InitiativeNode initiativeNode, string sessionID)
        {
            this.addInitiativeNodeAsync(scorecardID, initiativeNode, sessionID, null);
        }
        
        /// <remarks/>
        public void addInitiativeNodeAsync(string scorecardID, InitiativeNode initiativeNode, string sessionID, object userState)
        {
            if ((this.addInitiativeNodeOperationCompleted == null))
            {
                this.addInitiativeNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddInitiativeNodeOperationCompleted);
            }
            this.InvokeAsync("addInitiativeNode", new object[] {
                        scorecardID,
                        initiativeNode,
                        sessionID}, this.addInitiativeNodeOperationCompleted, userState);
        }
        
        private void OnaddInitiativeNodeOperationCompleted(object arg)
        {
            if ((this.addInitiativeNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addInitiativeNodeCompleted(this, new addInitiativeNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateInitiativeNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateInitiativeNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("node", IsNullable = true)]
        public InitiativeNode updateInitiativeNode(string scorecardID, InitiativeNode initiativeNode, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("updateInitiativeNode", new object[] {
                        scorecardID,
                        initiativeNode,
                        sessionID});
            return ((InitiativeNode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateInitiativeNode(string scorecardID, InitiativeNode initiativeNode, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateInitiativeNode", new object[] {
                        scorecardID,
                        initiativeNode,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public InitiativeNode EndupdateInitiativeNode(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((InitiativeNode)(results[0]));
        }
        
        /// <remarks/>
        public void updateInitiativeNodeAsync(string scorecardID, InitiativeNode initiativeNode, string sessionID)
        {
            this.updateInitiativeNodeAsync(scorecardID, initiativeNode, sessionID, null);
        }
        
        /// <remarks/>
        public void updateInitiativeNodeAsync(string scorecardID, InitiativeNode initiativeNode, string sessionID, object userState)
        {
            if ((this.updateInitiativeNodeOperationCompleted == null))
            {
                this.updateInitiativeNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateInitiativeNodeOperationCompleted);
            }
            this.InvokeAsync("updateInitiativeNode", new object[] {
                        scorecardID,
                        initiativeNode,
                        sessionID}, this.updateInitiativeNodeOperationCompleted, userState);
        }
        
        private void OnupdateInitiativeNodeOperationCompleted(object arg)
        {
            if ((this.updateInitiativeNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateInitiativeNodeCompleted(this, new updateInitiativeNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#openTreeNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "openTreeNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("nodeInitiative", typeof(InitiativeNode), IsNullable = true)]
        [return: System.Xml.Serialization.XmlElementAttribute("nodeStrategy", typeof(StrategyNode), IsNullable = true)]
        public object openTreeNode(string scorecardID, string nodeID, string type, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("openTreeNode", new object[] {
                        scorecardID,
                        nodeID,
                        type,
                        sessionID});
            return results[0];
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginopenTreeNode(string scorecardID, string nodeID, string type, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("openTreeNode", new object[] {
                        scorecardID,
                        nodeID,
                        type,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndopenTreeNode(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return results[0];
        }
        
        /// <remarks/>
        public void openTreeNodeAsync(string scorecardID, string nodeID, string type, string sessionID)
        {
            this.openTreeNodeAsync(scorecardID, nodeID, type, sessionID, null);
        }
        
        /// <remarks/>
        public void openTreeNodeAsync(string scorecardID, string nodeID, string type, string sessionID, object userState)
        {
            if ((this.openTreeNodeOperationCompleted == null))
            {
                this.openTreeNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnopenTreeNodeOperationCompleted);
            }
            this.InvokeAsync("openTreeNode", new object[] {
                        scorecardID,
                        nodeID,
                        type,
                        sessionID}, this.openTreeNodeOperationCompleted, userState);
        }
        
        private void OnopenTreeNodeOperationCompleted(object arg)
        {
            if ((this.openTreeNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.openTreeNodeCompleted(this, new openTreeNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteInitiativeNode", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "deleteInitiativeNodeResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteInitiativeNode(string scorecardID, ref string nodeID, bool removeLinkedObject, bool recursive, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("deleteInitiativeNode", new object[] {
                        scorecardID,
                        nodeID,
                        removeLinkedObject,
                        recursive,
                        sessionID});
            nodeID = ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteInitiativeNode(string scorecardID, string nodeID, bool removeLinkedObject, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("deleteInitiativeNode", new object[] {
                        scorecardID,
                        nodeID,
                        removeLinkedObject,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteInitiativeNode(System.IAsyncResult asyncResult, out string nodeID)
        {
            object[] results = this.EndInvoke(asyncResult);
            nodeID = ((string)(results[0]));
        }
        
        /// <remarks/>
        public void deleteInitiativeNodeAsync(string scorecardID, string nodeID, bool removeLinkedObject, bool recursive, string sessionID)
        {
            this.deleteInitiativeNodeAsync(scorecardID, nodeID, removeLinkedObject, recursive, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteInitiativeNodeAsync(string scorecardID, string nodeID, bool removeLinkedObject, bool recursive, string sessionID, object userState)
        {
            if ((this.deleteInitiativeNodeOperationCompleted == null))
            {
                this.deleteInitiativeNodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteInitiativeNodeOperationCompleted);
            }
            this.InvokeAsync("deleteInitiativeNode", new object[] {
                        scorecardID,
                        nodeID,
                        removeLinkedObject,
                        recursive,
                        sessionID}, this.deleteInitiativeNodeOperationCompleted, userState);
        }
        
        private void OndeleteInitiativeNodeOperationCompleted(object arg)
        {
            if ((this.deleteInitiativeNodeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteInitiativeNodeCompleted(this, new deleteInitiativeNodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addPerspective", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "addPerspectiveResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("perspectiveID")]
        public string addPerspective(string scorecardID, ref Perspective perspective, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("addPerspective", new object[] {
                        scorecardID,
                        perspective,
                        sessionID});
            perspective = ((Perspective)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddPerspective(string scorecardID, Perspective perspective, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("addPerspective", new object[] {
                        scorecardID,
                        perspective,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndaddPerspective(System.IAsyncResult asyncResult, out Perspective perspective)
        {
            object[] results = this.EndInvoke(asyncResult);
            perspective = ((Perspective)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void addPerspectiveAsync(string scorecardID, Perspective perspective, string sessionID)
        {
            this.addPerspectiveAsync(scorecardID, perspective, sessionID, null);
        }
        
        /// <remarks/>
        public void addPerspectiveAsync(string scorecardID, Perspective perspective, string sessionID, object userState)
        {
            if ((this.addPerspectiveOperationCompleted == null))
            {
                this.addPerspectiveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddPerspectiveOperationCompleted);
            }
            this.InvokeAsync("addPerspective", new object[] {
                        scorecardID,
                        perspective,
                        sessionID}, this.addPerspectiveOperationCompleted, userState);
        }
        
        private void OnaddPerspectiveOperationCompleted(object arg)
        {
            if ((this.addPerspectiveCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addPerspectiveCompleted(this, new addPerspectiveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updatePerspective", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updatePerspectiveResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updatePerspective(string scorecardID, ref Perspective perspective, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("updatePerspective", new object[] {
                        scorecardID,
                        perspective,
                        sessionID});
            perspective = ((Perspective)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdatePerspective(string scorecardID, Perspective perspective, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updatePerspective", new object[] {
                        scorecardID,
                        perspective,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdatePerspective(System.IAsyncResult asyncResult, out Perspective perspective)
        {
            object[] results = this.EndInvoke(asyncResult);
            perspective = ((Perspective)(results[0]));
        }
        
        /// <remarks/>
        public void updatePerspectiveAsync(string scorecardID, Perspective perspective, string sessionID)
        {
            this.updatePerspectiveAsync(scorecardID, perspective, sessionID, null);
        }
        
        /// <remarks/>
        public void updatePerspectiveAsync(string scorecardID, Perspective perspective, string sessionID, object userState)
        {
            if ((this.updatePerspectiveOperationCompleted == null))
            {
                this.updatePerspectiveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdatePerspectiveOperationCompleted);
            }
            this.InvokeAsync("updatePerspective", new object[] {
                        scorecardID,
                        perspective,
                        sessionID}, this.updatePerspectiveOperationCompleted, userState);
        }
        
        private void OnupdatePerspectiveOperationCompleted(object arg)
        {
            if ((this.updatePerspectiveCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updatePerspectiveCompleted(this, new updatePerspectiveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deletePerspective", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "deletePerspectiveResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deletePerspective(string scorecardID, string perspectiveID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            this.Invoke("deletePerspective", new object[] {
                        scorecardID,
                        perspectiveID,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeletePerspective(string scorecardID, string perspectiveID, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("deletePerspective", new object[] {
                        scorecardID,
                        perspectiveID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeletePerspective(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deletePerspectiveAsync(string scorecardID, string perspectiveID, string sessionID)
        {
            this.deletePerspectiveAsync(scorecardID, perspectiveID, sessionID, null);
        }
        
        /// <remarks/>
        public void deletePerspectiveAsync(string scorecardID, string perspectiveID, string sessionID, object userState)
        {
            if ((this.deletePerspectiveOperationCompleted == null))
            {
                this.deletePerspectiveOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeletePerspectiveOperationCompleted);
            }
            this.InvokeAsync("deletePerspective", new object[] {
                        scorecardID,
                        perspectiveID,
                        sessionID}, this.deletePerspectiveOperationCompleted, userState);
        }
        
        private void OndeletePerspectiveOperationCompleted(object arg)
        {
            if ((this.deletePerspectiveCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deletePerspectiveCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addScorecardView", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "addScorecardViewResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void addScorecardView(string scorecardID, ref ScorecardView scorecardView, bool overwrite, [System.Xml.Serialization.XmlIgnoreAttribute()] bool overwriteSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("addScorecardView", new object[] {
                        scorecardID,
                        scorecardView,
                        overwrite,
                        overwriteSpecified,
                        sessionID});
            scorecardView = ((ScorecardView)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddScorecardView(string scorecardID, ScorecardView scorecardView, bool overwrite, bool overwriteSpecified, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("addScorecardView", new object[] {
                        scorecardID,
                        scorecardView,
                        overwrite,
                        overwriteSpecified,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndaddScorecardView(System.IAsyncResult asyncResult, out ScorecardView scorecardView)
        {
            object[] results = this.EndInvoke(asyncResult);
            scorecardView = ((ScorecardView)(results[0]));
        }
        
        /// <remarks/>
        public void addScorecardViewAsync(string scorecardID, ScorecardView scorecardView, bool overwrite, bool overwriteSpecified, string sessionID)
        {
            this.addScorecardViewAsync(scorecardID, scorecardView, overwrite, overwriteSpecified, sessionID, null);
        }
        
        /// <remarks/>
        public void addScorecardViewAsync(string scorecardID, ScorecardView scorecardView, bool overwrite, bool overwriteSpecified, string sessionID, object userState)
        {
            if ((this.addScorecardViewOperationCompleted == null))
            {
                this.addScorecardViewOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddScorecardViewOperationCompleted);
            }
            this.InvokeAsync("addScorecardView", new object[] {
                        scorecardID,
                        scorecardView,
                        overwrite,
                        overwriteSpecified,
                        sessionID}, this.addScorecardViewOperationCompleted, userState);
        }
        
        private void OnaddScorecardViewOperationCompleted(object arg)
        {
            if ((this.addScorecardViewCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addScorecardViewCompleted(this, new addScorecardViewCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateScorecardView", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateScorecardViewResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateScorecardView(string scorecardID, ref ScorecardView scorecardView, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("updateScorecardView", new object[] {
                        scorecardID,
                        scorecardView,
                        sessionID});
            scorecardView = ((ScorecardView)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateScorecardView(string scorecardID, ScorecardView scorecardView, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateScorecardView", new object[] {
                        scorecardID,
                        scorecardView,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateScorecardView(System.IAsyncResult asyncResult, out ScorecardView scorecardView)
        {
            object[] results = this.EndInvoke(asyncResult);
            scorecardView = ((ScorecardView)(results[0]));
        }
        
        /// <remarks/>
        public void updateScorecardViewAsync(string scorecardID, ScorecardView scorecardView, string sessionID)
        {
            this.updateScorecardViewAsync(scorecardID, scorecardView, sessionID, null);
        }
        
        /// <remarks/>
        public void updateScorecardViewAsync(string scorecardID, ScorecardView scorecardView, string sessionID, object userState)
        {
            if ((this.updateScorecardViewOperationCompleted == null))
            {
                this.updateScorecardViewOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateScorecardViewOperationCompleted);
            }
            this.InvokeAsync("updateScorecardView", new object[] {
                        scorecardID,
                        scorecardView,
                        sessionID}, this.updateScorecardViewOperationCompleted, userState);
        }
        
        private void OnupdateScorecardViewOperationCompleted(object arg)
        {
            if ((this.updateScorecardViewCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateScorecardViewCompleted(this, new updateScorecardViewCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteScorecardView", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "deleteScorecardViewResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteScorecardView(string scorecardID, string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            this.Invoke("deleteScorecardView", new object[] {
                        scorecardID,
                        path,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteScorecardView(string scorecardID, string path, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("deleteScorecardView", new object[] {
                        scorecardID,
                        path,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteScorecardView(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteScorecardViewAsync(string scorecardID, string path, string sessionID)
        {
            this.deleteScorecardViewAsync(scorecardID, path, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteScorecardViewAsync(string scorecardID, string path, string sessionID, object userState)
        {
            if ((this.deleteScorecardViewOperationCompleted == null))
            {
                this.deleteScorecardViewOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteScorecardViewOperationCompleted);
            }
            this.InvokeAsync("deleteScorecardView", new object[] {
                        scorecardID,
                        path,
                        sessionID}, this.deleteScorecardViewOperationCompleted, userState);
        }
        
        private void OndeleteScorecardViewOperationCompleted(object arg)
        {
            if ((this.deleteScorecardViewCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteScorecardViewCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateCauseAndEffectLinkages", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateCauseAndEffectLinkagesResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("failure", IsNullable = false)]
        [return: System.Xml.Serialization.XmlArrayAttribute("failedUpdates")]
        public CauseAndEffectLinkagesUpdateFailure[] updateCauseAndEffectLinkages(string scorecardID, [System.Xml.Serialization.XmlArrayItemAttribute("linkage", IsNullable = false)] ref CauseAndEffectLinkage[] causeEffectLinkages, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("updateCauseAndEffectLinkages", new object[] {
                        scorecardID,
                        causeEffectLinkages,
                        sessionID});
            causeEffectLinkages = ((CauseAndEffectLinkage[])(results[1]));
            return ((CauseAndEffectLinkagesUpdateFailure[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateCauseAndEffectLinkages(string scorecardID, CauseAndEffectLinkage[] causeEffectLinkages, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateCauseAndEffectLinkages", new object[] {
                        scorecardID,
                        causeEffectLinkages,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public CauseAndEffectLinkagesUpdateFailure[] EndupdateCauseAndEffectLinkages(System.IAsyncResult asyncResult, out CauseAndEffectLinkage[] causeEffectLinkages)
        {
            object[] results = this.EndInvoke(asyncResult);
            causeEffectLinkages = ((CauseAndEffectLinkage[])(results[1]));
            return ((CauseAndEffectLinkagesUpdateFailure[])(results[0]));
        }
        
        /// <remarks/>
        public void updateCauseAndEffectLinkagesAsync(string scorecardID, CauseAndEffectLinkage[] causeEffectLinkages, string sessionID)
        {
            this.updateCauseAndEffectLinkagesAsync(scorecardID, causeEffectLinkages, sessionID, null);
        }
        
        /// <remarks/>
        public void updateCauseAndEffectLinkagesAsync(string scorecardID, CauseAndEffectLinkage[] causeEffectLinkages, string sessionID, object userState)
        {
            if ((this.updateCauseAndEffectLinkagesOperationCompleted == null))
            {
                this.updateCauseAndEffectLinkagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateCauseAndEffectLinkagesOperationCompleted);
            }
            this.InvokeAsync("updateCauseAndEffectLinkages", new object[] {
                        scorecardID,
                        causeEffectLinkages,
                        sessionID}, this.updateCauseAndEffectLinkagesOperationCompleted, userState);
        }
        
        private void OnupdateCauseAndEffectLinkagesOperationCompleted(object arg)
        {
            if ((this.updateCauseAndEffectLinkagesCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateCauseAndEffectLinkagesCompleted(this, new updateCauseAndEffectLinkagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateScorecardItemACL", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateScorecardItemACLResult", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updatedItem")]
        public UpdatedScorecardACLItem[] updateScorecardItemACL(string scorecardID, ScorecardItemType type, string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string id, ACL acl, UpdateCatalogItemACLParams options, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("updateScorecardItemACL", new object[] {
                        scorecardID,
                        type,
                        path,
                        id,
                        acl,
                        options,
                        sessionID});
            return ((UpdatedScorecardACLItem[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateScorecardItemACL(string scorecardID, ScorecardItemType type, string path, string id, ACL acl, UpdateCatalogItemACLParams options, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateScorecardItemACL", new object[] {
                        scorecardID,
                        type,
                        path,
                        id,
                        acl,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public UpdatedScorecardACLItem[] EndupdateScorecardItemACL(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((UpdatedScorecardACLItem[])(results[0]));
        }
        
        /// <remarks/>
        public void updateScorecardItemACLAsync(string scorecardID, ScorecardItemType type, string path, string id, ACL acl, UpdateCatalogItemACLParams options, string sessionID)
        {
            this.updateScorecardItemACLAsync(scorecardID, type, path, id, acl, options, sessionID, null);
        }
        
        /// <remarks/>
        public void updateScorecardItemACLAsync(string scorecardID, ScorecardItemType type, string path, string id, ACL acl, UpdateCatalogItemACLParams options, string sessionID, object userState)
        {
            if ((this.updateScorecardItemACLOperationCompleted == null))
            {
                this.updateScorecardItemACLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateScorecardItemACLOperationCompleted);
            }
            this.InvokeAsync("updateScorecardItemACL", new object[] {
                        scorecardID,
                        type,
                        path,
                        id,
                        acl,
                        options,
                        sessionID}, this.updateScorecardItemACLOperationCompleted, userState);
        }
        
        private void OnupdateScorecardItemACLOperationCompleted(object arg)
        {
            if ((this.updateScorecardItemACLCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateScorecardItemACLCompleted(this, new updateScorecardItemACLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }
    }
}
