/*
 * Holds the program's settings as static fields that other code reads directly. HRAppCtrl.Init
 * sets confFile and installRoot, then calls LoadConfig. LoadConfig walks the children of the first
 * Root element of that XML file and copies each recognised entry, with its path resolved, into the
 * field of the same name. Fields the file does not mention keep their earlier values.
 */
using System;
using System.Web;
using System.Xml;
using System.Windows.Forms;
using vallera.element_manager;

namespace vallera.system
{
    /********************************* HRConfig **********************************/
    public class HRConfig
    {
        public static string logFile = "\\VALLERA_default_log.log";
        public static string confFile;
        public static string installRoot;
        /// <summary>
        /// LoadPlugins2 appends a plugin name and ".dll" straight onto this value, so a configured
        /// folder needs its trailing separator, e.g. "./plugins/".
        /// </summary>
        public static string pluginsFolder;
        public static string iconesFolder;
        public static string metaElementsFolder;
        public static string elementsFolder;
        public static string metaElementsFolderEXP;
        public static string elementsFolderEXP;
        public static string defaultFont;
        public static string defaultFontSize;

        public static string serverType;
        public static string tcpChannelHost;
        /// <summary>
        /// Parsed with int.Parse, so a non-numeric entry ends LoadConfig in an HRException, while
        /// fields set by earlier entries stay set.
        /// </summary>
        public static int tcpChannelPort;
        public static string wsUrl;
        /// <summary>
        /// Password of the built-in "hradmin" super administrator; unset or empty, that account is
        /// refused.
        /// </summary>
        public static string superAdminPassword;

		/// <summary>
		/// refer a file relative to the project root directory
		/// </summary>
		/// <param name="path">file path relative to the root direrctory</param>
		/// <returns>full main folder</returns>
		private static string GetFullPath(string path)
		{
			// A leading '.' means relative to installRoot: the dot and the separator after it are
			// dropped, so with installRoot "C:\app\" the entry ".\icons\" becomes "C:\app\icons\".
			if (path.Length > 0 && path[0] == '.')
				//excluding the final separator (\ or /)
				path = installRoot + path.Substring(2);
			return path;
		}        
		public static void LoadConfig()
        {
            XmlDocument conf = new XmlDocument();
            try
            {
                conf.Load(confFile);
                XmlNode rootConf = conf.GetElementsByTagName("Root")[0];

                for (int i = 0; i < rootConf.ChildNodes.Count; i++)
                {
                    XmlNode configKey = rootConf.ChildNodes[i];
                    // installRoot is read at this moment for every entry, so an installRoot entry
                    // only affects entries that come after it; unknown names are ignored, and a
                    // repeated name keeps its last value.
                    string val = GetFullPath(configKey.InnerText);
                    if (configKey.Name == "installRoot")
                        installRoot = val;
                    else if (configKey.Name == "logFile")
                        logFile = val;
                    else if (configKey.Name == "metaElementsFolder")
                        metaElementsFolder = val;
                    else if (configKey.Name == "elementsFolder")
                        elementsFolder = val;
                    else if (configKey.Name == "pluginsFolder")
                        pluginsFolder = val;
                    else if (configKey.Name == "iconesFolder")
                        iconesFolder = val;
                    else if (configKey.Name == "defaultFont")
                        defaultFont = val;
                    else if (configKey.Name == "defaultFontSize")
                        defaultFontSize = val;

                    else if (configKey.Name == "serverType")
                        serverType = val;
                    else if (configKey.Name == "tcpChannelHost")
                        tcpChannelHost = val;
                    else if (configKey.Name == "tcpChannelPort")
                        tcpChannelPort = int.Parse(val);
                    else if (configKey.Name == "wsUrl")
                        wsUrl = val;
                    else if (configKey.Name == "superAdminPassword")
                        superAdminPassword = val;

                }
               
                HRLogger.AddInfo("Finished parsing configuration file");
            }
            catch (Exception e)
            {
                // A missing file, malformed XML, a missing Root element and a bad port number all
                // end here; HRAppCtrl.Init catches the result and only logs it.
                throw new HRException("Failed to load configuration file", e, false);
            }
        }
    }
}
