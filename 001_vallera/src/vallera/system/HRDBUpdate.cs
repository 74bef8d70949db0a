/*
 * Brings stored data up to the version that the element templates now carry. PerformUpdate first
 * asks IsUpdateNeeded, which compares the version in the stored DataUpdate marker element with the
 * one in an instantiated template and replaces the marker when they differ. If an update is due,
 * meta-element files are rewritten from embedded resources. Then each plugin that has an Update
 * type moves every element of its meta element forward one version at a time through methods named
 * FromNToN+1, saving after each step. A failure deletes the marker, so the whole update runs again
 * next time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using vallera.element_manager;

namespace vallera.system
{
    public class HRDBUpdate
    {
        /// <summary>
        /// Returns the template's version, or -1 when no DataUpdate template can be instantiated;
        /// in that case the update still runs.
        /// </summary>
        public static int PerformUpdate(string userName, string corpName)
        {
            int curVersion = -1;

            if (!IsUpdateNeeded("DataUpdate", ref curVersion, userName, corpName))
                return curVersion;
            
            try
            {
                UpdateMetaElements(userName, corpName);

                UpdateElements(userName, corpName);
            }
            catch (Exception)
            {
                // The DataUpdate element already carries the new version. Without it, the next
                // start finds an update needed and runs it again.
                foreach (string marker in HRElementFactoryImpl.GetInstance().GetElementFilesFromMetaUI("DataUpdate", corpName))
                    HRElementFactoryImpl.GetInstance().DeleteElementUI(marker);
                throw;
            }

            return curVersion;
        }

        /// <summary>
        /// Outcomes: more than one stored marker throws and shows the message. A template that
        /// cannot be instantiated, or a stored marker at version -1, gives true and leaves the
        /// markers alone. Equal versions give false. Otherwise any stored marker is deleted, a new
        /// one is created, and true is returned. Example: template 5 and stored 4 give a deleted
        /// marker, a new one, and true.
        /// </summary>
        public static bool IsUpdateNeeded(string metaElementName, ref int curVersion, string userName, string corpName)
        {
            List<string> elemsFiles = HRElementFactoryImpl.GetInstance().GetElementFilesFromMetaUI(metaElementName, corpName);
            if (elemsFiles.Count > 1)
                throw new HRException("There should be only one DataUpdate element", true);

            HRElementImpl dataUpdate;
            try
            {
                dataUpdate = new HRElementImpl(HRElementFactoryImpl.GetInstance().Instantiate(metaElementName, userName, corpName));
            }
            catch (Exception) // No instantiation possible
            {
                return true;
            }
            
            // curVersion is set here, so the caller sees it even when the answer is false.
            curVersion = int.Parse(dataUpdate.GetAttributeValueAt("HRE/" + metaElementName, "version"));

            bool needCreation = true;
            if (elemsFiles.Count == 1)
            {
                string elem = elemsFiles[0];
                HRElementImpl curDataUpdate = new HRElementImpl(HRElementFactoryImpl.GetInstance().GetElementUI(elem));

                int updateVersion = int.Parse(curDataUpdate.GetAttributeValueAt("HRE/" + metaElementName, "version"));
                if (updateVersion == -1)
                    return true;

                if (curVersion == updateVersion)
                    needCreation = false;
                else
                    HRElementFactoryImpl.GetInstance().DeleteElementUI(elem);
            }
            if (!needCreation)
                return false;

            HRElementFactoryImpl.GetInstance().CreateElement(metaElementName, userName, corpName, null);
            return true;
        }

        /// <summary>
        /// Uses the second name of each plugin pair and loads
        /// &lt;pluginsFolder&gt;&lt;name&gt;.dll. A load failure here is not wrapped. Any later
        /// failure for a plugin, including a missing GUI type or GetMetaElementName method, becomes
        /// an HRException naming the assembly and stops the remaining plugins.
        /// </summary>
        public static void UpdateElements(string userName, string corpName)
        {
            string[] plugins = HRTools.GetAllPlugins(1);

            for (int pluginId = 0; pluginId < plugins.Length; pluginId++)
            {
                AssemblyName an = new AssemblyName();
                an.CodeBase = HRConfig.pluginsFolder + plugins[pluginId] + ".dll";
                Assembly loadedAssembly = System.Reflection.Assembly.Load(an);

                try
                {
                    Type updateType = null;
                    try
                    {
                        // throwOnError true turns a missing Update type into a TypeLoadException,
                        // which skips this plugin.
                        updateType = loadedAssembly.GetType(loadedAssembly.GetName().Name + ".Update", true);
                    }
                    catch (TypeLoadException)
                    {
                        // Do nothing
                        continue;
                    }

                    Type guiType = loadedAssembly.GetType(loadedAssembly.GetName().Name + ".GUI", true);
                    MethodInfo metaElementNameMethodInfo = guiType.GetMethod("GetMetaElementName");
                    // Invoked with no target and no arguments, so GetMetaElementName must be
                    // static and parameterless.
                    string metaElementName = (string)metaElementNameMethodInfo.Invoke(null, new object[] { });

                    updateType = loadedAssembly.GetType(loadedAssembly.GetName().Name + ".Update", true);

                    List<string> elems = HRElementFactoryImpl.GetInstance().GetElementFilesFromMetaUI(metaElementName, corpName);
                    for (int i = 0; i < elems.Count; i++)
                        UpdateElement(elems[i], metaElementName, updateType, userName, corpName);
                }
                catch (Exception e)
                {
                    throw new HRException("Error while running DB update on crud plugin " + loadedAssembly.GetName().Name, e, false);
                }
            }
        }

        /// <summary>
        /// Recursive: each call re-instantiates the template, re-reads the stored element and runs
        /// one step. Example: with template 3 and element 1, it runs From1To2, then sets and saves
        /// version 2. It then runs From2To3 and saves version 3, and the next call returns. Because
        /// each step is saved, a failure at a later step leaves the earlier ones in place.
        /// </summary>
        public static void UpdateElement(string elem, string metaElementName, Type updateType, string userName, string corpName)
        {
            HRElementImpl dataUpdate = new HRElementImpl(HRElementFactoryImpl.GetInstance().Instantiate(metaElementName, userName, corpName));
            int wantedupdateVersion = int.Parse(dataUpdate.GetAttributeValueAt("HRE/" + metaElementName, "version"));

            HRElementImpl curDataUpdate = new HRElementImpl(HRElementFactoryImpl.GetInstance().GetElementUI(elem));
            int updateVersion = int.Parse(curDataUpdate.GetAttributeValueAt("HRE/" + metaElementName, "version"));

            if (updateVersion == wantedupdateVersion)
                return;

            try
            {
                // GetMethod finds only public methods, and the null target requires them to be
                // static. The step edits curDataUpdate in place, and the version is raised only
                // after it returns.
                MethodInfo updater = updateType.GetMethod("From" + updateVersion + "To" + (updateVersion + 1));
                updater.Invoke(null, new object[] { curDataUpdate });
                curDataUpdate.SetAttributeValueAt("HRE/" + metaElementName, "version", "" + (updateVersion + 1));
            }
            catch (TargetInvocationException e) when (e.InnerException is HRException)
            {
                // The step runs through reflection, which wraps what it throws.
                throw new HRException("Error getting/setting fields in old or current (new) element", e.InnerException, false);
            }
            HRElementFactoryImpl.GetInstance().SaveElementUI(userName, elem, curDataUpdate.SerialiseHRElementImpl(), null);

            // The next call reads the element back from the factory, so it works from what was
            // just saved.
            UpdateElement(elem, metaElementName, updateType, userName, corpName);
        }

        /// <summary>
        /// Overwrites every embedded "vallera.MetaElements.*" resource into the meta-element
        /// folder. The file name is the resource name without the prefix.
        /// </summary>
        public static void UpdateMetaElements(string userName, string corpName)
        {
            string prefix = "vallera.MetaElements.";

            Assembly assembly = Assembly.GetExecutingAssembly();
            string[] strs = assembly.GetManifestResourceNames();

            List<string> metaElements = new List<string>();
            
            for (int i = 0; i < strs.Length; i++)
            {
                if (!strs[i].StartsWith(prefix))
                    continue;

                metaElements.Add(strs[i]);
            }

            // Checked before any write: a folder holding more meta-element files than there are
            // resources, say 11 against 10, throws and leaves the folder untouched. Fewer or equal
            // passes, and every resource is written.
            int nbMeta = HRElementFactoryImpl.GetInstance().GetNbMetaElementFiles();
            if (nbMeta > metaElements.Count)
                throw new HRException("More MetaElements in folder than resources...", false);
            for (int i = 0; i < metaElements.Count; i++)
            {
                Stream st = assembly.GetManifestResourceStream(metaElements[i]);
                StreamReader sr = new StreamReader(st);
                try
                {
                    string name = metaElements[i].Substring(prefix.Length);
                    string content = sr.ReadToEnd();
                    FileIO.GetFileIO().WriteFile(HRConfig.metaElementsFolder + name, content);
                }
                finally
                {
                    // Disposing the reader also closes the resource stream.
                    if (sr != null)
                        sr.Dispose();
                }
            }
        }
    }
}
