using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using vallera.system;
using Xunit;

// The program keeps its configuration, plugins and element factory in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// A copy, in a temporary folder, of what the build lays out beside the start, read through
    /// HRAppCtrl.Init as the start reads it.
    /// </summary>
    public static class Install
    {
        public static readonly string Root = MakeRoot();

        static string MakeRoot()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string deployed = Path.GetFullPath(Path.Combine(bin, "../../../../001_vallera/shell/bin", configuration, "net48"));
            string root = Path.Combine(Path.GetTempPath(), "vallera_tests_" + Guid.NewGuid().ToString("N")) + "/";
            Copy(deployed, root);
            Directory.CreateDirectory(root + "Elements");
            return root;
        }

        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>Reads the installed config.xml again, undoing what a test set.</summary>
        public static void Init()
        {
            HRAppCtrl.Init(new string[0], Root);
        }

        /// <summary>Empties the elements folder, and the element factory's list of it.</summary>
        public static void ClearElements()
        {
            Init();
            foreach (string f in Directory.GetFiles(HRConfig.elementsFolder))
                File.Delete(f);
            vallera.element_manager.HRElementFactoryImpl.GetInstance().GenerateNewId();
        }
    }

    /// <summary>
    /// Answers the program's dialogs as a person would: every modal window that opens is handed
    /// to act once each time it is shown, on the thread that shows it.
    /// </summary>
    public class Person : IDisposable
    {
        readonly Timer timer = new Timer();
        public readonly List<string> Titles = new List<string>();

        public Person(Action<Form> act)
        {
            List<Form> handled = new List<Form>();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                List<Form> open = new List<Form>();
                foreach (Form f in Application.OpenForms)
                    open.Add(f);
                foreach (Form f in open)
                    if (f.Modal && f.Visible && !handled.Contains(f))
                    {
                        handled.Add(f);
                        f.VisibleChanged += delegate { handled.Remove(f); };
                        Titles.Add(f.Text);
                        act(f);
                    }
            };
            timer.Start();
        }

        /// <summary>
        /// Types fileName in a file dialog, if given, then clicks the button, or OK where a notice
        /// has no such button.
        /// </summary>
        public static Person Clicking(string button, string fileName = null)
        {
            return new Person(f => Click(f, button, fileName));
        }

        public static void Click(Control c, string button, string fileName)
        {
            foreach (Control child in c.Controls)
            {
                ComboBox box = child as ComboBox;
                if (fileName != null && box != null && box.DropDownStyle == ComboBoxStyle.DropDown)
                    box.Text = fileName;
            }
            foreach (string text in new string[] { button, "OK" })
                foreach (Control child in c.Controls)
                    if (child is Button && child.Text == text)
                    {
                        ((Button)child).PerformClick();
                        return;
                    }
            throw new InvalidOperationException("No button " + button + " in " + c.Text);
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
