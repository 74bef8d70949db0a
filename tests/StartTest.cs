using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using lorveno.gui;
using vallera.shell;
using vallera.system;
using Xunit;

namespace tests
{
    public class StartTest
    {
        [Fact]
        public void StartShowsPluginButtonThatOpensItsWindow()
        {
            Install.Init();
            Assert.Equal(Install.Root + "plugins/", HRConfig.pluginsFolder);
            Assembly[] plugins = HRAppCtrl.LoadPlugins2();
            Assert.Equal("css_plugin", Assert.Single(plugins).GetName().Name);
            Assert.Equal("C# Script", HRTools.GetPluginUIName(plugins[0]));

            Launcher launcher = new Launcher(plugins);
            launcher.Show();
            HRButton button = null;
            foreach (Control c in launcher.Controls)
                if (c is HRButton)
                    button = (HRButton)c;
            Assert.Equal("C# Script", button.HRText);
            Assert.Contains(launcher.Controls.Cast<Control>(), c => c is HRVSpace && c.Top == button.Bottom);
            button.button_Click(null, null);
            Form gui = Assert.Single(launcher.OwnedForms);
            Assert.Equal("css_plugin.GUI", gui.GetType().FullName);
            gui.Close();
            launcher.Close();
        }

        [Fact]
        public void PluginsLoadAgainAfterAFailedLoad()
        {
            typeof(HRAppCtrl).GetField("plugins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Install.Init();
            HRConfig.pluginsFolder = Install.Root + "nowhere/";
            Assert.Throws<HRException>(() => HRAppCtrl.LoadPlugins2());
            Install.Init();
            Assert.Equal("css_plugin", Assert.Single(HRAppCtrl.LoadPlugins2()).GetName().Name);
        }

        [Fact]
        public void ConfFileArgumentOverridesTheDefaultConfig()
        {
            string dir = Install.Root + "other/";
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "my.xml", "<Root><iconesFolder>./pics/</iconesFolder><wsUrl>http://127.0.0.1:1/x/</wsUrl></Root>");
            HRAppCtrl.Init(new string[] { "-confFile", dir + "my.xml" }, Install.Root);
            // Relative values resolve against the install root, not the config file's folder.
            Assert.Equal(Install.Root + "pics/", HRConfig.iconesFolder);
            Assert.Equal("http://127.0.0.1:1/x/", HRConfig.wsUrl);
            Install.Init();
        }

        [Fact]
        public void InstallRootKeyOnlyMovesTheKeysAfterIt()
        {
            string conf = Install.Root + "root.xml";
            File.WriteAllText(conf, "<Root><logFile>./a.log</logFile><installRoot>/srv/app/</installRoot><iconesFolder>./i/</iconesFolder></Root>");
            HRConfig.installRoot = Install.Root;
            HRConfig.confFile = conf;
            HRConfig.LoadConfig();
            Assert.Equal(Install.Root + "a.log", HRConfig.logFile);
            Assert.Equal("/srv/app/i/", HRConfig.iconesFolder);
            Install.Init();
        }

        [Theory]
        [InlineData("<Root><tcpChannelPort>port</tcpChannelPort></Root>")]
        [InlineData("<Config><logFile>./x.log</logFile></Config>")]
        public void BadConfigFailsWithHRException(string xml)
        {
            string conf = Install.Root + "bad.xml";
            File.WriteAllText(conf, xml);
            HRConfig.confFile = conf;
            Assert.Throws<HRException>(() => HRConfig.LoadConfig());
            Install.Init();
        }
    }
}
