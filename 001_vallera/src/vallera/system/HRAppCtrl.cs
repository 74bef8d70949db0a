using System;
using System.Windows.Forms;
using System.IO;

using vallera.element_manager;
using vallera.ws_wrapper;
using System.Reflection;
using System.Collections.Generic;

namespace vallera.system
{
    /********************************* HRAppCtrl *********************************/
    public class HRAppCtrl
    {
        public static Dictionary<string, object> registry = new Dictionary<string, object>();

		/// <summary>
		/// Sets up the registry and loads the configuration. When distrib is null, the folder of
		/// the executing assembly, ending with a separator, is used. Configuration errors are
		/// logged and not rethrown, so the settings can stay unset after this call.
		/// </summary>
		public static void Init(string[] args, string distrib)
        {
            //try to find the current directory
            if (distrib == null)
            {
                string appPath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                distrib = Path.GetDirectoryName(appPath) + Path.DirectorySeparatorChar;
            }
            registry["core/userName"] = "Unknown";

            // Load config file
            try
            {
                HRConfig.confFile = distrib + "config.xml";
                // Set before LoadConfig so that relative paths in the file resolve against this
                // folder.
                HRConfig.installRoot = distrib;

                // Arguments are read as flag/value pairs. A "-confFile" given as the last
                // argument, with no value after it, throws and is caught below.
                for (int i = 0; i < args.Length; i = i + 2)
                    if (args[i] == "-confFile") HRConfig.confFile = args[i + 1];

                HRConfig.LoadConfig();
            }
            catch (Exception e)
            {
				HRLogger.AddInfo("Error exit..." + e.Message);
            }
        }

        /// <summary>
        ///  load all the plugins in the plugins folder, with these information we can compile
        ///  the code safely.
        /// </summary>
        /// <returns></returns>
        static Assembly[] plugins = null;
        /// <summary>
        /// Loads the plugin assemblies once and caches them, so later calls return the same array
        /// without reading the folder again. If a load fails, nothing is cached, and the next call
        /// loads them again.
        /// </summary>
        public static Assembly[] LoadPlugins2()
        {
            if (plugins != null)
                return plugins;
            try
            {
                HRLogger.AddInfo("Loading plugins from " + HRConfig.pluginsFolder);
                // Names are relative and get pluginsFolder prepended, so pluginsFolder is expected
                // to end with a separator.
                string[] pl = HRTools.GetAllPlugins(1 /*plugin type executable*/);
                for (int i = 0; i < pl.Length; i++)
                    pl[i] = HRConfig.pluginsFolder + pl[i] + ".dll";

                plugins = new Assembly[pl.Length];

                for (int i = 0; i < pl.Length; i++)
                {
                    HRLogger.AddInfo("Loading " + pl[i]);

					AssemblyName an = new AssemblyName();
					an.CodeBase = pl[i];
					Assembly pi = Assembly.Load(an);

					plugins[i] = pi;

					// GetTypes forces the types to resolve, so a broken plugin fails here rather
					// than later.
					Type[] types = pi.GetTypes();
                    foreach (Type t in types)
					    HRLogger.AddInfo(t.Name.ToString());
                }

            }
            catch (Exception e)
            {
                plugins = null;
                throw new HRException("Error while loading plugins from " + HRConfig.pluginsFolder, e,  false);
            }
            return plugins;
        }
    }
}
