using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using lorveno.gui;
using vallera.system;
using vallera.tokeniser;
using Xunit;

namespace tests
{
    public class HelpersTest
    {
        [Fact]
        public void GetTypeResolvesAliasesUsingsAndNestedTypes()
        {
            HRTools.usings.Clear();
            Assert.Equal(typeof(int), HRTools.GetType("int"));
            Assert.Equal(typeof(string[]), HRTools.GetType("string[]"));
            Assert.Equal(typeof(XmlDocument), HRTools.GetType("System.Xml.XmlDocument"));
            Assert.Null(HRTools.GetType("Form"));
            HRTools.usings.Add("System.Windows.Forms");
            Assert.Equal(typeof(Form), HRTools.GetType("Form"));
            Assert.Equal(typeof(Environment.SpecialFolder), HRTools.GetType("System.Environment.SpecialFolder"));
            Assert.Null(HRTools.GetType("NoSuchType"));
            HRTools.usings.Clear();
        }

        [Fact]
        public void AssembliesIncludeTheFrameworkAndDeviceAssemblies()
        {
            string[] names = HRTools.GetAssemblies();
            Assert.Contains(typeof(Form).Assembly.FullName, names);
            Assert.Contains(typeof(XmlDocument).Assembly.FullName, names);
            Assert.Contains(typeof(Microsoft.WindowsCE.Forms.DocumentList).Assembly.FullName, names);
        }

        [Fact]
        public void GetPluginLoadsFromThePluginsFolder()
        {
            Install.Init();
            Assert.Equal("css_plugin", HRTools.GetPlugin("css_plugin_a2im_dll_version24.dll").GetName().Name);
            Assert.Equal("css_plugin_a2im", HRTools.GetNSName("css_plugin_a2im_a2im_dll_version24"));
        }

        [Fact]
        public void StickAndConfigureMoveControlsAndSetTheirFont()
        {
            Install.Init();
            Form f = new Form();
            Label label = new Label();
            label.Location = new Point(5, 10);
            ToolBar bar = new ToolBar();
            f.Controls.Add(label);
            f.Controls.Add(bar);
            f.Controls.Add(new Button());
            HRTools.ConfigureGUI(f);
            Assert.Equal(9f, label.Font.SizeInPoints);
            Assert.Equal(f.BackColor, label.BackColor);
            Assert.Equal(9, label.Top);

            Panel panel = new Panel();
            ToolBar found = null;
            HRTools.StickControlInControl(f, panel, ref found);
            Assert.Same(bar, found);
            Assert.Equal(2, panel.Controls.Count);
            Assert.Same(bar, Assert.Single(f.Controls.Cast<Control>()));
        }

        [Fact]
        public void ReplaceNodesCopiesAttributesAndTextFromAnotherDocument()
        {
            XmlDocument dst = new XmlDocument();
            dst.LoadXml("<HRE><!--c--><Item t='a'>1</Item><Item t='b'>2</Item></HRE>");
            XmlDocument src = new XmlDocument();
            src.LoadXml("<Snap><HRE><!--c--><Item t='ws'>9</Item></HRE></Snap>");
            HRTools.ReplaceNodesRecursive(dst.DocumentElement, src.DocumentElement.FirstChild);
            Assert.Equal("<HRE><!--c--><Item t=\"ws\">9</Item><Item t=\"ws\">9</Item></HRE>", dst.OuterXml);
            Assert.Equal("<Item t=\"ws\">9</Item>", src.DocumentElement.FirstChild.LastChild.OuterXml);
        }

        [Fact]
        public void TokeniserKeepsStringsDropsCommentsAndGivesPositions()
        {
            Tokeniser t = new Tokeniser("a = \"x y\\t\"; /* c */ b++;;;\r\nc=\" \";");
            Assert.True(t.Tokenise());
            string all = "";
            for (int i = 0; i < t.GetNbTokens(); i++)
                all += "[" + t.GetTokenAt(i) + "]";
            Assert.Equal("[a][=][\"][x y\t][\"][;][/*][ c ][*/][b][++][;][c][=][\"][ ][\"][;]", all);
            int pos = 0, length = 0;
            t.GetTokenPos(12, ref pos, ref length);
            Assert.Equal(29, pos);
            Assert.Equal("2;1", t.GetCharPos(12));
            t = new Tokeniser("s = \"a\\\\b\";");
            Assert.True(t.Tokenise());
            Assert.Equal("a\\b", t.GetTokenAt(3));
            using (Person person = Person.Clicking("OK"))
            {
                Assert.Throws<HRException>(() => new Tokeniser("a = 1; /* open").Tokenise());
                Assert.False(new Tokeniser("a = \"open;").Tokenise());
                Assert.Equal(new[] { "HRException", "HRException" }, person.Titles.ToArray());
            }
        }

        [Fact]
        public void LoggerWritesLinesAndAsksTheUser()
        {
            Install.Init();
            HRLogger.AddInfo("one line");
            Assert.EndsWith(" one line", File.ReadAllLines(HRConfig.logFile)[File.ReadAllLines(HRConfig.logFile).Length - 1]);
            using (Person.Clicking("OK"))
                Assert.True(HRLogger.GUIQuestion("Sure?", "Question"));
            using (Person.Clicking("Cancel"))
                Assert.False(HRLogger.GUIQuestion("Sure?", "Question"));
            using (Person person = Person.Clicking("OK"))
            {
                HRLogger.GUIInfo("Done", "Info");
                Assert.Equal(new[] { "Info" }, person.Titles.ToArray());
            }
        }

        [Fact]
        public void FileIOWritesReadsListsAndDeletes()
        {
            string dir = Install.Root + "fileio/";
            Directory.CreateDirectory(dir);
            FileIO io = FileIO.GetFileIO();
            io.WriteFile(dir + "a.xml", "<a>é</a>");
            XmlDocument doc = new XmlDocument();
            io.ReadFile(dir + "a.xml", doc);
            Assert.Equal("é", doc.DocumentElement.InnerText);
            io.WriteFile(dir + "b.xml", doc);
            Assert.Equal(2, io.GetFiles(dir, "xml").Length);
            Assert.True(io.ExistsFile(dir + "b.xml"));
            io.DeleteFile(dir + "b.xml");
            Assert.False(io.ExistsFile(dir + "b.xml"));
        }

        [Fact]
        public void HRButtonShowsTextAndImageAndRaisesClick()
        {
            Install.Init();
            HRButton b = new HRButton();
            b.HRText = "Go";
            b.HRImage = HRConfig.iconesFolder + "CSS.png";
            int clicks = 0;
            b.Click += delegate { clicks++; };
            Button inner = (Button)b.Controls[0];
            Assert.Equal("Go", inner.Text);
            Assert.Equal(24, ((PictureBox)b.Controls[1]).Image.Width);
            inner.PerformClick();
            Assert.Equal(1, clicks);
        }
    }
}
