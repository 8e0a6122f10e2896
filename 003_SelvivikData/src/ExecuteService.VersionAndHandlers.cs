using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

public partial class ExecuteService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private GetSOAPResponseXmlPathCompletedEventHandler getSOAPResponseXmlPathCompletedHandlers;
    
    private updateApplicationPropertiesCompletedEventHandler updateApplicationPropertiesCompletedHandlers;
    
    private getServerFilesListCompletedEventHandler getServerFilesListCompletedHandlers;
    
    private GetFilesInDirectoryCompletedEventHandler getFilesInDirectoryCompletedHandlers;
    
    private ExecuteStelsXmlQueryCompletedEventHandler executeStelsXmlQueryCompletedHandlers;
    
    private testHDFSConnectionCompletedEventHandler testHDFSConnectionCompletedHandlers;
    
    private TestCSVConnectionCompletedEventHandler testCSVConnectionCompletedHandlers;
    
    private getResponseforRequestCompletedEventHandler getResponseforRequestCompletedHandlers;
    
    private getWSDLOperationsCompletedEventHandler getWSDLOperationsCompletedHandlers;
    
    private GetStelsXmlSampleDataCompletedEventHandler getStelsXmlSampleDataCompletedHandlers;
    
    private TestStelsConnectionCompletedEventHandler testStelsConnectionCompletedHandlers;
    
    private TestFolderAvailabilityAndAccessCompletedEventHandler testFolderAvailabilityAndAccessCompletedHandlers;
    
    private GetStelsSoapSampleDataCompletedEventHandler getStelsSoapSampleDataCompletedHandlers;
    
    private SaveServerFilesListCompletedEventHandler saveServerFilesListCompletedHandlers;
    
    private AddImmediateTriggerCompletedEventHandler addImmediateTriggerCompletedHandlers;
    
    private AddOneTimeTriggerCompletedEventHandler addOneTimeTriggerCompletedHandlers;
    
    private StopExecutionPlanCompletedEventHandler stopExecutionPlanCompletedHandlers;
    
    private GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler getTestCaseStatusRunByTestPlanRunIdCompletedHandlers;
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string TestWebservice([System.Xml.Serialization.XmlElementAttribute("arg0", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)] string[] arg0) {
        object[] results = this.Invoke("TestWebservice", new object[] {
                    arg0});
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string GetVersion() {
        object[] results = this.Invoke("GetVersion", new object[0]);
        return ((string)(results[0]));
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://WebSErvice/")]
public partial class soapModel {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://WebSErvice/")]
public partial class soapRequest {
}
