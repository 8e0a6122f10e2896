/*
 * Acts as a SOAP client proxy built on SoapHttpClientProtocol. Each remote operation here can be
 * called four ways: as a blocking call through Invoke, as a Begin/End pair through BeginInvoke and
 * EndInvoke, or as an event-based Async call through InvokeAsync whose completion comes back
 * through a private handler. The Async path lazily creates one SendOrPostCallback per operation
 * and keeps it in a field. When the call completes, it wraps the base class's
 * InvokeCompletedEventArgs into an operation-specific args object and raises that operation's
 * Completed event. The event accessors at the top all share one lock-free pattern that swaps a
 * backing delegate field with Interlocked.CompareExchange, so handlers can be attached and
 * detached from several threads without a lock.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

public partial class ExecuteService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    /// <summary>
    /// Custom accessors replace the compiler's default event storage: subscribers are kept in
    /// getSOAPResponseXmlPathCompletedHandlers, and any code raising this event reads that field.
    /// Both accessors use a read, build, compare-and-swap loop instead of taking a lock.
    /// </summary>
    public event  GetSOAPResponseXmlPathCompletedEventHandler GetSOAPResponseXmlPathCompleted {
        add {
            // Snapshot of the current handler list; another thread may replace it before the swap
            // below, which the loop detects.
            GetSOAPResponseXmlPathCompletedEventHandler a = getSOAPResponseXmlPathCompletedHandlers;
            GetSOAPResponseXmlPathCompletedEventHandler b;
            do {
                // b holds the exact list the new delegate is built from, so the exchange can
                // confirm nothing changed in between.
                b = a;
                // Delegate.Combine never mutates b; it returns a new multicast delegate with value
                // appended at the end, returns value itself when b is null, and returns b when
                // value is null.
                GetSOAPResponseXmlPathCompletedEventHandler c = ((GetSOAPResponseXmlPathCompletedEventHandler)(System.Delegate.Combine(b, value)));
                // CompareExchange writes c only if the field still holds b, and returns whatever
                // it found there; if another thread subscribed or unsubscribed meanwhile, a
                // differs from b and the loop rebuilds from that newer list, so neither change is
                // lost.
                a = System.Threading.Interlocked.CompareExchange(ref getSOAPResponseXmlPathCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        // Removal mirrors the add loop, retrying until the field is swapped from the same list the
        // result was computed from.
        remove {
            GetSOAPResponseXmlPathCompletedEventHandler a = getSOAPResponseXmlPathCompletedHandlers;
            GetSOAPResponseXmlPathCompletedEventHandler b;
            do {
                b = a;
                // Delegate.Remove drops the last occurrence of value's invocation list from b;
                // removing a handler that was never added returns b unchanged, and removing the
                // only handler yields null, leaving the event with no subscribers.
                GetSOAPResponseXmlPathCompletedEventHandler c = ((GetSOAPResponseXmlPathCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getSOAPResponseXmlPathCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// Same compare-and-swap subscription scheme, backed by
    /// updateApplicationPropertiesCompletedHandlers.
    /// </summary>
    public event  updateApplicationPropertiesCompletedEventHandler updateApplicationPropertiesCompleted {
        add {
            updateApplicationPropertiesCompletedEventHandler a = updateApplicationPropertiesCompletedHandlers;
            updateApplicationPropertiesCompletedEventHandler b;
            do {
                b = a;
                updateApplicationPropertiesCompletedEventHandler c = ((updateApplicationPropertiesCompletedEventHandler)(System.Delegate.Combine(b, value)));
                // A failed exchange returns the list another thread just published, and the next
                // pass combines value into that list rather than the stale one.
                a = System.Threading.Interlocked.CompareExchange(ref updateApplicationPropertiesCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            updateApplicationPropertiesCompletedEventHandler a = updateApplicationPropertiesCompletedHandlers;
            updateApplicationPropertiesCompletedEventHandler b;
            do {
                b = a;
                updateApplicationPropertiesCompletedEventHandler c = ((updateApplicationPropertiesCompletedEventHandler)(System.Delegate.Remove(b, value)));
                // The loop condition casts both sides to object so the test is reference identity;
                // delegate equality could call a different but equal list a match and end the loop
                // although the exchange failed.
                a = System.Threading.Interlocked.CompareExchange(ref updateApplicationPropertiesCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// Handlers for getServerFilesListCompleted live in getServerFilesListCompletedHandlers under
    /// the same lock-free scheme.
    /// </summary>
    public event  getServerFilesListCompletedEventHandler getServerFilesListCompleted {
        add {
            getServerFilesListCompletedEventHandler a = getServerFilesListCompletedHandlers;
            getServerFilesListCompletedEventHandler b;
            do {
                b = a;
                getServerFilesListCompletedEventHandler c = ((getServerFilesListCompletedEventHandler)(System.Delegate.Combine(b, value)));
                // Only the exchange publishes anything; building c has no side effect, so a c
                // discarded after a lost race costs just an allocation.
                a = System.Threading.Interlocked.CompareExchange(ref getServerFilesListCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            getServerFilesListCompletedEventHandler a = getServerFilesListCompletedHandlers;
            getServerFilesListCompletedEventHandler b;
            do {
                b = a;
                getServerFilesListCompletedEventHandler c = ((getServerFilesListCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getServerFilesListCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// GetFilesInDirectoryCompleted follows the same pattern over
    /// getFilesInDirectoryCompletedHandlers.
    /// </summary>
    public event  GetFilesInDirectoryCompletedEventHandler GetFilesInDirectoryCompleted {
        add {
            GetFilesInDirectoryCompletedEventHandler a = getFilesInDirectoryCompletedHandlers;
            GetFilesInDirectoryCompletedEventHandler b;
            do {
                b = a;
                GetFilesInDirectoryCompletedEventHandler c = ((GetFilesInDirectoryCompletedEventHandler)(System.Delegate.Combine(b, value)));
                // Adding the same handler twice stores it twice, so it runs twice per raise until
                // it is removed twice.
                a = System.Threading.Interlocked.CompareExchange(ref getFilesInDirectoryCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            GetFilesInDirectoryCompletedEventHandler a = getFilesInDirectoryCompletedHandlers;
            GetFilesInDirectoryCompletedEventHandler b;
            do {
                b = a;
                GetFilesInDirectoryCompletedEventHandler c = ((GetFilesInDirectoryCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getFilesInDirectoryCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// ExecuteStelsXmlQueryCompleted keeps its subscribers in executeStelsXmlQueryCompletedHandlers
    /// using the same retrying swap.
    /// </summary>
    public event  ExecuteStelsXmlQueryCompletedEventHandler ExecuteStelsXmlQueryCompleted {
        add {
            ExecuteStelsXmlQueryCompletedEventHandler a = executeStelsXmlQueryCompletedHandlers;
            ExecuteStelsXmlQueryCompletedEventHandler b;
            do {
                b = a;
                ExecuteStelsXmlQueryCompletedEventHandler c = ((ExecuteStelsXmlQueryCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref executeStelsXmlQueryCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        // Each successful removal takes off a single copy of value, namely the most recently added
        // one.
        remove {
            ExecuteStelsXmlQueryCompletedEventHandler a = executeStelsXmlQueryCompletedHandlers;
            ExecuteStelsXmlQueryCompletedEventHandler b;
            do {
                b = a;
                ExecuteStelsXmlQueryCompletedEventHandler c = ((ExecuteStelsXmlQueryCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref executeStelsXmlQueryCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// testHDFSConnectionCompleted is backed by testHDFSConnectionCompletedHandlers with the same
    /// add and remove loops.
    /// </summary>
    public event  testHDFSConnectionCompletedEventHandler testHDFSConnectionCompleted {
        add {
            testHDFSConnectionCompletedEventHandler a = testHDFSConnectionCompletedHandlers;
            testHDFSConnectionCompletedEventHandler b;
            do {
                b = a;
                // Subscribing null leaves the list unchanged, because Combine returns b; the
                // exchange then stores the same reference and the loop ends.
                testHDFSConnectionCompletedEventHandler c = ((testHDFSConnectionCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testHDFSConnectionCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            testHDFSConnectionCompletedEventHandler a = testHDFSConnectionCompletedHandlers;
            testHDFSConnectionCompletedEventHandler b;
            do {
                b = a;
                testHDFSConnectionCompletedEventHandler c = ((testHDFSConnectionCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testHDFSConnectionCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// TestCSVConnectionCompleted uses testCSVConnectionCompletedHandlers with the same lock-free
    /// accessors.
    /// </summary>
    public event  TestCSVConnectionCompletedEventHandler TestCSVConnectionCompleted {
        add {
            TestCSVConnectionCompletedEventHandler a = testCSVConnectionCompletedHandlers;
            TestCSVConnectionCompletedEventHandler b;
            do {
                b = a;
                TestCSVConnectionCompletedEventHandler c = ((TestCSVConnectionCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testCSVConnectionCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            TestCSVConnectionCompletedEventHandler a = testCSVConnectionCompletedHandlers;
            TestCSVConnectionCompletedEventHandler b;
            do {
                b = a;
                TestCSVConnectionCompletedEventHandler c = ((TestCSVConnectionCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testCSVConnectionCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// getResponseforRequestCompleted stores its handlers in getResponseforRequestCompletedHandlers
    /// through the same compare-and-swap loop.
    /// </summary>
    public event  getResponseforRequestCompletedEventHandler getResponseforRequestCompleted {
        add {
            getResponseforRequestCompletedEventHandler a = getResponseforRequestCompletedHandlers;
            getResponseforRequestCompletedEventHandler b;
            do {
                b = a;
                // Handlers in the combined delegate run in the order they were added, because
                // Combine appends value after the existing list.
                getResponseforRequestCompletedEventHandler c = ((getResponseforRequestCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getResponseforRequestCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            getResponseforRequestCompletedEventHandler a = getResponseforRequestCompletedHandlers;
            getResponseforRequestCompletedEventHandler b;
            do {
                b = a;
                getResponseforRequestCompletedEventHandler c = ((getResponseforRequestCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getResponseforRequestCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// getWSDLOperationsCompleted keeps its subscribers in getWSDLOperationsCompletedHandlers the
    /// same way.
    /// </summary>
    public event  getWSDLOperationsCompletedEventHandler getWSDLOperationsCompleted {
        add {
            getWSDLOperationsCompletedEventHandler a = getWSDLOperationsCompletedHandlers;
            getWSDLOperationsCompletedEventHandler b;
            do {
                b = a;
                getWSDLOperationsCompletedEventHandler c = ((getWSDLOperationsCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getWSDLOperationsCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            getWSDLOperationsCompletedEventHandler a = getWSDLOperationsCompletedHandlers;
            getWSDLOperationsCompletedEventHandler b;
            do {
                b = a;
                getWSDLOperationsCompletedEventHandler c = ((getWSDLOperationsCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getWSDLOperationsCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// GetStelsXmlSampleDataCompleted is backed by getStelsXmlSampleDataCompletedHandlers under the
    /// same scheme.
    /// </summary>
    public event  GetStelsXmlSampleDataCompletedEventHandler GetStelsXmlSampleDataCompleted {
        add {
            GetStelsXmlSampleDataCompletedEventHandler a = getStelsXmlSampleDataCompletedHandlers;
            GetStelsXmlSampleDataCompletedEventHandler b;
            do {
                b = a;
                GetStelsXmlSampleDataCompletedEventHandler c = ((GetStelsXmlSampleDataCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getStelsXmlSampleDataCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            GetStelsXmlSampleDataCompletedEventHandler a = getStelsXmlSampleDataCompletedHandlers;
            GetStelsXmlSampleDataCompletedEventHandler b;
            do {
                b = a;
                GetStelsXmlSampleDataCompletedEventHandler c = ((GetStelsXmlSampleDataCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getStelsXmlSampleDataCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// TestStelsConnectionCompleted uses testStelsConnectionCompletedHandlers with the same
    /// retrying accessors.
    /// </summary>
    public event  TestStelsConnectionCompletedEventHandler TestStelsConnectionCompleted {
        add {
            TestStelsConnectionCompletedEventHandler a = testStelsConnectionCompletedHandlers;
            TestStelsConnectionCompletedEventHandler b;
            do {
                b = a;
                TestStelsConnectionCompletedEventHandler c = ((TestStelsConnectionCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testStelsConnectionCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            TestStelsConnectionCompletedEventHandler a = testStelsConnectionCompletedHandlers;
            TestStelsConnectionCompletedEventHandler b;
            do {
                b = a;
                TestStelsConnectionCompletedEventHandler c = ((TestStelsConnectionCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testStelsConnectionCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// TestFolderAvailabilityAndAccessCompleted keeps its handlers in
    /// testFolderAvailabilityAndAccessCompletedHandlers through the same loops.
    /// </summary>
    public event  TestFolderAvailabilityAndAccessCompletedEventHandler TestFolderAvailabilityAndAccessCompleted {
        add {
            TestFolderAvailabilityAndAccessCompletedEventHandler a = testFolderAvailabilityAndAccessCompletedHandlers;
            TestFolderAvailabilityAndAccessCompletedEventHandler b;
            do {
                b = a;
                TestFolderAvailabilityAndAccessCompletedEventHandler c = ((TestFolderAvailabilityAndAccessCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testFolderAvailabilityAndAccessCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            TestFolderAvailabilityAndAccessCompletedEventHandler a = testFolderAvailabilityAndAccessCompletedHandlers;
            TestFolderAvailabilityAndAccessCompletedEventHandler b;
            do {
                b = a;
                TestFolderAvailabilityAndAccessCompletedEventHandler c = ((TestFolderAvailabilityAndAccessCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref testFolderAvailabilityAndAccessCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// GetStelsSoapSampleDataCompleted is backed by getStelsSoapSampleDataCompletedHandlers under
    /// the same compare-and-swap scheme.
    /// </summary>
    public event  GetStelsSoapSampleDataCompletedEventHandler GetStelsSoapSampleDataCompleted {
        add {
            GetStelsSoapSampleDataCompletedEventHandler a = getStelsSoapSampleDataCompletedHandlers;
            GetStelsSoapSampleDataCompletedEventHandler b;
            do {
                b = a;
                GetStelsSoapSampleDataCompletedEventHandler c = ((GetStelsSoapSampleDataCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getStelsSoapSampleDataCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            GetStelsSoapSampleDataCompletedEventHandler a = getStelsSoapSampleDataCompletedHandlers;
            GetStelsSoapSampleDataCompletedEventHandler b;
            do {
                b = a;
                GetStelsSoapSampleDataCompletedEventHandler c = ((GetStelsSoapSampleDataCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getStelsSoapSampleDataCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// SaveServerFilesListCompleted stores its subscribers in saveServerFilesListCompletedHandlers
    /// in the same way.
    /// </summary>
    public event  SaveServerFilesListCompletedEventHandler SaveServerFilesListCompleted {
        add {
            SaveServerFilesListCompletedEventHandler a = saveServerFilesListCompletedHandlers;
            SaveServerFilesListCompletedEventHandler b;
            do {
                b = a;
                SaveServerFilesListCompletedEventHandler c = ((SaveServerFilesListCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref saveServerFilesListCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            SaveServerFilesListCompletedEventHandler a = saveServerFilesListCompletedHandlers;
            SaveServerFilesListCompletedEventHandler b;
            do {
                b = a;
                SaveServerFilesListCompletedEventHandler c = ((SaveServerFilesListCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref saveServerFilesListCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// AddImmediateTriggerCompleted uses addImmediateTriggerCompletedHandlers with the same
    /// lock-free add and remove.
    /// </summary>
    public event  AddImmediateTriggerCompletedEventHandler AddImmediateTriggerCompleted {
        add {
            AddImmediateTriggerCompletedEventHandler a = addImmediateTriggerCompletedHandlers;
            AddImmediateTriggerCompletedEventHandler b;
            do {
                b = a;
                AddImmediateTriggerCompletedEventHandler c = ((AddImmediateTriggerCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref addImmediateTriggerCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            AddImmediateTriggerCompletedEventHandler a = addImmediateTriggerCompletedHandlers;
            AddImmediateTriggerCompletedEventHandler b;
            do {
                b = a;
                AddImmediateTriggerCompletedEventHandler c = ((AddImmediateTriggerCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref addImmediateTriggerCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// AddOneTimeTriggerCompleted keeps its handlers in addOneTimeTriggerCompletedHandlers using
    /// the same loops.
    /// </summary>
    public event  AddOneTimeTriggerCompletedEventHandler AddOneTimeTriggerCompleted {
        add {
            AddOneTimeTriggerCompletedEventHandler a = addOneTimeTriggerCompletedHandlers;
            AddOneTimeTriggerCompletedEventHandler b;
            do {
                b = a;
                AddOneTimeTriggerCompletedEventHandler c = ((AddOneTimeTriggerCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref addOneTimeTriggerCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            AddOneTimeTriggerCompletedEventHandler a = addOneTimeTriggerCompletedHandlers;
            AddOneTimeTriggerCompletedEventHandler b;
            do {
                b = a;
                AddOneTimeTriggerCompletedEventHandler c = ((AddOneTimeTriggerCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref addOneTimeTriggerCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// StopExecutionPlanCompleted is backed by stopExecutionPlanCompletedHandlers under the same
    /// retrying swap.
    /// </summary>
    public event  StopExecutionPlanCompletedEventHandler StopExecutionPlanCompleted {
        add {
            StopExecutionPlanCompletedEventHandler a = stopExecutionPlanCompletedHandlers;
            StopExecutionPlanCompletedEventHandler b;
            do {
                b = a;
                StopExecutionPlanCompletedEventHandler c = ((StopExecutionPlanCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref stopExecutionPlanCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            StopExecutionPlanCompletedEventHandler a = stopExecutionPlanCompletedHandlers;
            StopExecutionPlanCompletedEventHandler b;
            do {
                b = a;
                StopExecutionPlanCompletedEventHandler c = ((StopExecutionPlanCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref stopExecutionPlanCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// GetTestCaseStatusRunByTestPlanRunIdCompleted keeps its handlers in
    /// getTestCaseStatusRunByTestPlanRunIdCompletedHandlers through the same accessors.
    /// </summary>
    public event  GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler GetTestCaseStatusRunByTestPlanRunIdCompleted {
        add {
            GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler a = getTestCaseStatusRunByTestPlanRunIdCompletedHandlers;
            GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler b;
            do {
                b = a;
                GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler c = ((GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler)(System.Delegate.Combine(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getTestCaseStatusRunByTestPlanRunIdCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
        remove {
            GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler a = getTestCaseStatusRunByTestPlanRunIdCompletedHandlers;
            GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler b;
            do {
                b = a;
                GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler c = ((GetTestCaseStatusRunByTestPlanRunIdCompletedEventHandler)(System.Delegate.Remove(b, value)));
                a = System.Threading.Interlocked.CompareExchange(ref getTestCaseStatusRunByTestPlanRunIdCompletedHandlers, c, b);
            } while ((object)a != (object)b);
        }
    }
    
    /// <summary>
    /// The first attribute argument is the SOAPAction header value, here SetStatus, while the
    /// wrapped request element takes the method name SetParamValue. Literal use with Wrapped style
    /// puts the three arguments as child elements inside that wrapper. The Unqualified forms mean
    /// those children and the return element carry no namespace prefix.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("SetStatus", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string SetParamValue([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg0, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int arg1, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg2) {
        // Invoke looks the method up by this name, serializes the arguments in parameter order,
        // and blocks until the response arrives; a SOAP fault in the reply is thrown here as an
        // exception rather than returned.
        object[] results = this.Invoke("SetParamValue", new object[] {
                    arg0,
                    arg1,
                    arg2});
        // The first result slot holds the deserialized return element, which is cast to the
        // declared string type.
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Starts the same call without blocking and hands back the IAsyncResult that EndSetParamValue
    /// needs; callback runs when the reply arrives, with asyncState available through the result.
    /// </summary>
    public System.IAsyncResult BeginSetParamValue(string arg0, int arg1, string arg2, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("SetParamValue", new object[] {
                    arg0,
                    arg1,
                    arg2}, callback, asyncState);
    }
    
    /// <summary>
    /// EndInvoke waits if the call is still pending and rethrows any failure from it, so errors
    /// surface here rather than in BeginSetParamValue.
    /// </summary>
    public string EndSetParamValue(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Convenience overload that passes a null userState, so the completion event arrives with no
    /// caller token.
    /// </summary>
    public void SetParamValueAsync(string arg0, int arg1, string arg2) {
        this.SetParamValueAsync(arg0, arg1, arg2, null);
    }
    
    /// <summary>
    /// userState is handed back in the Completed event's args, letting a caller that starts several
    /// calls tell their results apart; it is also the token the base class's CancelAsync takes.
    /// </summary>
    public void SetParamValueAsync(string arg0, int arg1, string arg2, object userState) {
        // The callback delegate is created on first use and then reused, so later calls do not
        // allocate a new one.
        if ((this.SetParamValueOperationCompleted == null)) {
            this.SetParamValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetParamValueOperationCompleted);
        }
        // InvokeAsync returns at once; when the call finishes, the base class posts the callback
        // stored in SetParamValueOperationCompleted with an InvokeCompletedEventArgs.
        this.InvokeAsync("SetParamValue", new object[] {
                    arg0,
                    arg1,
                    arg2}, this.SetParamValueOperationCompleted, userState);
    }
    
    /// <summary>
    /// Completion handler for the Async path; if nobody is subscribed to SetParamValueCompleted,
    /// the result and any error are silently dropped.
    /// </summary>
    private void OnSetParamValueOperationCompleted(object arg) {
        if ((this.SetParamValueCompleted != null)) {
            // The base class always passes an InvokeCompletedEventArgs, so this cast recovers the
            // raw results array, error, cancellation flag and caller token.
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Copies all four values into the operation-specific args, so a subscriber can see
            // Error or Cancelled before it touches the result.
            this.SetParamValueCompleted(this, new SetParamValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <summary>
    /// SOAPAction here is GetStatus, while the wrapper element and Invoke lookup use GetParamValue;
    /// the two arguments are sent as unqualified child elements.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("GetStatus", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string GetParamValue([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg0, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int arg1) {
        // Blocking call that serializes the string and int arguments in order and throws on a SOAP
        // fault.
        object[] results = this.Invoke("GetParamValue", new object[] {
                    arg0,
                    arg1});
        // The single returned value is read from the first slot and cast to string.
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Non-blocking start of GetParamValue; pair every call with EndGetParamValue to collect the
    /// result or the exception.
    /// </summary>
    public System.IAsyncResult BeginGetParamValue(string arg0, int arg1, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetParamValue", new object[] {
                    arg0,
                    arg1}, callback, asyncState);
    }
    
    /// <summary>
    /// Retrieves the outcome of the call started by BeginGetParamValue, rethrowing any error raised
    /// during it.
    /// </summary>
    public string EndGetParamValue(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Overload that leaves userState null.
    /// </summary>
    public void GetParamValueAsync(string arg0, int arg1) {
        this.GetParamValueAsync(arg0, arg1, null);
    }
    
    /// <summary>
    /// Lazily creates the shared completion callback, then queues the call with the caller's
    /// userState.
    /// </summary>
    public void GetParamValueAsync(string arg0, int arg1, object userState) {
        if ((this.GetParamValueOperationCompleted == null)) {
            this.GetParamValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetParamValueOperationCompleted);
        }
        this.InvokeAsync("GetParamValue", new object[] {
                    arg0,
                    arg1}, this.GetParamValueOperationCompleted, userState);
    }
    
    /// <summary>
    /// Raises GetParamValueCompleted, but only when at least one handler is attached.
    /// </summary>
    private void OnGetParamValueOperationCompleted(object arg) {
        if ((this.GetParamValueCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            // Wraps the base completion data into GetParamValueCompletedEventArgs for subscribers.
            this.GetParamValueCompleted(this, new GetParamValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <summary>
    /// An empty SOAPAction string is sent for this operation; the wrapper element is named
    /// GetAlljObs and has no child arguments.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string GetAlljObs() {
        // An empty argument array matches the method's empty parameter list; a fault still
        // surfaces as an exception.
        object[] results = this.Invoke("GetAlljObs", new object[0]);
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Begins the parameterless call; the result comes back through EndGetAlljObs.
    /// </summary>
    public System.IAsyncResult BeginGetAlljObs(System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetAlljObs", new object[0], callback, asyncState);
    }
    
    /// <summary>
    /// Collects the string result, rethrowing any error the call produced.
    /// </summary>
    public string EndGetAlljObs(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    public void GetAlljObsAsync() {
        this.GetAlljObsAsync(null);
    }
    
    /// <summary>
    /// Creates the completion callback on first use and starts the parameterless call with the
    /// supplied userState.
    /// </summary>
    public void GetAlljObsAsync(object userState) {
        if ((this.GetAlljObsOperationCompleted == null)) {
            this.GetAlljObsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAlljObsOperationCompleted);
        }
        this.InvokeAsync("GetAlljObs", new object[0], this.GetAlljObsOperationCompleted, userState);
    }
    
    /// <summary>
    /// Forwards completion to GetAlljObsCompleted subscribers; with none attached, the outcome is
    /// discarded.
    /// </summary>
    private void OnGetAlljObsOperationCompleted(object arg) {
        if ((this.GetAlljObsCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAlljObsCompleted(this, new GetAlljObsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <summary>
    /// Same literal, wrapped binding with an empty SOAPAction; the one string argument becomes an
    /// unqualified child element.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string GetAllTriggers([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string arg0) {
        // Blocking call with the single argument; the reply's return element comes back in the
        // first slot.
        object[] results = this.Invoke("GetAllTriggers", new object[] {
                    arg0});
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Asynchronous start of GetAllTriggers carrying arg0; finish it with EndGetAllTriggers.
    /// </summary>
    public System.IAsyncResult BeginGetAllTriggers(string arg0, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetAllTriggers", new object[] {
                    arg0}, callback, asyncState);
    }
    
    /// <summary>
    /// Returns the string result of the pending GetAllTriggers call, or rethrows its failure.
    /// </summary>
    public string EndGetAllTriggers(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    public void GetAllTriggersAsync(string arg0) {
        this.GetAllTriggersAsync(arg0, null);
    }
    
    /// <summary>
    /// Reuses one SendOrPostCallback across calls and queues GetAllTriggers with the caller's
    /// token.
    /// </summary>
    public void GetAllTriggersAsync(string arg0, object userState) {
        if ((this.GetAllTriggersOperationCompleted == null)) {
            this.GetAllTriggersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllTriggersOperationCompleted);
        }
        this.InvokeAsync("GetAllTriggers", new object[] {
                    arg0}, this.GetAllTriggersOperationCompleted, userState);
    }
    
    /// <summary>
    /// Turns the base completion data into GetAllTriggersCompletedEventArgs, but only if a handler
    /// is subscribed.
    /// </summary>
    private void OnGetAllTriggersOperationCompleted(object arg) {
        if ((this.GetAllTriggersCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllTriggersCompleted(this, new GetAllTriggersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <summary>
    /// Unlike the other operations, this one sends a soapModel object and gets back a soapRequest,
    /// both serialized by XmlSerializer as unqualified elements in the wrapped body.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://WebSErvice/", ResponseNamespace="http://WebSErvice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public soapRequest getResponse([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] soapModel arg0) {
        // The soapModel argument is serialized as the one child of the getResponse wrapper
        // element.
        object[] results = this.Invoke("getResponse", new object[] {
                    arg0});
        // The deserialized return element is cast to soapRequest, the declared return type.
        return ((soapRequest)(results[0]));
    }
    
    /// <summary>
    /// Starts getResponse without blocking; the soapRequest result is read later through
    /// EndgetResponse.
    /// </summary>
    public System.IAsyncResult BegingetResponse(soapModel arg0, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("getResponse", new object[] {
                    arg0}, callback, asyncState);
    }
    
    /// <summary>
    /// Waits for and returns the soapRequest from the call started by BegingetResponse, rethrowing
    /// any fault.
    /// </summary>
    public soapRequest EndgetResponse(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((soapRequest)(results[0]));
    }
    
    public void getResponseAsync(soapModel arg0) {
        this.getResponseAsync(arg0, null);
    }
    
    /// <summary>
    /// Lazily creates the completion callback, then queues getResponse with the caller's userState.
    /// </summary>
    public void getResponseAsync(soapModel arg0, object userState) {
        if ((this.getResponseOperationCompleted == null)) {
            this.getResponseOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetResponseOperationCompleted);
        }
        this.InvokeAsync("getResponse", new object[] {
                    arg0}, this.getResponseOperationCompleted, userState);
    }
    
    /// <summary>
    /// Raises getResponseCompleted with the wrapped results when at least one subscriber is
    /// present; otherwise the reply is dropped.
    /// </summary>
    private void OngetResponseOperationCompleted(object arg) {
        if ((this.getResponseCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.getResponseCompleted(this, new getResponseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
}
