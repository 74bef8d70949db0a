using System;
using System.Windows.Forms;

namespace css_plugin.presentation
{
    /// <summary>
    /// Designer form of the C# Script window: the editor and its menus. GUI overrides the handlers.
    /// </summary>
    public class GUI_base : Form
    {
        protected TextBox editor;
        protected MainMenu mainMenu1;
        protected MenuItem userPlugins;

        public GUI_base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the menu off and puts it back, so two calls leave it as it was.
        /// </summary>
        protected void menuToggle_Click(object sender, EventArgs e)
        {
            Menu = (Menu == null) ? mainMenu1 : null;
        }

        protected virtual void hrLoad_Click(object sender, EventArgs e) { }
        protected virtual void hrSave_Click(object sender, EventArgs e) { }
        protected virtual void hrRun_Click(object sender, EventArgs e) { }
        protected virtual void menuExit_Click(object sender, EventArgs e) { }
        protected virtual void menuViewScript_Click(object sender, EventArgs e) { }
        protected virtual void menuViewInterp_Click(object sender, EventArgs e) { }
        protected virtual void menuViewOutput_Click(object sender, EventArgs e) { }
        protected virtual void menuViewInspector_Click(object sender, EventArgs e) { }
        protected virtual void menuHelpManual_Click(object sender, EventArgs e) { }
        protected virtual void menuAbout_Click(object sender, EventArgs e) { }

        private void InitializeComponent()
        {
            this.editor = new TextBox();
            this.mainMenu1 = new MainMenu();
            this.userPlugins = new MenuItem("UserPlugins");

            this.mainMenu1.MenuItems.Add(new MenuItem("File", new MenuItem[] {
                new MenuItem("Load", hrLoad_Click), new MenuItem("Save", hrSave_Click),
                new MenuItem("Run", hrRun_Click), new MenuItem("Exit", menuExit_Click) }));
            this.mainMenu1.MenuItems.Add(new MenuItem("View", new MenuItem[] {
                new MenuItem("Script", menuViewScript_Click), new MenuItem("Interp", menuViewInterp_Click),
                new MenuItem("Output", menuViewOutput_Click), new MenuItem("Inspector", menuViewInspector_Click) }));
            this.mainMenu1.MenuItems.Add(this.userPlugins);
            this.mainMenu1.MenuItems.Add(new MenuItem("Help", new MenuItem[] {
                new MenuItem("Manual", menuHelpManual_Click), new MenuItem("About", menuAbout_Click) }));

            this.editor.Dock = DockStyle.Fill;
            this.editor.Multiline = true;
            this.editor.ScrollBars = ScrollBars.Both;
            this.editor.AcceptsTab = true;
            this.editor.WordWrap = false;

            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.editor);
            this.Menu = this.mainMenu1;
            this.Text = "C# Script";
        }
    }
}
