using System;
using vallera.tokeniser;
using vallera.system;
using css_plugin.presentation;


namespace css_plugin.application
{
    public class CSSEventHandler
    {
        int tokenPos; // Record for error reports

        CsInterpretor csInterpretor = null;
        string funcName = null;
        Scope scopeToUse = null;

        /// <summary>
        /// Throws unless the scope is a class or object scope, so handlers are tied to a class or
        /// instance.
        /// </summary>
        public CSSEventHandler(CsInterpretor csI, string fn, int tp, Scope stu)
        {
            csInterpretor = csI;
            funcName = fn;
            tokenPos = tp;
            scopeToUse = stu;
            if (scopeToUse.scopeType != "class" && scopeToUse.scopeType != "object")
                throw new HRScriptExc("Event callback should be called from other function" + tp, tp);
        }

        public void handler(object sender, EventArgs ev)
        {
            // Have to be careful here to reset things on exception
            Scope currScope = csInterpretor.currentScope;
            try
            {
                // The handler runs in the scope it was registered with, then the caller's scope is
                // put back, also when the handler fails.
                csInterpretor.currentScope = scopeToUse;
                csInterpretor.ExecuteFunction(funcName, null,
                    new Type[] { typeof(System.Object), typeof(EventArgs) },
                    new object[] { sender, ev }, tokenPos, true);
            }
            catch (HRScriptExc e)
            {
                Tokeniser tokeniser = csInterpretor.tokeniser;
                // The selection uses the position carried by the exception, not the handler's own
                // token position.
                tokeniser.GetTokenPos(e.tp, ref csInterpretor.errorTokenPos, ref csInterpretor.errorTokenLength);
                // GetCharPos returns "line;column", so element 0 is the line and element 1 the
                // column.
                int errorLine = int.Parse(tokeniser.GetCharPos(e.tp).Split(';')[0]);
                int errorCol = int.Parse(tokeniser.GetCharPos(e.tp).Split(';')[1]);
                bool b = HRLogger.GUIQuestion("Compile error at line=" + errorLine + " column=" + errorCol +
                    " (selected in editor after exit, or click cancel to avoid selection on exit).",
                    "Compile time error");
                // Cancel clears the error position, so no selection is made in the editor on exit.
                if (b == false)
                {
                    csInterpretor.errorTokenPos = -1;
                    csInterpretor.errorTokenLength = -1;
                }
            }
            finally
            {
                csInterpretor.currentScope = currScope;
            }
        }
    }  
}
