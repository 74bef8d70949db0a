/*
 * Pairs a 24-pixel picture box docked left with a button that fills the rest, so a caller sets a
 * label and an icon file and handles a single Click for the whole control. A click on the inner
 * button is raised again as this control's own Click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lorveno.gui
{
    public class HRButton : UserControl
    {
        public HRButton()
        {
            InitializeComponent();
        }

        // * GET/SET
        public string HRText { get { return button.Text; } set { button.Text = value; } }
        /// <summary>
        /// Each set loads a new Bitmap from the file path and disposes the previous image, which
        /// releases its file.
        /// </summary>
        public string HRImage { set { Image old = pictureBox.Image; pictureBox.Image = new Bitmap(value); if (old != null) old.Dispose(); } }

        // * events
        public void button_Click(object sender, EventArgs e) { OnClick(e); }

        #region Code généré par le Concepteur de composants
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Button button;
        private System.ComponentModel.IContainer components = null;
      
        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.button = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(24, 24);

            this.button.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button.Location = new System.Drawing.Point(24, 0);
            this.button.Name = "button";
            this.button.Size = new System.Drawing.Size(126, 24);
            this.button.TabIndex = 1;
            this.button.Text = "button1";
            this.button.Click += new EventHandler(button_Click);

            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.button);
            this.Controls.Add(this.pictureBox);
            this.Name = "HRButton";
            this.Size = new System.Drawing.Size(150, 24);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
