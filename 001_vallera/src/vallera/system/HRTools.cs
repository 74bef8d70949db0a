/*
 * Static helpers used across the application: plugin name lists and loading, XML node paths, a
 * merge of attributes and text between trees, WinForms font and layout adjustments, and lookup of
 * a type from its name. Type lookup searches a set of assemblies built once and cached, tries each
 * namespace in usings as a prefix, and accepts C# keyword names. A plugin's GUI title is cached
 * per assembly after one construction of its form. The factory and wrapper accessors return what
 * each class's GetInstance gives.
 */
using System;
using System.Collections.Generic;
using System.Messaging;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml;
using Microsoft.WindowsMobile.DirectX.Direct3D;
    using System.Diagnostics;
using Microsoft.WindowsCE.Forms;

namespace vallera.system
{
    public class HRTools
    {
        public const string a2imDllVersion = "_a2im_dll_version24";
        /// <summary>
        /// A flat list of pairs: indexes 2k and 2k+1 belong to the same plugin, and an odd trailing
        /// entry would be ignored.
        /// </summary>
        public static string[] allPlugins = new string[]{"CSS","css_plugin_a2im_dll_version24"};
         
        public static string newLine = "\r\n";


        /// <summary>
        /// Cuts by length alone, without checking the suffix: "css_plugin_a2im_dll_version24" gives
        /// "css_plugin", and a name shorter than the suffix throws.
        /// </summary>
        public static string GetNSName(string pluginName)
        {
            return pluginName.Substring(0, pluginName.Length - a2imDllVersion.Length);
        }

        /// <summary>
        /// p picks the member of each pair, 0 the first and 1 the second; with the current list, p
        /// = 1 gives { "css_plugin_a2im_dll_version24" }.
        /// </summary>
        public static string[] GetAllPlugins(int p)
        {
            string[] strs = new string[allPlugins.Length / 2];
            for (int i = 0; i < allPlugins.Length / 2 ; i++)
                strs[i] = allPlugins[i * 2 + p];

            return strs;
        }

        /// <summary>
        /// Cuts at the last dot, so "a.b.xml" gives "a.b"; a name with no dot makes Substring
        /// throw.
        /// </summary>
        public static string GetFileWithoutExtension(string file)
        {
            int index = file.LastIndexOf(".");
            return file.Substring(0, index);
        }

        /// <summary>
        /// A pre-order walk that skips text nodes but keeps every other node type, including
        /// comments and whitespace nodes.
        /// </summary>
        public static void GetAllNodesRecursive(XmlNode root, List<XmlNode> nodes)
        {
            if (root == null)
                return;
            if (root.NodeType == XmlNodeType.Text)
                return;

            nodes.Add(root);

            for (int i = 0; i < root.ChildNodes.Count; i++)
                GetAllNodesRecursive(root.ChildNodes[i], nodes);
        }

        /// <summary>
        /// For every node under src whose path, taken relative to src's parent, equals a node path
        /// in dst, the dst node's attributes are replaced by src's and, for text-only nodes, its
        /// text is copied. Paths are not unique, so repeated siblings with the same name all
        /// receive the values of each matching src node in turn, and the last one wins. Nodes
        /// without attributes, such as comments, are left as they are.
        /// </summary>
        public static void ReplaceNodesRecursive(XmlNode dst, XmlNode src)
        {
            List<XmlNode> dstNodes = new List<XmlNode>();
            List<XmlNode> srcNodes = new List<XmlNode>();

            GetAllNodesRecursive(dst, dstNodes);
            GetAllNodesRecursive(src, srcNodes);

            // src node paths lose src's parent path so they line up with dst paths, which start at
            // the document. Example: with src's parent at "HRE/Foo", the src node
            // "HRE/Foo/Bar/Baz" becomes "Bar/Baz" and matches a dst node whose full path is
            // "Bar/Baz".
            string path = GetNodePath(src.ParentNode) + "/";

            for (int j = 0; j < srcNodes.Count; j++)
            {
                for (int i = 0; i < dstNodes.Count; i++)
                {
                    string path_dst = GetNodePath(dstNodes[i]);
                    string path_src = GetNodePath(srcNodes[j]).Substring(path.Length);
                    if (path_dst == path_src && dstNodes[i].Attributes != null)
                    {
                        dstNodes[i].Attributes.RemoveAll();
                        // Walking backwards while prepending keeps src's attribute order. Prepend
                        // is given copies imported into dst's document, so src keeps its own.
                        for (int k = srcNodes[j].Attributes.Count - 1; k >= 0; k--)
                            dstNodes[i].Attributes.Prepend((XmlAttribute)dstNodes[i].OwnerDocument.ImportNode(srcNodes[j].Attributes[k], true));

                        // Text is copied only when dst has no element children and at least one
                        // side holds exactly one text node. For instance, an empty dst <a/> takes
                        // "x" from src <a>x</a>.
                        if (((dstNodes[i].ChildNodes.Count != 1 ||
                            dstNodes[i].ChildNodes[0].NodeType != XmlNodeType.Text) &&
                            (srcNodes[j].ChildNodes.Count != 1 ||
                            srcNodes[j].ChildNodes[0].NodeType != XmlNodeType.Text)) ||
                            dstNodes[i].SelectSingleNode("*") != null)
                            continue;

                        dstNodes[i].InnerText = srcNodes[j].InnerText;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Climbs to the root prepending each name, then drops the "#document/" prefix; for
        /// &lt;HRE&gt;&lt;Foo/&gt;&lt;/HRE&gt;, Foo gives "HRE/Foo". The node must belong to a
        /// document and not be the document itself.
        /// </summary>
        public static string GetNodePath(XmlNode node)
        {
            string ret = node.Name;

            while (node.ParentNode != null)
            {
                node = node.ParentNode;
                ret = node.Name + "/" + ret;
            }

            return ret.Substring("#document/".Length);
        }

        /// <summary>
        /// Cuts four characters without checking them, then keeps the first segment: "HRE/Foo/Bar"
        /// gives "Foo".
        /// </summary>
        public static string GetNodeMetaElement(XmlNode node)
        {
            string ret = GetNodePath(node).Substring("HRE/".Length);
            return ret.Split('/')[0];
        }

        /// <summary>
        /// Adds f itself first, then its descendants in pre-order.
        /// </summary>
        private static void GetControlsRecursive(Control f, List<Control> controls)
        {
            controls.Add(f);
            for (int i = 0; i < f.Controls.Count; i++)
                GetControlsRecursive(f.Controls[i], controls);
        }

        /// <summary>
        /// For every control, including the form itself, this sets the configured font and keeps
        /// the old one if that font is not supported. Controls of exactly type Label take the
        /// form's background. Each control also moves up one pixel, so every further call shifts
        /// the layout again.
        /// </summary>
        public static void ConfigureGUI(Form f)
        {
            List<Control> controls = new List<Control>();
            GetControlsRecursive(f, controls);
            for (int i = 0; i < controls.Count; i++)
            {
                Control c = controls[i];
                string fontName = HRConfig.defaultFont;
                int fontSize = int.Parse(HRConfig.defaultFontSize);

                try
                {
                    c.Font = new System.Drawing.Font(fontName, fontSize, System.Drawing.FontStyle.Regular);
                }
                catch (NotSupportedException)
                {
                }
            
                if (c.GetType() == typeof(Label))
                    c.BackColor = f.BackColor;
                c.Location = new System.Drawing.Point(c.Location.X, c.Location.Y - 1);
            }
        }
        
        /// <summary>
        /// Filled by the first GetAssemblies call and returned unchanged afterwards.
        /// </summary>
        static string[] availableAssembliesStr = null;

        /// <summary>
        /// Namespace prefixes that GetType tries, in order, after the plain and nested names in
        /// each assembly.
        /// </summary>
        public static List<string> usings = new List<string>();
        
        /// <summary>
        /// Kept in its own method so that a failure to load these types surfaces at the call,
        /// inside GetAssemblies's try. If the second fails, the first name stays in the list.
        /// </summary>
        private static void GetMobileAssemblies(List<string> availableAssemblies)
        {
            availableAssemblies.Add(new DocumentList().GetType().Assembly.FullName);
            availableAssemblies.Add(new Light().GetType().Assembly.FullName);
        }

        /// <summary>
        /// The list order is GetType's search order.
        /// </summary>
        public static string[] GetAssemblies()
        {
            if (availableAssembliesStr != null)
                return availableAssembliesStr;

            List<string> availableAssemblies = new List<string>();

            availableAssemblies.Add(typeof(System.Data.DataException).Assembly.FullName);
            availableAssemblies.Add(typeof(Process).Assembly.FullName);
            availableAssemblies.Add(typeof(bool).Assembly.FullName);
            availableAssemblies.Add(typeof(System.Drawing.Bitmap).Assembly.FullName);
            availableAssemblies.Add(typeof(MessageQueue).Assembly.FullName);
            availableAssemblies.Add(typeof(WebMethodAttribute).Assembly.FullName);
            availableAssemblies.Add(typeof(Form).Assembly.FullName);
            availableAssemblies.Add(typeof(NameTable).Assembly.FullName);

            try
            {
                GetMobileAssemblies(availableAssemblies);
            }
            catch (Exception)
            {
            }

            availableAssembliesStr = availableAssemblies.ToArray();
            return availableAssembliesStr;
        }

        static int grpNameCnt = 0;

        /// <summary>
        /// Search order, for each assembly in turn: the name, then its nested form, then each using
        /// prefix with both. Example: "Outer.Inner" is also tried as "Outer+Inner", which finds a
        /// class Inner nested in Outer. Only the exact keyword spellings listed are mapped, and
        /// null is returned when nothing matches.
        /// </summary>
        public static Type GetType(string typeName)
        {
            string nestedTypeName = null;
            int lastIndex = typeName.LastIndexOf('.');
            // A name with no dot leaves nestedTypeName null, so the second lookup queries only the
            // assembly string.
            if (lastIndex > 0)
                nestedTypeName = typeName.Substring(0, lastIndex) + "+" + typeName.Substring(lastIndex + 1);

            if (typeName == "object")
                typeName = typeof(object).FullName;
            if (typeName == "int")
                typeName = typeof(int).FullName;
            if (typeName == "float")
                typeName = typeof(float).FullName;
            if (typeName == "double")
                typeName = typeof(double).FullName;
            if (typeName == "string")
                typeName = typeof(string).FullName;
            if (typeName == "bool")
                typeName = typeof(bool).FullName;
            if (typeName == "char")
                typeName = typeof(char).FullName;

            if (typeName == "object[]")
                typeName = typeof(object[]).FullName;
            if (typeName == "int[]")
                typeName = typeof(int[]).FullName;
            if (typeName == "float[]")
                typeName = typeof(float[]).FullName;
            if (typeName == "double[]")
                typeName = typeof(double[]).FullName;
            if (typeName == "string[]")
                typeName = typeof(string[]).FullName;
            if (typeName == "bool[]")
                typeName = typeof(bool[]).FullName;
            if (typeName == "char[]")
                typeName = typeof(char[]).FullName;

            string[] assemblies = GetAssemblies();

            for (int i = 0; i < assemblies.Length; i++)
            {
                Type theType = Type.GetType(typeName + "," + assemblies[i]);
                if (theType != null)
                    return theType;
                theType = Type.GetType(nestedTypeName + "," + assemblies[i]);
                if (theType != null)
                    return theType;

                for (int j = 0; j < usings.Count; j++)
                {
                    theType = Type.GetType(usings[j] + "." + typeName + "," + assemblies[i]);
                    if (theType != null)
                        return theType;
                    // The nested form of the name, relative to the using.
                    theType = Type.GetType(usings[j] + "." + nestedTypeName + "," + assemblies[i]);
                    if (theType != null)
                        return theType;
                }
            }

            return null;
        }
        
        static Dictionary<System.Reflection.Assembly, string> pluginToUIName = new Dictionary<System.Reflection.Assembly, string>();

        /// <summary>
        /// The first call for an assembly builds its GUI form, preferring a (bool) constructor
        /// called with true, then reads the form's Text and closes it. Later calls return the
        /// cached title.
        /// </summary>
        public static string GetPluginUIName(System.Reflection.Assembly plugin)
        {
            if (pluginToUIName.ContainsKey(plugin))
                return pluginToUIName[plugin];

            // Throws if the plugin has no "<AssemblyName>.GUI" type. With neither a (bool) nor a
            // parameterless constructor, defaultConstructor is null and Invoke fails.
            Type guiType = plugin.GetType(plugin.GetName().Name + ".GUI", true);
            System.Reflection.ConstructorInfo boolConstructor = guiType.GetConstructor(new System.Type[] { typeof(bool) });
            System.Reflection.ConstructorInfo defaultConstructor = guiType.GetConstructor(new System.Type[] { });
            Form gui = null;
            if (boolConstructor != null)
                gui = (Form)boolConstructor.Invoke(new object[] { true });
            else
                gui = (Form)defaultConstructor.Invoke(null);

            string s = gui.Text;
            gui.Close();
            gui = null;

            pluginToUIName[plugin] = s;

            return s;
        }

        /// <summary>
        /// The name is used as given, extension included, unlike UpdateElements, which appends
        /// ".dll".
        /// </summary>
        public static System.Reflection.Assembly GetPlugin(string name)
        {
            System.Reflection.Assembly loadedAssembly;
            System.Reflection.AssemblyName an = new System.Reflection.AssemblyName();
            an.CodeBase = HRConfig.pluginsFolder + name;
            loadedAssembly = System.Reflection.Assembly.Load(an);
            return loadedAssembly;
        }        

        /// <summary>
        /// Returns the text between the first '(' and the next ')': "Name (abc)" gives "abc", and a
        /// name with neither bracket throws.
        /// </summary>
        public static string GetINFromUI(string nameUI)
        {
            return nameUI.Split(new char[] { '(', ')' })[1];
        }

        static vallera.element_manager.HRElementFactoryImpl hrElementFactory;

        /// <summary>
        /// Caches the factory's GetInstance result on first use.
        /// </summary>
        public static vallera.element_manager.HRElementFactoryImpl GetHRElementFactory()
        {
            if (hrElementFactory == null)
                hrElementFactory = vallera.element_manager.HRElementFactoryImpl.GetInstance();
            return hrElementFactory;
        }

        public static vallera.ws_wrapper.HRSupportWrapper GetHRSupportWS()
        {
            return vallera.ws_wrapper.HRSupportWrapper.GetInstance();
        }

        public static vallera.ws_wrapper.HRElemFactoryWrapper GetHRElemFactoryWS()
        {
            return ws_wrapper.HRElemFactoryWrapper.GetInstance();
        }

        public static void StickControlInControl(Control f, Control tab)
        {
            ToolBar tb = null;
            StickControlInControl(f, tab, ref tb);
        }

        /// <summary>
        /// Children are copied out first because adding one to tab removes it from f.Controls,
        /// which would shift the indexes mid-loop. Controls of exactly type ToolBar stay in f; tb
        /// receives the last one found and is left unchanged if there is none.
        /// </summary>
        public static void StickControlInControl(Control f, Control tab, ref ToolBar tb)
        {
            Control[] childCtrls = new Control[f.Controls.Count];
            for (int i = 0; i < f.Controls.Count; i++)
                childCtrls[i] = f.Controls[i];

            for (int i = 0; i < childCtrls.Length; i++)
            {
                if (childCtrls[i].GetType() == typeof(ToolBar))
                {
                    tb = (ToolBar)childCtrls[i];
                    continue;
                }
                tab.Controls.Add(childCtrls[i]);
            }
        }
        
        /// <summary>
        /// A linear search with string ==, so the match is ordinal and case-sensitive, and a null
        /// elem matches a null entry.
        /// </summary>
        public static bool DoesListContain(string[] list, string elem)
        {
            for (int i = 0; i < list.Length; i++)
                if (list[i] == elem)
                    return true;
            return false;
        }
    }
}
