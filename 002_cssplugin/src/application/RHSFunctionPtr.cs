using vallera.tokeniser;
using FormsApp = System.Windows.Forms.Application;


namespace css_plugin.application
{
    /// <summary>
    /// Holds a function name together with the scope it is looked up in, so the function can be
    /// called later.
    /// </summary>
    public class RHSFunctionPtr
    {

        public string fName;
        public Scope fScope;

        public RHSFunctionPtr(string n, Scope s)
        {
            fName=n;
            fScope=s;
        }
    }
}
