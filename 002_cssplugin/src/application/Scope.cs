using System;
using System.Collections.Generic;
using vallera.tokeniser;
using vallera.system;
using System.Reflection;

namespace css_plugin.application
{
    /// <summary>
    /// Summary description for Scope.
    /// </summary>
    public class Scope
    {
        // Used when build up function tree structure, and global scope
        // Note disabling a scope is done with the function table
        // And the scopeType field will usually be used, however
        //  parentScope, baseClass, fullName make sense. 
        public Scope parentScope = null;
        public Type baseClass = null;
        public Scope baseScope = null;
        public Object baseObject = null;
        public string scopeType = ""; // "class", "function", "scope", "object"
        public string fullName = "";
        // Instance variables
        public Dictionary<string, Instance> instances = new Dictionary<string, Instance>();
        // Member functions
        public Dictionary<string, Function> functions = new Dictionary<string, Function>();
        private Scope()
        {
        }
        public Scope(string st)
        {
            scopeType = st;
        }
        /// <summary>
        /// Creates an object scope whose parent is this class scope; the instance shares the
        /// class's function table.
        /// </summary>
        public Scope MakeInstance()
        {
            Scope res = new Scope();
            res.parentScope = this;
            res.scopeType = "object";
            res.baseClass = this.baseClass;
            res.baseScope = this.baseScope;
            // For .Net only
            if (baseClass != null)
                res.baseObject = baseClass.GetConstructor(new Type[] { }).Invoke(null);
            // A script base class replaces any .NET base object set just above.
            if (baseScope != null)
                res.baseObject = baseScope.MakeInstance();
            // Copy instances
            foreach (KeyValuePair<string, Instance> entry in instances)
            {
                string key = entry.Key; // in style of name or name_disable_because_non_stat
                // A field hidden in the class scope because it is non-static is restored under its
                // plain name in the instance.
                if (key.EndsWith("_disable_because_non_stat"))
                    key = key.Replace("_disable_because_non_stat","");
                // Non-static fields get their own copy per instance, while static fields share one
                // Instance object.
                if (!instances[entry.Key].stat)
                    res.instances[key] = entry.Value.GetCopy();
                else
                    // Keep consistent with the above behaviour, but should really be a pointer
                    res.instances[key] = entry.Value;
            }
            // Share functions
            res.functions = this.functions;
            return res;
        }
    }
}
