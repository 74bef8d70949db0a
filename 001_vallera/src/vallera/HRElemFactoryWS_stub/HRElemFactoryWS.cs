using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Web.Services;

namespace vallera.HRElemFactoryWS_stub {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="HRElemFactoryWSSoap", Namespace="http://tempuri.org/")]
    public class HRElemFactoryWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public HRElemFactoryWS() {
            this.Url = "http://localhost:3523/a2im_web/HRElemFactoryWS.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetNbMetaElementFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetNbMetaElementFiles() {
            object[] results = this.Invoke("GetNbMetaElementFiles", new object[0]);
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetMetaElementFileAt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMetaElementFileAt(int i) {
            object[] results = this.Invoke("GetMetaElementFileAt", new object[] {
                        i});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetElementFilesContainingEntryUI_old", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetElementFilesContainingEntryUI_old(string entry, string hrCorp) {
            object[] results = this.Invoke("GetElementFilesContainingEntryUI_old", new object[] {
                        entry,
                        hrCorp});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetElementFilesFromMetaUI", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetElementFilesFromMetaUI(string metaElementName, string hrCorp) {
            object[] results = this.Invoke("GetElementFilesFromMetaUI", new object[] {
                        metaElementName,
                        hrCorp});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetElementFilesContainingEntryUI2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetElementFilesContainingEntryUI2(string[][] matcher, string hrCorp) {
            object[] results = this.Invoke("GetElementFilesContainingEntryUI2", new object[] {
                        matcher,
                        hrCorp});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetElementFilesLinkedTo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetElementFilesLinkedTo(string linkedToUI, string name) {
            object[] results = this.Invoke("GetElementFilesLinkedTo", new object[] {
                        linkedToUI,
                        name});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetElementUI", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public char[] GetElementUI(string element) {
            object[] results = this.Invoke("GetElementUI", new object[] {
                        element});
            return ((char[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetElementIN", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public char[] GetElementIN(string element) {
            object[] results = this.Invoke("GetElementIN", new object[] {
                        element});
            return ((char[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CreateElement", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateElement(string metaElement, string user, string hrCorp, string transaction) {
            object[] results = this.Invoke("CreateElement", new object[] {
                        metaElement,
                        user,
                        hrCorp,
                        transaction});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Instantiate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public char[] Instantiate(string metaElementName, string user, string hrCorp) {
            object[] results = this.Invoke("Instantiate", new object[] {
                        metaElementName,
                        user,
                        hrCorp});
            return ((char[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CreateLink1to1Element", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateLink1to1Element(string e1UI, string e2UI, string name, string user, string hrCorp, string transaction) {
            object[] results = this.Invoke("CreateLink1to1Element", new object[] {
                        e1UI,
                        e2UI,
                        name,
                        user,
                        hrCorp,
                        transaction});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteElementUI", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteElementUI(string element) {
            this.Invoke("DeleteElementUI", new object[] {
                        element});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveElementUI", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveElementUI(string userName, string elemNameUI, char[] xmlData, string transaction) {
            this.Invoke("SaveElementUI", new object[] {
                        userName,
                        elemNameUI,
                        xmlData,
                        transaction});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RollbackElementUI", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RollbackElementUI(string userName, string elemNameUI, string selectedHistory, string selectedTransaction) {
            this.Invoke("RollbackElementUI", new object[] {
                        userName,
                        elemNameUI,
                        selectedHistory,
                        selectedTransaction});
        }
    }
}
