using System;

using vallera.tokeniser;
using vallera.system;


namespace css_plugin.application
{
	/// <summary>
	/// Summary description for Instance.
	/// </summary>
	public class Instance
	{
		public object o=null;
		public Type t=null;
		public bool stat=false;

		public Instance(Type tt)
		{
            t=tt;
		}

		/// <summary>
		/// A shallow copy: the new Instance refers to the same object o as the original.
		/// </summary>
		public Instance GetCopy()
		{
			Instance res = new Instance(t);
			res.stat=stat;
			res.o=o;
			return res;
		}
	}
}
