// Stand-in for the a2im_web server: the two ASMX services that vallera's proxies call, handing
// on to vallera's own classes. Unlike the server it stands in for, it keeps elements as XML
// files only and has no database.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using vallera.element_manager;
using vallera.security;
using vallera.system;

namespace a2im_web
{
    /// <summary>Reads the application's config.xml when the application starts.</summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            HRAppCtrl.Init(new string[0], HttpRuntime.AppDomainAppPath.TrimEnd('/') + "/");
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class HRSupportWS : WebService
    {
        /// <summary>The short names of the plugins that the user may use.</summary>
        [WebMethod]
        public string[] GetEnabledPlugins(string userName, string hrCorp, string password)
        {
            List<string> enabled = new List<string>();
            foreach (string plugin in HRTools.GetAllPlugins(0))
                if (new HRSecurityImpl().IsAuthorised(userName, hrCorp, password, plugin) != 0)
                    enabled.Add(plugin);
            return enabled.ToArray();
        }

        [WebMethod]
        public string[] LoadPlugins(int whatString)
        {
            return HRTools.GetAllPlugins(whatString);
        }

        /// <summary>False: this stand-in keeps elements as XML files only.</summary>
        [WebMethod]
        public bool IsUsingDB()
        {
            return false;
        }

        [WebMethod]
        public void GenerateDB()
        {
            throw new NotSupportedException("This stand-in keeps elements as XML files only; it has no database to generate.");
        }

        /// <summary>The elements already are XML files, so there is nothing to generate.</summary>
        [WebMethod]
        public void GenerateXML()
        {
        }

        [WebMethod]
        public int PerformUpdate(string userName, string corpName)
        {
            return HRDBUpdate.PerformUpdate(userName, corpName);
        }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class HRElemFactoryWS : WebService
    {
        static HRElementFactoryImpl Factory()
        {
            return HRElementFactoryImpl.GetInstance();
        }

        [WebMethod]
        public int GetNbMetaElementFiles()
        {
            return Factory().GetNbMetaElementFiles();
        }

        [WebMethod]
        public string GetMetaElementFileAt(int i)
        {
            return Factory().GetMetaElementFileAt(i);
        }

        [WebMethod]
        public string[] GetElementFilesContainingEntryUI_old(string entry, string hrCorp)
        {
            return Factory().GetElementFilesContainingEntryUI_old(entry, hrCorp).ToArray();
        }

        [WebMethod]
        public string[] GetElementFilesFromMetaUI(string metaElementName, string hrCorp)
        {
            return Factory().GetElementFilesFromMetaUI(metaElementName, hrCorp).ToArray();
        }

        [WebMethod]
        public string[] GetElementFilesContainingEntryUI2(string[][] matcher, string hrCorp)
        {
            return Factory().GetElementFilesContainingEntryUI2(new List<string[]>(matcher), hrCorp).ToArray();
        }

        [WebMethod]
        public string[] GetElementFilesLinkedTo(string linkedToUI, string name)
        {
            return Factory().GetElementFilesLinkedTo(linkedToUI, name).ToArray();
        }

        [WebMethod]
        public char[] GetElementUI(string element)
        {
            return Factory().GetElementUI(element);
        }

        [WebMethod]
        public char[] GetElementIN(string element)
        {
            return Factory().GetElementIN(element);
        }

        [WebMethod]
        public string CreateElement(string metaElement, string user, string hrCorp, string transaction)
        {
            return Factory().CreateElement(metaElement, user, hrCorp, transaction);
        }

        [WebMethod]
        public char[] Instantiate(string metaElementName, string user, string hrCorp)
        {
            return Factory().Instantiate(metaElementName, user, hrCorp);
        }

        [WebMethod]
        public string CreateLink1to1Element(string e1UI, string e2UI, string name, string user, string hrCorp, string transaction)
        {
            return Factory().CreateLink1to1Element(e1UI, e2UI, name, user, hrCorp, transaction);
        }

        [WebMethod]
        public void DeleteElementUI(string element)
        {
            Factory().DeleteElementUI(element);
        }

        [WebMethod]
        public void SaveElementUI(string userName, string elemNameUI, char[] xmlData, string transaction)
        {
            Factory().SaveElementUI(userName, elemNameUI, xmlData, transaction);
        }

        [WebMethod]
        public void RollbackElementUI(string userName, string elemNameUI, string selectedHistory, string selectedTransaction)
        {
            Factory().RollbackElementUI(userName, elemNameUI, selectedHistory, selectedTransaction);
        }
    }
}
