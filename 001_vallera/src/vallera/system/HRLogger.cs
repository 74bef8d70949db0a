using System;
using System.IO;
using System.Windows.Forms;

namespace vallera.system
{
    /// <summary>
    /// Log lines go to HRConfig.logFile; the GUI calls also show the message to the user.
    /// </summary>
    public class HRLogger
    {
        public static void AddInfo(string message)
        {
            StreamWriter sw = File.AppendText(HRConfig.logFile);
            try
            {
                sw.WriteLine(DateTime.Now + " " + message);
            }
            finally
            {
                sw.Close();
            }
        }

        public static void GUIInfo(string message, string title)
        {
            AddInfo(title + ": " + message);
            MessageBox.Show(message, title);
        }

        /// <summary>
        /// Asks with OK and Cancel; true means OK.
        /// </summary>
        public static bool GUIQuestion(string message, string title)
        {
            AddInfo(title + ": " + message);
            return MessageBox.Show(message, title, MessageBoxButtons.OKCancel) == DialogResult.OK;
        }

        /// <summary>
        /// Progress of a service call; there is no status bar, so it is logged.
        /// </summary>
        public static void DisplayStatus(string status)
        {
            AddInfo(status);
        }
    }
}
