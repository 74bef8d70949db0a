using System;
using vallera.system;

namespace css_plugin.application
{
	/// <summary>
	/// Summary description for HRScriptExc.
	/// </summary>
	public class HRScriptExc : HRException
	{
		// Caught at eventHandler. Need token pos
		// Double function for different call sequences
		public int tp;
		/// <summary>
		/// Uses the fixed message "Exiting script" and passes false as the base's third argument,
		/// where the other message constructor passes true.
		/// </summary>
		public HRScriptExc(int t) : base("Exiting script", "Compile time error", false) 
		{
			tp = t;
		}

		public HRScriptExc(string message, int t) : base(message, "Compile time error", true) 
		{
			tp = t;
		}

		public HRScriptExc(string message, int t, bool b) : base(message, "Compile time error", b) 
		{
			tp = t;
		}
	}

    /// <summary>
    /// Thrown to carry control flow through the interpreter rather than to report errors; type
    /// names the action and value an optional result.
    /// </summary>
    public class HRScriptCtrl : Exception
    {
        public string type;
        public Object value;
        public HRScriptCtrl(string t)
        {
            type = t;
        }
        public HRScriptCtrl(string t, object v)
        {
            type = t;
            value = v;
        }
    }
}
