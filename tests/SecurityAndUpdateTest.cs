using System.IO;
using vallera.element_manager;
using vallera.security;
using vallera.system;
using Xunit;

namespace tests
{
    public class SecurityAndUpdateTest
    {
        const string Authorisations = @"<HRE><Common><CreationDate t='rns'/><CreatedBy t='rns'/><Corp t='rns'>acme</Corp>
<ElementID t='rns'>HRID_900</ElementID><Name t='ws'>Authorisation_900</Name></Common>
<Authorisation><AuthorisationList t='wl' nb='2'>
<Authorisation0><User t='ws'>ann</User><Password t='wns'>pw</Password><GrantAll t='wi'>0</GrantAll>
<ModuleList t='wl' nb='2'><Module0><PluginName t='ws'>CSS</PluginName><Level t='wi'>2</Level></Module0>
<Module1><PluginName t='ws'>HR</PluginName><Level t='wi'>1</Level></Module1></ModuleList></Authorisation0>
<Authorisation1><User t='ws'>boss</User><Password t='wns'>pw2</Password><GrantAll t='wi'>-1</GrantAll>
<ModuleList t='wl' nb='0'></ModuleList></Authorisation1>
</AuthorisationList></Authorisation></HRE>";

        [Theory]
        [InlineData("ann", "pw", "CSS", 2)]
        [InlineData("ann", "pw", "Other", 0)]
        [InlineData("ann", "bad", "CSS", 0)]
        [InlineData("boss", "pw2", "CSS", -1)]
        [InlineData("nobody", "pw", "CSS", 0)]
        public void IsAuthorisedGivesTheGrantedLevel(string user, string password, string plugin, int level)
        {
            Install.ClearElements();
            File.WriteAllText(HRConfig.elementsFolder + "Authorisation_900.xml", Authorisations);
            HRElementFactoryImpl.GetInstance().GenerateNewId();
            Assert.Equal(level, new HRSecurityImpl().IsAuthorised(user, "acme", password, plugin));
            Assert.Equal(0, new HRSecurityImpl().IsAuthorised(user, "elsewhere", password, plugin));
        }

        [Fact]
        public void SuperAdministratorPasswordIsASetting()
        {
            Install.ClearElements();
            string conf = Install.Root + "admin.xml";
            File.WriteAllText(conf, "<Root><superAdminPassword>s3cret</superAdminPassword></Root>");
            HRAppCtrl.Init(new string[] { "-confFile", conf }, Install.Root);
            try
            {
                Assert.Equal(-1, new HRSecurityImpl().IsAuthorised("hradmin", "acme", "s3cret", "CSS"));
                Assert.Equal(0, new HRSecurityImpl().IsAuthorised("hradmin", "acme", "other", "CSS"));
            }
            finally
            {
                HRConfig.superAdminPassword = null;
                Install.Init();
            }
        }

        static string StoredVersion(HRElementFactoryImpl f)
        {
            string ui = Assert.Single(f.GetElementFilesFromMetaUI("DataUpdate", "acme"));
            return new HRElementImpl(f.GetElementUI(ui)).GetAttributeValueAt("HRE/DataUpdate", "version");
        }

        [Fact]
        public void PerformUpdateKeepsOneVersionElementAndRefreshesMetaElements()
        {
            Install.ClearElements();
            HRElementFactoryImpl f = HRElementFactoryImpl.GetInstance();
            string meta = HRConfig.metaElementsFolder + "Link1to1.xml";
            File.WriteAllText(meta, "<Link1to1/>");
            Assert.Equal(1, HRDBUpdate.PerformUpdate("bob", "acme"));
            Assert.Equal("1", StoredVersion(f));
            Assert.Contains("ElementIN1", File.ReadAllText(meta));

            // Up to date: nothing is refreshed.
            File.WriteAllText(meta, "<Link1to1/>");
            Assert.Equal(1, HRDBUpdate.PerformUpdate("bob", "acme"));
            Assert.Equal("<Link1to1/>", File.ReadAllText(meta));

            // Another stored version is replaced by the current one.
            HRElementImpl stored = new HRElementImpl(f.GetElementUI(f.GetElementFilesFromMetaUI("DataUpdate", "acme")[0]));
            stored.SetAttributeValueAt("HRE/DataUpdate", "version", "0");
            stored.Save("bob", null);
            int before = 0;
            Assert.True(HRDBUpdate.IsUpdateNeeded("DataUpdate", ref before, "bob", "acme"));
            Assert.Equal("1", StoredVersion(f));

            // A stored -1 forces the update and stays.
            stored = new HRElementImpl(f.GetElementUI(f.GetElementFilesFromMetaUI("DataUpdate", "acme")[0]));
            stored.SetAttributeValueAt("HRE/DataUpdate", "version", "-1");
            stored.Save("bob", null);
            Assert.Equal(1, HRDBUpdate.PerformUpdate("bob", "acme"));
            Assert.Equal("-1", StoredVersion(f));
        }

        [Fact]
        public void FailedUpdateRunsAgainAtTheNextStart()
        {
            Install.ClearElements();
            HRConfig.pluginsFolder = Install.Root + "nowhere/";
            Assert.Throws<FileNotFoundException>(() => HRDBUpdate.PerformUpdate("bob", "acme"));
            Install.Init();
            string meta = HRConfig.metaElementsFolder + "Link1to1.xml";
            File.WriteAllText(meta, "<Link1to1/>");
            Assert.Equal(1, HRDBUpdate.PerformUpdate("bob", "acme"));
            Assert.Contains("ElementIN1", File.ReadAllText(meta));
        }

        [Fact]
        public void TwoVersionElementsAreAnError()
        {
            Install.ClearElements();
            HRElementFactoryImpl f = HRElementFactoryImpl.GetInstance();
            f.CreateElement("DataUpdate", "bob", "acme", null);
            f.CreateElement("DataUpdate", "bob", "acme", null);
            using (Person person = Person.Clicking("OK"))
            {
                Assert.Throws<HRException>(() => HRDBUpdate.PerformUpdate("bob", "acme"));
                Assert.Equal(new[] { "HRException" }, person.Titles.ToArray());
            }
        }

        [Fact]
        public void UpdateElementRunsEachStepUpToTheMetaElementVersion()
        {
            Install.ClearElements();
            HRElementFactoryImpl f = HRElementFactoryImpl.GetInstance();
            string ui = f.CreateElement("DataUpdate", "bob", "acme", null);
            HRElementImpl e = new HRElementImpl(f.GetElementUI(ui));
            e.SetAttributeValueAt("HRE/DataUpdate", "version", "0");
            e.Save("bob", null);
            HRDBUpdate.UpdateElement(ui, "DataUpdate", typeof(Update), "bob", "acme");
            e = new HRElementImpl(f.GetElementUI(ui));
            Assert.Equal("1", e.GetAttributeValueAt("HRE/DataUpdate", "version"));
            Assert.Equal("upgraded", e.GetEntryValueAt("HRE/Common/Name"));
        }

        public class Update
        {
            public static void From0To1(HRElementImpl e)
            {
                e.SetEntryValueAt("HRE/Common/Name", "upgraded");
            }
        }
    }
}
