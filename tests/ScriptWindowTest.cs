using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using vallera.system;
using Xunit;

namespace tests
{
    /// <summary>The "C# Script" window, pressed through its menus as a person would.</summary>
    public class ScriptWindowTest
    {
        static Form Open()
        {
            Install.Init();
            Form gui = new css_plugin.GUI();
            gui.Show();
            return gui;
        }

        static TextBox Editor(Form gui)
        {
            return (TextBox)gui.Controls[0];
        }

        static MenuItem Item(Form gui, string menu, string item)
        {
            foreach (MenuItem m in gui.Menu.MenuItems)
                if (m.Text == menu)
                    foreach (MenuItem i in m.MenuItems)
                        if (i.Text == item)
                            return i;
            throw new InvalidOperationException(menu + " > " + item);
        }

        static void Press(Form gui, string menu, string item)
        {
            Item(gui, menu, item).PerformClick();
        }

        [Fact]
        public void OpensWithConfiguredFontMenusAndUserPlugins()
        {
            Form gui = Open();
            Assert.Equal("C# Script", gui.Text);
            Assert.Equal(9f, Editor(gui).Font.SizeInPoints);
            Assert.NotNull(Item(gui, "UserPlugins", "Hello.css"));
            gui.Close();
        }

        [Fact]
        public void RunShowsTokensAndOutputInTheirViews()
        {
            Form gui = Open();
            string script = "class A\n{\n static void Main()\n {\n  Exec(\"/bin/true\", \"x\");\n }\n}\n";
            Editor(gui).Text = script;
            Press(gui, "File", "Run");
            Press(gui, "View", "Interp");
            Assert.Contains("token \"Exec\"", Editor(gui).Text);
            Assert.True(Editor(gui).ReadOnly);
            Press(gui, "View", "Output");
            Assert.Contains("Exec(/bin/true,x);", Editor(gui).Text);
            Assert.Matches(@"decodeTokensTime \d+,\d{3}\b", Editor(gui).Text);
            Press(gui, "View", "Script");
            Assert.Equal(script, Editor(gui).Text);
            Assert.False(Editor(gui).ReadOnly);
            gui.Close();
        }

        [Theory]
        [InlineData("OK", "zz")]
        [InlineData("Cancel", "")]
        public void ScriptErrorIsReportedAndSelectedOnOK(string answer, string selected)
        {
            Form gui = Open();
            Editor(gui).Text = "class A\n{\n static void Main()\n {\n  int x = zz;\n }\n}\n";
            using (Person person = Person.Clicking(answer))
            {
                Press(gui, "File", "Run");
                Assert.Contains("Compile time error", person.Titles);
            }
            Assert.Equal(selected, Editor(gui).SelectedText);
            gui.Close();
        }

        [Fact]
        public void InspectorListsMembersOfTheChosenType()
        {
            Form gui = Open();
            string details = null;
            using (new Person(f =>
            {
                ComboBox assemblies = (ComboBox)f.Controls[3];
                ((TextBox)f.Controls[2]).Text = "Collections.ArrayList";
                assemblies.SelectedIndex = assemblies.Items.IndexOf(typeof(int).Assembly.FullName);
                ComboBox types = (ComboBox)f.Controls[1];
                Assert.True(types.Items.Contains("System.Collections.ArrayList"));
                Assert.False(types.Items.Contains("System.String"));
                types.SelectedItem = "System.Collections.ArrayList";
                details = f.Controls[0].Text;
                f.Close();
            }))
                Press(gui, "View", "Inspector");
            Assert.Contains("*** Constructors *****", details);
            Assert.Contains("System.Int32 Add((System.Object)value)", details);
            Assert.Contains("RW)System.Int32 Capacity", details);
            Assert.Contains("****** Fields ********", details);
            gui.Close();
        }

        [Fact]
        public void SavesAndLoadsTheScript()
        {
            Form gui = Open();
            string file = Install.Root + "saved.css";
            Editor(gui).Text = "class Saved { }";
            using (Person.Clicking("Save", file))
                Press(gui, "File", "Save");
            Assert.Equal("class Saved { }", File.ReadAllText(file));
            Editor(gui).Text = "";
            using (Person.Clicking("Open", file))
                Press(gui, "File", "Load");
            Assert.Equal("class Saved { }", Editor(gui).Text);
            // A folder that takes no files, and a file held by another program, are reported.
            using (Person person = Person.Clicking("Save", "/proc/saved.css"))
            {
                Press(gui, "File", "Save");
                Assert.Contains("File error", person.Titles);
            }
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            using (Person person = Person.Clicking("Open", file))
            {
                Press(gui, "File", "Load");
                Assert.Contains("File error", person.Titles);
            }
            gui.Close();
        }

        [Fact]
        public void UserPluginRunsAndIsShownAgainOnSecondClick()
        {
            Form gui = Open();
            using (new FileStream(HRConfig.installRoot + "UserPlugins/Hello.css", FileMode.Open, FileAccess.Read, FileShare.None))
            using (Person person = Person.Clicking("OK"))
            {
                Press(gui, "UserPlugins", "Hello.css");
                Assert.Equal(new[] { "File error" }, person.Titles.ToArray());
            }
            string label = null;
            using (new Person(f =>
            {
                Person.Click(f, "Click me", null);
                label = f.Controls[0].Text;
                f.Close();
            }))
            {
                Press(gui, "UserPlugins", "Hello.css");
                Assert.Equal("Clicks: 1", label);
                Press(gui, "UserPlugins", "Hello.css");
                Assert.Equal("Clicks: 2", label);
            }
            gui.Close();
        }

        [Fact]
        public void ManualStartsIexploreWithThePage()
        {
            string bin = Install.Root + "fakebin/";
            Directory.CreateDirectory(bin);
            File.WriteAllText(bin + "iexplore", "#!/bin/sh\nprintf '%s' \"$1\" > " + bin + "page.tmp; mv " + bin + "page.tmp " + bin + "page\n");
            System.Diagnostics.Process.Start("chmod", "+x " + bin + "iexplore").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Form gui = Open();
                Press(gui, "Help", "Manual");
                for (int i = 0; i < 100 && !File.Exists(bin + "page"); i++)
                    Thread.Sleep(50);
                string page = File.ReadAllText(bin + "page");
                Assert.Equal(HRConfig.pluginsFolder + "css_plugin_resources\\manual\\index.htm", page);
                Assert.Contains("<h1>C# Script</h1>", File.ReadAllText(page.Replace('\\', '/')));
                gui.Close();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AboutIsShownAndExitClosesAndBringsTheOwnerForward()
        {
            Form owner = new Form();
            owner.Show();
            Install.Init();
            Form gui = new css_plugin.GUI();
            gui.Show(owner);
            using (Person person = Person.Clicking("OK"))
            {
                Press(gui, "Help", "About");
                Assert.Equal(new[] { "About" }, person.Titles.ToArray());
            }
            Press(gui, "File", "Exit");
            Assert.True(gui.IsDisposed);
            Assert.Empty(owner.OwnedForms);
            owner.Close();
        }
    }
}
