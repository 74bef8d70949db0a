using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using lorveno.gui;
using vallera.system;

namespace vallera.shell
{
    /// <summary>
    /// The start: reads config.xml, loads the plugins and shows one button per plugin, each with a
    /// separator below it; a click opens the plugin's GUI window, owned by this launcher.
    /// </summary>
    public class Launcher : Form
    {
        [STAThread]
        public static void Main(string[] args)
        {
            HRAppCtrl.Init(args, null);
            Application.Run(new Launcher(HRAppCtrl.LoadPlugins2()));
        }

        public Launcher(Assembly[] plugins)
        {
            Text = "vallera";
            string[] shortNames = HRTools.GetAllPlugins(0);
            int y = 0;
            for (int i = 0; i < plugins.Length; i++)
            {
                Assembly plugin = plugins[i];
                HRButton button = new HRButton();
                button.HRText = HRTools.GetPluginUIName(plugin);
                button.HRImage = HRConfig.iconesFolder + shortNames[i] + ".png";
                button.Click += delegate
                {
                    Form gui = (Form)plugin.CreateInstance(plugin.GetName().Name + ".GUI");
                    gui.Show(this);
                };
                y = Place(button, y);
                y = Place(new HRVSpace(), y);
            }
            ClientSize = new Size(150, Math.Max(y, 24));
        }

        private int Place(Control c, int y)
        {
            c.Location = new Point(0, y);
            Controls.Add(c);
            return y + c.Height;
        }
    }
}
