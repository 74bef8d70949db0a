using System;
using vallera.tokeniser;
using FormsApp = System.Windows.Forms.Application;

namespace css_plugin.application
{
	/// <summary>
	/// Summary description for Function.
	/// </summary>
	public class Function
	{
		/// <summary>
		/// Describes a script function; start is the token position where its body begins.
		/// </summary>
		public Type retType=null;
		public Type[] argTypes=null;
		public string[] argNames=null;
        public int start;
        /// <summary>
        /// True for a static function.
        /// </summary>
        public bool stat; // function static

        public Function(Type rt, Type[] ats, string[] ans, int s, bool st)
        {
            retType = rt;
            argTypes = ats;
            argNames = ans;
            start = s;
            stat = st;
        }
	}
}
