using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using vallera.system;
using css_plugin;
using css_plugin.application;

namespace css_plugin.presentation
{
    /// <summary>
    /// Summary description for GUI.
    /// </summary>
	public class GUI : css_plugin.presentation.GUI_base
	{
		/// <summary>
		/// The script text is cached here because the editor shows only one of script, interp or
		/// output at a time.
		/// </summary>
		private string script;
        private string interp;
        private string output;
        /// <summary>
        /// Keyed by the full script text, not the file name, so two files with identical contents
        /// share one interpreter.
        /// </summary>
        Dictionary<string, CsInterpretor> pluginMap = new Dictionary<string, CsInterpretor>();
        Inspector inspector = new Inspector();
        string currentFileName = "";
        int currentEdit = 0; // 0 == sctipt, 1 = interp, 2 = output, 3 = inspector

        /// <summary>
        /// Builds no menus or config; this overload does nothing beyond what the base constructor
        /// does.
        /// </summary>
        public GUI(bool fromGetPluginUIName)
		{
		}

        public GUI()
        {
            // Call HRTools.ConfigureGUI for PPC (smartphone) style
            HRTools.ConfigureGUI(this);
            // Bug in PPC requires double calls to this function.
            menuToggle_Click(null, null);
            menuToggle_Click(null, null);

            // Each file in UserPlugins becomes one menu item, whose text is the path minus the
            // folder and its separator.
            string userPath = HRConfig.installRoot+"UserPlugins";
            string[] filePaths = Directory.GetFiles(userPath);
            for (int i=0; i<filePaths.Length; i++)
            {
                // Add a user plugin onto the UserPlugins menu, for running
                MenuItem userPluginItem = new MenuItem();
                userPluginItem.Text=filePaths[i].Substring(userPath.Length+1);
                userPluginItem.Click+=new EventHandler(hrUserPlugins_Click);
                userPlugins.MenuItems.Add(userPluginItem);
            }
        }

        private void runPlugin(string scriptToRun)
        {
            // A script that has run once is reused, so its existing plugin form is shown again
            // rather than the script running afresh.
            if (pluginMap.ContainsKey(scriptToRun))
            {
                CsInterpretor csi = pluginMap[scriptToRun];
                // Window may be hidden
                csi.pluginForm.ShowDialog();
            }
            else
            {
                CsInterpretor csi = new CsInterpretor(scriptToRun);
                // plugin mode runScript will return without executing
                csi.pluginMode = true;
                // The interpreter is stored only after runScript returns, so a script that throws
                // is not cached and will be retried next time.
                csi.runScript();
                pluginMap[scriptToRun] = csi;
            }
        }

        private void hrUserPlugins_Click(object sender, EventArgs e)
        {
            MenuItem m = (MenuItem)sender;
            string item = m.Text;
            // Rebuilds the path from the menu text, so the item text must stay exactly the file
            // name set in the constructor.
            string filePath = HRConfig.installRoot+"UserPlugins/"+item;
            StreamReader sr;
            // A file that can't be opened leaves sr null, which is reported below.
            try
            {
                sr = new StreamReader(filePath);
            }
            catch (Exception)
            {
                sr = null;
            }
            if (sr == null)
            {
                HRLogger.GUIInfo("Can't read from file "+filePath,
                    "File error");
                return;
            }
            string toRun = sr.ReadToEnd();
            sr.Close();
            runPlugin(toRun);
        }
        /// <summary>
        /// Only the script is saved; when interp or output is shown, the script cached at the last
        /// view change is written.
        /// </summary>
        protected override void hrSave_Click(object sender, EventArgs e)
        {
            // Get the text of the edit window
            if (currentEdit==0)
                script=editor.Text;
            SaveFileDialog save = new SaveFileDialog();
            save.FileName=currentFileName;
            save.Filter="C# file (*.css)|*.css|C# Script file (*.cs)|*.cs";
            DialogResult res = save.ShowDialog();
            if (res != DialogResult.OK)
                return;
            currentFileName=save.FileName;
            // Appends the file name to the output text with no separator.
            output+=currentFileName;
            StreamWriter sw;
            try
            {
                sw = new StreamWriter(currentFileName);
            }
            catch (Exception)
            {
                sw = null;
            }
            if (sw == null)
            {
                HRLogger.GUIInfo("Can't write to file "+currentFileName,
                    "File error");
                return;
            }
            sw.Write(script);
            sw.Close();
        }

        protected override void hrLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.FileName=currentFileName;
            open.Filter="C# file (*.css)|*.css|C# Script file (*.cs)|*.cs";
            DialogResult res = open.ShowDialog();
            if (res != DialogResult.OK)
                return;
            currentFileName=open.FileName;
            output+=currentFileName;
            StreamReader sr;
            try
            {
                sr = new StreamReader(currentFileName);
            }
            catch (Exception)
            {
                sr = null;
            }
            if (sr == null)
            {
                HRLogger.GUIInfo("Can't read from file "+currentFileName,
                    "File error");
                return;
            }
            script = sr.ReadToEnd();
            sr.Close();
            // When another view is active the loaded script only shows after switching back to the
            // script view.
            if (currentEdit==0)
                editor.Text = script;
        }

        protected override void menuViewScript_Click(object sender, System.EventArgs e)
        {
            ChangeView(0);
        }

        protected override void menuViewInterp_Click(object sender, System.EventArgs e)
        {
            ChangeView(1);
        }

        protected override void menuViewOutput_Click(object sender, System.EventArgs e)
        {
            ChangeView(2);
        }

        protected override  void menuViewInspector_Click(object sender, System.EventArgs e)
        {
            ChangeView(3);
        }

        /// <summary>
        /// Views are 0 script, 1 interp, 2 output, 3 inspector; a negative index or the current
        /// view does nothing.
        /// </summary>
        protected void ChangeView(int index)
        {
            if (index<0)
                return;
            // Skipping the current view also keeps unsaved editor text from being overwritten by
            // the cached script.
            if (index==currentEdit)
                return;
            // store the current text from the edit window
            if (currentEdit==0)
                script=editor.Text;
            if (index==0)
            {
                editor.Text=script;
                editor.ReadOnly=false;
            }
            if (index==1)
            {
                editor.Text=interp;
                editor.ReadOnly=true;
            }
            if (index==2)
            {
                editor.Text=output;
                editor.ReadOnly=true;
            }
            if (index==3)
            {
                inspector.ShowDialog();
                // But we go back to its previous state
                index=currentEdit;
            }
            currentEdit=index;

        }

        protected override void hrRun_Click(object sender, EventArgs e)
        {
            // Get the text of the edit window
            if (currentEdit==0)
                script=editor.Text;
            // Cleared before the run so an exception from the interpreter leaves no stale parse or
            // output.
            interp = "";
            output = "";
            CsInterpretor csi = new CsInterpretor(script);
            csi.runScript();
            // show the parse
            interp = csi.GetInterp();
            output = csi.GetOutput();
            // Switches to the script view so the error selection lands on the script text.
            ChangeView(0);
            editor.Select(0, 0); // clear any previous selection
            // The interpreter sets both to -1 when there is no error to select.
            if ((csi.errorTokenPos!=-1) && (csi.errorTokenLength!=-1))
            {
                editor.Select(csi.errorTokenPos, csi.errorTokenLength);
                editor.ScrollToCaret();
            }
        }

        protected override void menuExit_Click(object sender, System.EventArgs e)
        {
            HRLogger.AddInfo("Clean exit");
            // Owner is read before Close so the owning form can be brought forward afterwards.
            Form original = Owner;
            Close();
            if (original!=null)
                original.Activate();
        }

        protected override void menuAbout_Click(object sender, System.EventArgs e)
        {
            HRLogger.GUIInfo("Developed by Sam Example.\nwww.sam-example.example.\nVersion 9.0.", "About");
        }

        protected override void menuHelpManual_Click(object sender, System.EventArgs e)
        {
            string fPath = HRConfig.pluginsFolder + "css_plugin_resources\\manual\\index.htm";
            System.Diagnostics.Process.Start("iexplore", "\"" + fPath + "\"");            
        }
    }
}
