using System;
using System.Windows.Forms;

namespace css_plugin.presentation
{
    /// <summary>
    /// Designer form of the Inspector: assemblies, types with their filter, and the member details.
    /// </summary>
    public class Inspector_base : Form
    {
        protected ComboBox assemblyList;
        protected ComboBox typeList;
        protected TextBox typeFilter;
        protected TextBox details;

        public Inspector_base()
        {
            InitializeComponent();
        }

        protected virtual void assemblyList_SelectedIndexChanged(object sender, EventArgs e) { }
        protected virtual void typeList_SelectedIndexChanged(object sender, EventArgs e) { }

        private void InitializeComponent()
        {
            this.assemblyList = new ComboBox();
            this.typeList = new ComboBox();
            this.typeFilter = new TextBox();
            this.details = new TextBox();

            this.assemblyList.Dock = DockStyle.Top;
            this.assemblyList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.assemblyList.SelectedIndexChanged += new EventHandler(assemblyList_SelectedIndexChanged);
            this.typeFilter.Dock = DockStyle.Top;
            this.typeList.Dock = DockStyle.Top;
            this.typeList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeList.SelectedIndexChanged += new EventHandler(typeList_SelectedIndexChanged);
            this.details.Dock = DockStyle.Fill;
            this.details.Multiline = true;
            this.details.ReadOnly = true;
            this.details.ScrollBars = ScrollBars.Both;

            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.details);
            this.Controls.Add(this.typeList);
            this.Controls.Add(this.typeFilter);
            this.Controls.Add(this.assemblyList);
            this.Text = "Inspector";
        }
    }
}
