/*
 * SOAP client proxy for a support web service that offers each operation both as a blocking call
 * and as a Begin/End pair, all through SoapHttpClientProtocol. The blocking form passes the
 * operation name and an argument array to Invoke. Invoke reads the method's
 * SoapDocumentMethodAttribute to build a wrapped, literal request and returns the decoded reply as
 * an object array whose first slot holds the return value. The Begin form starts the same request
 * and returns an IAsyncResult, which must later go to the matching End method, where the result or
 * any server error surfaces. The Url set in the constructor is only a default, and HRWrapperTools
 * overwrites it.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Web.Services;

namespace vallera.HRSupportWS_stub {
    
    /// <summary>
    /// Keeps the debugger from stepping into these members, and the designer category makes the
    /// file open as code instead of as a visual component.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="HRSupportWSSoap", Namespace="http://tempuri.org/")]
    public class HRSupportWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Callers may replace this default endpoint before calling, since the Url is read when a
        /// request is sent.
        /// </summary>
        public HRSupportWS() {
            this.Url = "http://localhost:3523/a2im_web/HRSupportWS.asmx";
        }
        
        /// <summary>
        /// The SOAP action and namespaces must match the service contract. Invoke finds this
        /// attribute through the name string passed below, so that string and the method name must
        /// stay identical.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetEnabledPlugins", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetEnabledPlugins(string userName, string hrCorp, string password) {
            object[] results = this.Invoke("GetEnabledPlugins", new object[] {
                        userName,
                        hrCorp,
                        password});
            // The wrapped reply carries a single return value, so element zero is the string array
            // the server sent.
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Starts the request without blocking. The callback runs when it completes, and asyncState
        /// comes back unchanged in the IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginGetEnabledPlugins(string userName, string hrCorp, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetEnabledPlugins", new object[] {
                        userName,
                        hrCorp,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult from BeginGetEnabledPlugins. It blocks if the call has not
        /// finished and rethrows any fault the call raised.
        /// </summary>
        public string[] EndGetEnabledPlugins(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LoadPlugins", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] LoadPlugins(int whatString) {
            // The integer is sent as the only request element.
            object[] results = this.Invoke("LoadPlugins", new object[] {
                        whatString});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BeginLoadPlugins(int whatString, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadPlugins", new object[] {
                        whatString}, callback, asyncState);
        }
        
        public string[] EndLoadPlugins(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IsUsingDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsUsingDB() {
            // An empty array sends a request with no child elements, and the reply's first slot is
            // unboxed to bool.
            object[] results = this.Invoke("IsUsingDB", new object[0]);
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginIsUsingDB(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsUsingDB", new object[0], callback, asyncState);
        }
        
        public bool EndIsUsingDB(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GenerateDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GenerateDB() {
            // No return value is read, but the call still blocks until the server replies, so
            // failures surface here as exceptions.
            this.Invoke("GenerateDB", new object[0]);
        }
        
        public System.IAsyncResult BeginGenerateDB(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GenerateDB", new object[0], callback, asyncState);
        }
        
        public void EndGenerateDB(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GenerateXML", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GenerateXML() {
            // Same pattern as GenerateDB: it blocks for the reply and returns nothing.
            this.Invoke("GenerateXML", new object[0]);
        }
        
        public System.IAsyncResult BeginGenerateXML(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GenerateXML", new object[0], callback, asyncState);
        }
        
        public void EndGenerateXML(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PerformUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int PerformUpdate(string userName, string corpName) {
            // The array order must follow the method signature, because Invoke maps arguments to
            // request elements by position.
            object[] results = this.Invoke("PerformUpdate", new object[] {
                        userName,
                        corpName});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginPerformUpdate(string userName, string corpName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PerformUpdate", new object[] {
                        userName,
                        corpName}, callback, asyncState);
        }
        
        public int EndPerformUpdate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // Unboxes the integer result of the finished call.
            return ((int)(results[0]));
        }
    }
}
