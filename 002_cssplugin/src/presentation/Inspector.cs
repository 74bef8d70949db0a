/*
 * Browses assemblies through reflection in a form. The constructor fills the assembly list.
 * Choosing an assembly loads it and fills the type list with its type names. Choosing a type
 * writes that type's public constructors, methods, properties and fields into the details box. The
 * type handler combines the selected type name with the selected assembly name, so an assembly has
 * to be chosen before a type. Each lookup signals failure by returning null, which the handlers
 * turn into a GUI message and leave the lists as they were.
 */
using System;
using System.Windows.Forms;

using vallera.system;

using System.Reflection;
using System.Collections.Generic;

namespace css_plugin.presentation
{
    public class Inspector : Inspector_base
    {
        public Inspector()
        {
            HRTools.ConfigureGUI(this);

            // Each entry must be a name that Assembly.Load accepts, because GetTypes later loads
            // the selected text directly.
            string[] list = HRTools.GetAssemblies();

            for (int i = 0; i < list.Length; i++)
                this.assemblyList.Items.Add(list[i]);			
        }
        string[] GetPossibilities_old(string searchBase)
        {
            // Only the core library assembly, the one that holds System.String, is searched.
            Assembly[] tryThese = new Assembly[]
            {
                "".GetType().Assembly
            };

            List<string> typeList = new List<string>();
            for (int z = 0; z < tryThese.Length; z++)
            {
                Type[] types = tryThese[z].GetTypes();
                for (int i = 0; i < types.Length; i++)
                {
                    // Produces one TYPE: line per type, followed by one METHODE: line per public
                    // method in the same format GetMethods uses for its method lines.
                    typeList.Add("TYPE:" + types[i].FullName);
                    MethodInfo[] methods = types[i].GetMethods();
                    for (int m = 0; m < methods.Length; m++)
                    {
                        string temp = "METHODE: ";
                        if (methods[m].IsStatic)
                            temp += "Static ";
                        temp += methods[m].ReturnType.FullName + " ";
                        temp += methods[m].Name + "(";
                        ParameterInfo[] parameters = methods[m].GetParameters();
                        for (int p = 0; p < parameters.Length; p++)
                        {
                            temp += "(" + parameters[p].ParameterType.FullName + ")" + parameters[p].Name;
                            if (p < parameters.Length - 1)
                                temp += ",";
                        }
                        temp += ")";
                        typeList.Add(temp);
                    }
                }
            }
            return typeList.ToArray();
        }
        string[] GetTypes(string searchBase)
        {
            // Assembly.Load takes the display name picked in the list. An assembly that can't be
            // loaded, or whose types can't all be resolved, gives null, which the caller reports.
            Assembly toSearch;
            Type[] types;
            try
            {
                toSearch = Assembly.Load(searchBase);
                types = toSearch.GetTypes();
            }
            catch (Exception)
            {
                return null;
            }
            List<string> typeList = new List<string>();
            for (int i = 0; i < types.Length; i++)
            {
                // Concatenating with an empty string turns a null FullName into an empty entry.
                typeList.Add("" + types[i].FullName);
            }
            return typeList.ToArray();
        }
        string[] GetMethods(string typeStr, string assemblyStr)
        {
            List<string> typeList = new List<string>();
            // Forms an assembly-qualified name such as "A.B,MyLib". This Type.GetType overload
            // returns null instead of throwing when the type isn't found, and that null goes back
            // to the caller.
            Type type = Type.GetType(typeStr + "," + assemblyStr);
            if (type == null)
                return null;
            // Headings separate the four sections. GetConstructors, GetMethods, GetProperties and
            // GetFields called without arguments return public members only.
            typeList.Add("*** Constructors *****");
            ConstructorInfo[] constructors = type.GetConstructors();
            for (int i = 0; i < constructors.Length; i++)
            {
                string temp = "";

                // Constructor lines use the type name in place of a method name, e.g.
                // "A.B((System.Int32)x)".
                temp += typeStr + "(";
                ParameterInfo[] parameters = constructors[i].GetParameters();
                for (int p = 0; p < parameters.Length; p++)
                {
                    temp += "(" + parameters[p].ParameterType.FullName + ")" + parameters[p].Name;
                    if (p < parameters.Length - 1)
                        temp += ",";
                }
                temp += ")";

                typeList.Add(temp);
            }
            typeList.Add("***** Methods ********");
            // Includes inherited public methods and property accessors, so each public property
            // also shows up here as get_ or set_ methods.
            MethodInfo[] methods = type.GetMethods();
            for (int m = 0; m < methods.Length; m++)
            {
                string temp = "";
                if (methods[m].IsStatic)
                    temp += "Static ";
                temp += methods[m].ReturnType.FullName + " ";
                temp += methods[m].Name + "(";
                ParameterInfo[] parameters = methods[m].GetParameters();
                // A static method Foo that returns Int32 and takes s and n gives "Static
                // System.Int32 Foo((System.String)s,(System.Int32)n)". No comma follows the last
                // parameter.
                for (int p = 0; p < parameters.Length; p++)
                {
                    temp += "(" + parameters[p].ParameterType.FullName + ")" + parameters[p].Name;
                    if (p < parameters.Length - 1)
                        temp += ",";
                }
                temp += ")";
                typeList.Add(temp);
            }
            typeList.Add("**** Properties ******");
            PropertyInfo[] properties = type.GetProperties();
            for (int p = 0; p < properties.Length; p++)
            {
                string temp = "";
                // Flags come first and end at the parenthesis, so a read-only Int32 property Count
                // gives "R)System.Int32 Count".
                if (properties[p].CanRead) temp += "R";
                if (properties[p].CanWrite) temp += "W";
                temp += ")";
                temp += properties[p].PropertyType.FullName + " " + properties[p].Name;
                typeList.Add(temp);
            }
            typeList.Add("****** Fields ********");
            FieldInfo[] fields = type.GetFields();
            for (int f = 0; f < fields.Length; f++)
            {
                string temp = "";
                temp += fields[f].FieldType.FullName + " " + fields[f].Name;
                typeList.Add(temp);
            }
            return typeList.ToArray();
        }
        protected override void typeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The type name is qualified with the assembly currently selected in assemblyList.
            string[] methods = GetMethods(this.typeList.Text, this.assemblyList.Text);
            if (methods == null)
                HRLogger.GUIInfo("No methods for type " + this.typeList.Text, "Type error");
            else
            {
                // Cleared only on success, so a failed lookup leaves the previous details shown.
                this.details.Text = "";
                for (int i = 0; i < methods.Length; i++)
                    details.Text += methods[i] + HRTools.newLine;
            }
        }
        protected override void assemblyList_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] allTypes = GetTypes(assemblyList.Text);
            if (allTypes == null)
                HRLogger.GUIInfo("No types for type " + assemblyList.Text, "Type error");
            else
            {
                // Cleared only after GetTypes succeeds, so a failed load keeps the old type list.
                typeList.Items.Clear();
                // The filter is read at the moment an assembly is selected. A name is kept if it
                // contains the filter text anywhere, and case matters, so the filter "Form" keeps
                // System.Windows.Forms.Form. An empty filter keeps every name.
                for (int i = 0; i < allTypes.Length; i++)
                    if (this.typeFilter.Text != "")
                    {
                        if (allTypes[i].IndexOf(this.typeFilter.Text) != -1)
                            this.typeList.Items.Add(allTypes[i]);
                    }
                    else
                        this.typeList.Items.Add(allTypes[i]);
            }
        }
    }
}
