/*
 * Runs a C#-like script by tokenising its text and then walking the token list directly, with no
 * syntax tree in between. runScript passes the whole list to DecodeTokens, which tries token
 * patterns through TestTokenMatch and SingleTokenMatch and hands each match to a helper for
 * declarations, control flow, operators, object creation or calls. Script functions are kept as
 * token start positions and re-entered by ExecuteFunction, and loop and if bodies are decoded
 * again from saved positions, so the same tokens are read many times. Variables, functions and
 * script classes live in Scope objects linked through parentScope, with currentScope marking where
 * lookups start, so any helper that moves currentScope puts it back. .NET types are reached
 * through HRTools.GetType and reflection; return, break and continue travel as HRScriptCtrl
 * exceptions, and script errors as HRScriptExc carrying the token index that runScript turns into
 * an editor selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;

using vallera.system;
using vallera.tokeniser;

namespace css_plugin.application
{
	/// <summary>
	/// Interpretor bits
	/// </summary>
	
	public class CsInterpretor
	{
		/// <summary>
		/// Durations of the two phases of runScript; both are measured from the shared stamp in
		/// before, which is reset just before each phase starts.
		/// </summary>
		TimeSpan tokeniseTime = TimeSpan.Zero;
		TimeSpan decodeTokensTime = TimeSpan.Zero;
		DateTime before;
		
		/// <summary>
		/// Run report returned by GetOutput: the two timing lines and one line for each Exec call.
		/// It starts as null, which string += treats as empty, and runScript appends to it without
		/// resetting it.
		/// </summary>
		string output;
		/// <summary>
		/// Listing returned by GetInterp, one line for each token the tokeniser produced; it is
		/// built only when tokenising succeeds.
		/// </summary>
		string interp;
		
		/// <summary>
		/// Holds the token the decode loop is currently at; every step of DecodeTokens overwrites
		/// it.
		/// </summary>
		string forDebug = "";
		
		/// <summary>
		/// When set, MethodCall stores the form on which a script calls ShowDialog in pluginForm
		/// before that call runs.
		/// </summary>
		public bool pluginMode = false;
		public Form pluginForm = null;
		
		string script;
		/// <summary>
		/// Created by runScript from script; every token index carried by an HRScriptExc refers to
		/// this tokeniser's list.
		/// </summary>
		public Tokeniser tokeniser;

		/// <summary>
		/// lastIfTrue and elseAllowed carry an if chain across separate steps of DecodeTokens: the
		/// if step records whether a branch ran and whether an else follows, and the next else or
		/// else-if step reads them. They are instance fields, so an if nested in a body also
		/// updates them.
		/// </summary>
		bool lastIfTrue = false;
		bool elseAllowed = false;
		
		/// <summary>
		/// Token index and length for the editor to select, or -1 when there is nothing to select;
		/// filled by runScript when decoding fails.
		/// </summary>
		public int errorTokenPos = -1;
		public int errorTokenLength = -1;
		
		/// <summary>
		/// Namespace, class, block, loop, catch and function scopes in the order they were opened.
		/// Namespace and class scopes carry a full name and stay for the whole run so GetScopeType
		/// can find them; the others are removed when they close. Name lookups start at
		/// currentScope and walk up parentScope.
		/// </summary>
		List<Scope> scopes = new List<Scope>();
		public Scope currentScope = null;
	
	    /// <summary>
	    /// Only keeps the source text; tokenising and running wait for runScript.
	    /// </summary>
	    public CsInterpretor(string s)
	    {
	    	script = s;
	    }
	    
		/// <summary>
		/// Tokenises the script, lists the tokens into interp, then decodes from the first token,
		/// which is what runs the script, and writes the time each phase took to output. A
		/// tokenising failure is only reported; a script error is shown with its line and column
		/// and also sets the error token position unless the user cancels the selection.
		/// </summary>
		public void runScript()
		{
			// A new tokeniser on each run, so error positions refer to this run's tokens.
			tokeniser = new Tokeniser(script); 
			
			before = DateTime.Now;
			if(!tokeniser.Tokenise())
				HRLogger.GUIInfo("Script tokenising exited with errors", "Script error");
			else
			{
				tokeniseTime = DateTime.Now - before;
				
				interp += "Tokeniser found:" + HRTools.newLine;
				
				for(int i = 0; i < tokeniser.GetNbTokens(); i++)
					interp += "token \"" + tokeniser.GetTokenAt(i) + "\"" + HRTools.newLine;
				
				// Start of the token list; DecodeTokens moves j forward by ref as it consumes
				// tokens.
				int j = 0;
					
				before = DateTime.Now;
				
				// Using directives found by the script go into the shared HRTools.usings, so any
				// left from an earlier run are cleared before decoding starts.
				HRTools.usings.Clear();
				try
				{
					// endToken -1 ends decoding when the first top-level block closes.
					// highestLevel makes this call show any .NET exception that escapes the script
					// and turn it into an HRScriptExc, which the catch below then handles like any
					// script error.
					DecodeTokens(ref j, -1,true);
				}
				catch(HRScriptExc hre)
				{
					// Fills errorTokenPos and errorTokenLength from the token index the exception
					// carries.
					tokeniser.GetTokenPos(hre.tp, ref errorTokenPos, ref errorTokenLength);
					
					// GetCharPos gives the position as text in the form line;column, split here
					// into its two numbers; the same text is appended to the error messages built
					// elsewhere in this class.
					int line = int.Parse(tokeniser.GetCharPos(hre.tp).Split(';')[0]);
					int col = int.Parse(tokeniser.GetCharPos(hre.tp).Split(';')[1]);
					bool selectError = HRLogger.GUIQuestion("Compile error at line=" + line + " column=" + col + " (selected in editor, or click cancel to avoid selection).", "Compile time error");
					// Answering cancel clears the selection, so the editor selects nothing.
					if(!selectError)
					{
						errorTokenPos = -1;
						errorTokenLength = -1;
					}
					return;
				}
				decodeTokensTime = DateTime.Now - before;
					
				// Whole seconds and three-digit milliseconds are joined with a comma. For example,
				// 1.05 s prints as "1,050" and 61 s as "61,000".
				output += "tokeniseTime " + (int)tokeniseTime.TotalSeconds + "," + tokeniseTime.Milliseconds.ToString("000") + HRTools.newLine;
				output += "decodeTokensTime " + (int)decodeTokensTime.TotalSeconds + "," + decodeTokensTime.Milliseconds.ToString("000") + HRTools.newLine;
			}
		}
		
		/// <summary>
		/// Resolves a dotted name such as form.button1 to the object at its end. The first segment
		/// must be a script variable; each later segment is looked up in the object reached so far:
		/// in a script object it is one of its variables or, when the object has a .NET base class
		/// or a script base class, a property of or a variable in its baseObject; on any other
		/// object it is a public property read by reflection.
		/// </summary>
		private object GetEndObject(string name, int tp)
		{
			object ret = null;
			
			string[] names = name.Split('.');
			if(ExistsInstance(names[0]))
			{
				ret = GetInstance(names[0]);
				for(int i = 1; i < names.Length; i++)
				{
					Type t = ret.GetType();
					
					if(t == typeof(Scope))
					{
						Scope s = (Scope)ret;
						if(s.instances.ContainsKey(names[i]))
							ret = s.instances[names[i]].o;
						else if(s.scopeType == "object" && s.baseClass != null)
						{						
							t = s.baseObject.GetType();
							System.Reflection.PropertyInfo pif = t.GetProperty(names[i]);
							ret = pif.GetValue(s.baseObject, null);			
						}
						else if(s.scopeType == "object" && s.baseScope != null)
						{
							t = s.baseObject.GetType();
							ret = ((Scope)s.baseObject).instances[names[i]].o;
						}
					}
					else
					{
						System.Reflection.PropertyInfo pif = t.GetProperty(names[i]);
						ret = pif.GetValue(ret, null);
					}
				}
			}
			else
				throw new HRScriptExc("LHS '" + name + "' must be an instance " + tokeniser.GetCharPos(tp), tp);
			
			return ret;
		}		
		
		/// <summary>
		/// Resolves a dotted name segment by segment exactly as GetEndObject does, throwing at tp
		/// when the first segment is not a variable in scope.
		/// </summary>
		private object GetEndObjectFull(string name, int tp)
		{
			object ret = null;
			
			string[] names = name.Split('.');
			if(ExistsInstance(names[0]))
			{
				ret = GetInstance(names[0]);
				for(int i = 1; i < names.Length; i++)
				{
					Type t = ret.GetType();
					
					if(t == typeof(Scope))
					{
						Scope s = (Scope)ret;
						if(s.instances.ContainsKey(names[i]))
							ret = s.instances[names[i]].o;
						else if(s.scopeType == "object" && s.baseClass != null)
						{						
							t = s.baseObject.GetType();
							System.Reflection.PropertyInfo pif = t.GetProperty(names[i]);
							ret = pif.GetValue(s.baseObject, null);			
						}
						else if(s.scopeType == "object" && s.baseScope != null)
						{
							t = s.baseObject.GetType();
							ret = ((Scope)s.baseObject).instances[names[i]].o;
						}
					}
					else
					{
						System.Reflection.PropertyInfo pif = t.GetProperty(names[i]);
						ret = pif.GetValue(ret, null);
					}
				}
			}
			else
				throw new HRScriptExc("LHS '" + name + "' must be an instance " + tokeniser.GetCharPos(tp), tp);
			
			return ret;
		}
		
		/// <summary>
		/// Reads a call's argument list with i on its "(": each argument is decoded as an
		/// expression up to the "," or ")" that ends it, and its value and runtime type go into
		/// vals and types, with null as the type of a null value so TypesForNullArgs can choose
		/// later. On return i is just past the closing ")". Example: (1, "a") adds Int32 and
		/// String.
		/// </summary>
		private void GetFunctionCallParams(ref int i, List<Type> types, List<object> vals)
		{
			int i0 = i;
			if(tokeniser.GetTokenAt(i0) != "(")
				throw new HRScriptExc("Missing '(' for function call at " + tokeniser.GetCharPos(i0), i0);
			else
				i++;
			if(tokeniser.GetTokenAt(i) == ")")
				i++;
			else while(true)
			{
				object o = DecodeTokens(ref i, -2);
				if(o != null)
					types.Add(o.GetType());
				else
					types.Add(null);
				vals.Add(o);
				// Steps past the "," or ")" the expression stopped on; the token just passed tells
				// whether the list has ended.
				i++;
				if(tokeniser.GetTokenAt(i-1) == ")")
					return;
			}
		}
		
		/// <summary>
		/// Reads an array initialiser with "{" at i and "}" at end by borrowing
		/// GetFunctionCallParams: the braces are swapped for parentheses so the argument reader
		/// accepts the opening token and each element stops at the closing one.
		/// </summary>
		private void GetArrayInitParams(ref int i, int end, List<Type> types, List<object> vals)
		{
			if(tokeniser.GetTokenAt(i) != "{" || tokeniser.GetTokenAt(end) != "}")
				throw new HRScriptExc("Missing '{' or '}' for array init at " + tokeniser.GetCharPos(i), i);
			
			tokeniser.SetTokenAt(i, "(");
			tokeniser.SetTokenAt(end, ")");
			
			int i0 = i;
			GetFunctionCallParams(ref i, types, vals);
			
			// The braces are put back because the same tokens are decoded again whenever a loop or
			// function runs this code a second time.
			tokeniser.SetTokenAt(i0, "{");
			tokeniser.SetTokenAt(end, "}");
		}
		
		/// <summary>
		/// Reads a declaration's parameter list with i on its "(", expecting each parameter to fill
		/// exactly four tokens: the type, a space token, the name, and the "," or ")" after it. A
		/// type naming a script class is recorded as Scope, since script objects are Scope
		/// instances. Example: (int a) adds the type HRTools.GetType gives for int and the name a,
		/// and leaves i past the ")".
		/// </summary>
		private void GetFunctionDeclParams(ref int i, List<Type> types, List<string> names)
		{
			int i0 = i;
			if(tokeniser.GetTokenAt(i0) != "(")
				throw new HRScriptExc("Missing '(' for function call at " + tokeniser.GetCharPos(i0), i0);
			else
				i++;
			if(tokeniser.GetTokenAt(i) == ")")
				i++;
			else while(true)
			{
				string typeName = tokeniser.GetTokenAt(i);
				string n = tokeniser.GetTokenAt(i+2);
				if(GetScopeType(typeName) != null)
					types.Add(typeof(Scope));
				else
					types.Add(HRTools.GetType(typeName));
				names.Add(n);

				i+=4;
				if(tokeniser.GetTokenAt(i-1) == ")")
					return;
			}
		}
		
		/// <summary>
		/// Decodes without the top-level error report; used by every nested decode.
		/// </summary>
		private object DecodeTokens(ref int i, int endToken)
		{
			return DecodeTokens(ref i, endToken,false);
		}
		
		//  -1 means stop at "}" but it is consumed
		//  -2 means expression so must stop at next token
		//   n means stop at n and don't consume it
		private object DecodeTokens(ref int i, int endToken, bool highestLevel)
		{		
			int i0 = i;
			// The block scopes that this call opens are closed again when a runtime exception or
			// a control signal leaves it before their "}".
			int nbScopes = scopes.Count;
			Scope scope0 = currentScope;
			
			try
			{
			// ret is the value of the expression decoded so far; operator steps take it as their
			// left operand and replace it with their result, and it is what the call returns.
			object ret = null;
			// scopeLevel counts braces opened in this call, namespace and class bodies included;
			// parenLevel counts "(" and "[" not taken by another pattern. Together they decide
			// when a "}", ")" or "]" ends this call.
			int scopeLevel = 0;
			int parenLevel = 0;
			
			while(i < tokeniser.GetNbTokens())
			{
				// i0 marks the start of the statement now being decoded; it is the position
				// reported when a .NET exception is turned into a script error.
				i0 = i;
				// Set by a successful TestTokenMatch to the index just past the matched pattern;
				// steps that skip a whole construct jump there.
				int matchEnd = -1;
				
				// Reaching the explicit stop index ends the call without consuming that token.
				if(i == endToken)
					break;
				
				forDebug = tokeniser.GetTokenAt(i);
				
				// Exec("cmd", "args"); spans eleven tokens with each string bare between its two
				// quote tokens; moving ten leaves i on the ";", which the separator step then
				// consumes.
				if(tokeniser.GetTokenAt(i) == "Exec" && TestTokenMatch(i,endToken,new string[]{"*","(","\"","*","\"",",","\"","*","\"",")",";"}, ref matchEnd))
				{
					Exec(tokeniser.GetTokenAt(i+3),tokeniser.GetTokenAt(i+7));
					i += 10;
				}
				else if( (tokeniser.GetTokenAt(i) == "public" && tokeniser.GetTokenAt(i+1) == " ") ||
				         (tokeniser.GetTokenAt(i) == "private" && tokeniser.GetTokenAt(i+1) == " ") ||
				         (tokeniser.GetTokenAt(i) == "protected" && tokeniser.GetTokenAt(i+1) == " ") ||
				         (tokeniser.GetTokenAt(i) == "virtual" && tokeniser.GetTokenAt(i+1) == " ") ||
				         (tokeniser.GetTokenAt(i) == "override" && tokeniser.GetTokenAt(i+1) == " "))
				{
					// The modifier and its space token are passed over, so the declaration after
					// them decodes exactly as it would without them.
					i+=2;
					//ignoring for now
				}
				else if(TestTokenMatch(i,endToken,new string[]{"/*","*","*/"}, ref matchEnd))
				{
					// Comments and region markers are matched as three tokens, the marker, one
					// token holding the text and a closing token, and skipped whole.
					i+=3;
					//ignoring for now
				}
				else if(TestTokenMatch(i,endToken,new string[]{"//","*","//"}, ref matchEnd))
				{
					i+=3;
					//ignoring for now
				}
				else if(TestTokenMatch(i,endToken,new string[]{"#region","*","#region"}, ref matchEnd))
				{
					i+=3;
					//ignoring for now
				}
				else if(TestTokenMatch(i,endToken,new string[]{"#endregion","*","#endregion"}, ref matchEnd))
				{
					i+=3;
					//ignoring for now
				}
				else if(TestTokenMatch(i,endToken,new string[]{"using","*",";"}, ref matchEnd))
				{
					// using Name; adds Name to HRTools.usings.
					string usng = tokeniser.GetTokenAt(i+1);
					HRTools.usings.Add(usng);
					i += 3;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"namespace","*","{"}, ref matchEnd))
				{
					// Namespaces and classes open named scopes whose fullName is the dotted path
					// from the outermost one, so class C inside namespace N is N.C; these stay in
					// scopes after their "}" so GetScopeType can find them.
					string nspace = tokeniser.GetTokenAt(i+1);
					i+=2;
					
					// increment scope level
                    scopeLevel++;

					// Steps past the "{"; its closing "}" is handled by the "}" step like any
					// block's.
					i += 1;
					
					scopes.Add(new Scope("namespace"));
					scopes[scopes.Count-1].parentScope = currentScope;
					if(currentScope != null)
						scopes[scopes.Count-1].fullName = currentScope.fullName + "." + nspace;
					else
						scopes[scopes.Count-1].fullName = nspace;
					currentScope = scopes[scopes.Count-1];
				}
				else if(TestTokenMatch(i,endToken,new string[]{"class"," ","*",":","*","{"}, ref matchEnd))
				{
					string name = tokeniser.GetTokenAt(i+2);
					string baseName = tokeniser.GetTokenAt(i+4);
					i+=5;
					
					// increment scope level
                    scopeLevel++;

					i += 1;
					
					scopes.Add(new Scope("class"));
					scopes[scopes.Count-1].parentScope = currentScope;
					// A base that names a script class is kept as baseScope; any other name is
					// looked up as a .NET type and kept as baseClass.
					if(GetScopeType(baseName) != null)
						scopes[scopes.Count-1].baseScope = GetScopeType(baseName);
					else
						scopes[scopes.Count-1].baseClass = HRTools.GetType(baseName);
					if(currentScope != null)
						scopes[scopes.Count-1].fullName = currentScope.fullName + "." + name;
					else
						scopes[scopes.Count-1].fullName = name;
					currentScope = scopes[scopes.Count-1];
				}
				else if(TestTokenMatch(i,endToken,new string[]{"class"," ","*","{"}, ref matchEnd))
				{
					string name = tokeniser.GetTokenAt(i+2);
					i+=3;
					
					// increment scope level
                    scopeLevel++;

					i += 1;
					
					scopes.Add(new Scope("class"));
					scopes[scopes.Count-1].parentScope = currentScope;
					if(currentScope != null)
						scopes[scopes.Count-1].fullName = currentScope.fullName + "." + name;
					else
						scopes[scopes.Count-1].fullName = name;
					currentScope = scopes[scopes.Count-1];
				}
				else if(TestTokenMatch(i,endToken,new string[]{"try","{","**","}"}, ref matchEnd))
				{
					// matchEnd is just past the try block's "}", where the catch clauses must
					// start.
					ExecuteTryBlock(ref i, matchEnd, endToken);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"throw"," ","**",";"}, ref matchEnd))
				{					
					// Skips "throw" and its space. The value is raised as the .NET exception it
					// is, so it leaves through the general catch at the end of this method and can
					// be caught by a script try or, at the top level, reported as a script error.
					i += 2;
					object o = DecodeTokens(ref i, -2);
					Type exType = typeof(Exception);
					if( exType.IsAssignableFrom(o.GetType()) )
						throw (Exception)o;
					else
						throw new HRScriptExc("Only types derived from System.exception can be thrown at " + tokeniser.GetCharPos(i), i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"return",";"}, ref matchEnd))
				{					
					// return, break and continue leave by throwing HRScriptCtrl, which ForLoop,
					// WhileLoop and ExecuteFunction catch.
					throw new HRScriptCtrl("return_void", null);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"return"," ","**",";"}, ref matchEnd))
				{					
					i += 2;
					// The value after return is decoded up to its ";" and carried in the
					// HRScriptCtrl for ExecuteFunction to check against the return type.
					ret = DecodeTokens(ref i, -2);
					throw new HRScriptCtrl("return", ret);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"break",";"}, ref matchEnd))
				{
					throw new HRScriptCtrl("break");
				}
				else if(TestTokenMatch(i,endToken,new string[]{"continue",";"}, ref matchEnd))
				{
					throw new HRScriptCtrl("continue");
				}
				else if(TestTokenMatch(i,endToken,new string[]{"(","*",")","**","EndExpression"}, ref matchEnd))
				{
					// A cast: one name in parentheses, then the rest of the expression up to its
					// end, which is decoded first and converted as a single value.
					// Convert.ChangeType rounds a double to the nearest integer with halves going
					// to even, so converting 2.7 to Int32 gives 3 and 2.5 gives 2.
					string cast = tokeniser.GetTokenAt(i+1);
					Type t;
					if(GetScopeType(cast) != null)
						t = typeof(Scope);
					else
						t = HRTools.GetType(cast);
					i += 3;
					object res = DecodeTokens(ref i, -2);
					ret = Convert.ChangeType(res, t, NumberFormatInfo.InvariantInfo);
				}else if(TestTokenMatch(i,endToken,new string[]{"while","(","**",")","**",";"}, ref matchEnd))
				{
					// The first pattern accepts a body in braces or a single statement, since both
					// hold a ";" after the ")". This second pattern matches only the braced form
					// and moves matchEnd past its "}"; when it fails, matchEnd keeps the first
					// match, just past the single statement's ";". for, if, else if and else use
					// the same two-step match.
					TestTokenMatch(i,endToken,new string[]{"while","(","**",")","{","**","}"}, ref matchEnd);
					WhileLoop(ref i, ref matchEnd);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"for","(","**",";","**",";","**",")","**",";"}, ref matchEnd))
				{
					TestTokenMatch(i,endToken,new string[]{"for","(","**",";","**",";","**",")","{","**","}"}, ref matchEnd);
					ForLoop(ref i, ref matchEnd, endToken);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"if","(","**",")","**",";"}, ref matchEnd))
				{
					TestTokenMatch(i,endToken,new string[]{"if","(","**",")","{","**","}"}, ref matchEnd);
					// IfCondition runs the body only when the condition holds and leaves i past
					// the whole if; elseAllowed then records whether an else or else-if follows
					// directly.
					lastIfTrue = IfCondition(ref i, ref matchEnd, endToken);
					elseAllowed = false;
					if(tokeniser.GetTokenAt(i) == "else")
						elseAllowed = true;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"else"," ","if","(","**",")","**",";"}, ref matchEnd))
				{
					// An else or else-if is accepted only when elseAllowed was set by the if or
					// else-if just before it.
					if(!elseAllowed)
						if(tokeniser.GetTokenAt(i) != "{")
							throw new HRScriptExc("No if matching else at " + tokeniser.GetCharPos(i), i);
					
					TestTokenMatch(i,endToken,new string[]{"else"," ","if","(","**",")","{","**","}"}, ref matchEnd);
					// Once any branch of the chain has run, lastIfTrue stays true, so each later
					// else-if and else is skipped whole. Example: in if(a){} else if(b){} else {}
					// with a true, both later parts jump straight to their matchEnd.
					if(lastIfTrue)
						i = matchEnd;
					else
					{
						// Skips "else" and its space so that IfCondition finds "if" at i.
						i += 2;		
						// Set after the body, so that an if nested in it does not decide a
						// following else.
						lastIfTrue = IfCondition(ref i, ref matchEnd, endToken);
					}
					
					elseAllowed = false;
					if(tokeniser.GetTokenAt(i) == "else")
						elseAllowed = true;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"else","**",";"}, ref matchEnd))
				{					
					if(!elseAllowed)
						if(tokeniser.GetTokenAt(i) != "{")
							throw new HRScriptExc("No if matching else at " + tokeniser.GetCharPos(i), i);
					
					TestTokenMatch(i,endToken,new string[]{"else","{","**","}"}, ref matchEnd);
					if(lastIfTrue)
						i = matchEnd;
					else
					{
						// Skips "else". A braced body is decoded as a block; otherwise one more
						// token, the space, is skipped and the single statement is decoded up to
						// its ";", which the next step consumes.
						i += 1;
						if(tokeniser.GetTokenAt(i) == "{")
						{
							if(tokeniser.GetTokenAt(i) != "{")
								throw new HRScriptExc("Missing '{' at " + tokeniser.GetCharPos(i), i);
							DecodeTokens(ref i, -1);
						}
						else
						{
							i += 1;		
							DecodeTokens(ref i, -2);
						}
					}
					
					elseAllowed = false;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"[","**","]"}, ref matchEnd) && ret != null)
				{
					i += 1;
					
					object index = DecodeTokens(ref i, -2);
					
					ret = IndexorOp(ret,index,i);
					
					
					i = matchEnd;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","(","**",")","{","**","}"}, ref matchEnd))
				{
					// A name, parameters and a braced body with no type before them declare a
					// function with a null return type, as a constructor is: it is registered with
					// its body start and skipped, and runs only when called.
					Type retType = null;
					string name = tokeniser.GetTokenAt(i);
					i += 1;
					List<Type> types = new List<Type>();
					List<string> names = new List<string>();
					GetFunctionDeclParams(ref i, types, names);
					CreateFunction(name, retType, types.ToArray(), names.ToArray(), i, false);
					i = matchEnd;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","=","**",";"}, ref matchEnd) &&
				        tokeniser.GetTokenAt(i) != "]")
				{
					// name = expression; is matched only as a whole statement ending in ";". i
					// moves past the name and "=", and EqualOp stores the decoded value and gives
					// it back as ret.
					string op = tokeniser.GetTokenAt(i);
					i += 2;
					object val = DecodeTokens(ref i, -2);
					ret = EqualOp(op, val, i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","[","**","]","=","**",";"}, ref matchEnd))
				{
					// For a[2] = 7; the index is decoded from the token after "[" up to the "]",
					// two tokens ("]" and "=") are skipped, and the value is decoded up to the
					// ";". The index must be a boxed int for the cast to succeed.
					string op = tokeniser.GetTokenAt(i);
					i += 2;
					object ind = DecodeTokens(ref i, -2);
					i += 2;
					object val = DecodeTokens(ref i, -2);
					ret = EqualOpIndexor(op, val, (int)ind, i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","AssignementOp","**","EndExpression"}, ref matchEnd))
				{
					string op = tokeniser.GetTokenAt(i+1);
					string lhs = tokeniser.GetTokenAt(i);
					
					// The target alone is decoded for its current value, with the operator's index
					// as the stop, then the right side is decoded and AssignementOp combines and
					// stores. Example: with x at 5, x -= 2 reads 5 and 2 and stores and returns 3.
					object lhsVal = DecodeTokens(ref i, i+1);
					
					i += 1;
					object rhsVal = DecodeTokens(ref i, -2);
					ret = AssignementOp(lhs, lhsVal, rhsVal, i, op);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","[","**","]","AssignementOp","**","EndExpression"}, ref matchEnd))
				{
					throw new HRScriptExc("Indexed assignement operator isn't yet supported at " + tokeniser.GetCharPos(i), i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"ArithmeticOp","**","EndExpression"}, ref matchEnd))
				{
					// A binary operator takes ret as its left operand and decodes its right
					// operand up to the end of the expression. Example: in (a + b) * c the + step
					// decodes b and stops at ")", the ")" closes the bracket, and the * step then
					// multiplies the sum by c. With ret still null the operator is unary: -5 gives
					// -5.
					string op = tokeniser.GetTokenAt(i);
					object val = ret;
					
					i += 1;
					object val2 = DecodeTokens(ref i, -2);
					ret = ArithmeticOp(val, val2, i, op);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"ShiftOp","**","EndExpression"}, ref matchEnd))
				{
					string op = tokeniser.GetTokenAt(i);
					object val = ret;
					
					i += 1;
					object val2 = DecodeTokens(ref i, -2);
					ret = ShiftOp(val, val2, i, op);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"RelationalOp","**","EndExpression"}, ref matchEnd))
				{
					string op = tokeniser.GetTokenAt(i);
					object val = ret;
					
					i += 1;
					object val2 = DecodeTokens(ref i, -2);
					ret = RelationalOp(val, val2, i, op);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"LogicalOp","**","EndExpression"}, ref matchEnd))
				{
					// ! and ~ with nothing decoded before them reach LogicalOp with a null left
					// operand.
					string op = tokeniser.GetTokenAt(i);
					object val = ret;
					
					i += 1;
					object val2 = DecodeTokens(ref i, -2);
					ret = LogicalOp(val, val2, i, op);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","IncrementOp","EndExpression"}, ref matchEnd))
				{
					// Both increment forms take only a plain variable name; IncrementOp gives the
					// old value for x++ and the new one for ++x, and i moves past both tokens.
					string valName = tokeniser.GetTokenAt(i);
					string op = tokeniser.GetTokenAt(i+1);
					ret = IncrementOp(valName, i, op, "post");
					i += 2;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"IncrementOp","*","EndExpression"}, ref matchEnd))
				{
					string valName = tokeniser.GetTokenAt(i+1);
					string op = tokeniser.GetTokenAt(i+0);
					ret = IncrementOp(valName, i, op, "pre");
					i += 2;					
				}
				else if(TestTokenMatch(i,endToken,new string[]{"static"," ","*"," ","*","(","**",")","{","**","}"}, ref matchEnd))
				{
					// A static method is registered like any function; one named Main is also run
					// at once, in a new class_function scope under the class scope, and that is
					// what executes the script. Main therefore sees only functions and variables
					// declared before it in the token list.
					Type retType = HRTools.GetType(tokeniser.GetTokenAt(i+2));
					string name = tokeniser.GetTokenAt(i+4);
					
					i += 5;
					List<Type> types = new List<Type>();
					List<string> names = new List<string>();
					GetFunctionDeclParams(ref i, types, names);
					CreateFunction(name, retType, types.ToArray(), names.ToArray(), i, true);
					if(name == "Main")
					{
						scopes.Add(new Scope("class_function"));
						scopes[scopes.Count-1].parentScope = currentScope;
						Scope s = currentScope;
						currentScope = scopes[scopes.Count-1];
						
						DecodeTokens(ref i, -1);
						
						currentScope = s;
						scopes.RemoveAt(scopes.Count-1);				        
					}
					i = matchEnd;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*"," ","*","(","**",")","{","**","}"}, ref matchEnd))
				{
					// Typed non-static methods are registered and skipped; a non-static Main is
					// refused.
					Type retType = HRTools. GetType(tokeniser.GetTokenAt(i));
					string name = tokeniser.GetTokenAt(i+2);
					
					i += 3;
					List<Type> types = new List<Type>();
					List<string> names = new List<string>();
					GetFunctionDeclParams(ref i, types, names);
					CreateFunction(name, retType, types.ToArray(), names.ToArray(), i, false);
					if(name == "Main")
					{
						throw new HRScriptExc("Main must be declared static at " + tokeniser.GetCharPos(i), i);
					}
					i = matchEnd;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"static"," ","*"," ","*",";="}, ref matchEnd))
				{
					// Variable declarations, static or not: plain, array (T[] name) or
					// one-argument generic (G<T> name). The variable is created in the current
					// scope; if "=" follows, i steps back onto the name so the next step decodes
					// name = value; as an assignment. Example: int x = 5; moves i to "=", back to
					// x, and then EqualOp stores 5.
					string type = tokeniser.GetTokenAt(i+2);
					string name = tokeniser.GetTokenAt(i+4);
					CreateInstance(name, type, i, true);
					i += 5;
					if(tokeniser.GetTokenAt(i) == "=")
						i -= 1;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*"," ","*",";="}, ref matchEnd))
				{
					string type = tokeniser.GetTokenAt(i+0);
					string name = tokeniser.GetTokenAt(i+2);
					CreateInstance(name, type, i, false);
					// Without an initialiser i rests on the ";", which the separator step
					// consumes.
					i += 3;
					if(tokeniser.GetTokenAt(i) == "=")
						i -= 1;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"static"," ","*","[","]","*",";="}, ref matchEnd))
				{
					string type = tokeniser.GetTokenAt(i+2);
					string name = tokeniser.GetTokenAt(i+5);
					// The array form gives CreateInstance the type name T[] to resolve.
					CreateInstance(name, type+"[]", i, true);
					i += 6;
					if(tokeniser.GetTokenAt(i) == "=")
						i -= 1;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","[","]","*",";="}, ref matchEnd))
				{
					string type = tokeniser.GetTokenAt(i);
					string name = tokeniser.GetTokenAt(i+3);
					CreateInstance(name, type+"[]", i, false);
					i += 4;
					if(tokeniser.GetTokenAt(i) == "=")
						i -= 1;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"static"," ","*","<","*",">","*",";="}, ref matchEnd))
				{
					string generic = tokeniser.GetTokenAt(i+2);
					string typeOpt = tokeniser.GetTokenAt(i+4);
					string name =  tokeniser.GetTokenAt(i+6);
					// CreateInstanceGeneric resolves G<T> with its single type argument.
					CreateInstanceGeneric(name, generic, typeOpt, i, true);
					i += 7;
					if(tokeniser.GetTokenAt(i) == "=")
						i -= 1;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","<","*",">","*",";="}, ref matchEnd))
				{
					string generic = tokeniser.GetTokenAt(i+0);
					string typeOpt = tokeniser.GetTokenAt(i+2);
					string name = tokeniser.GetTokenAt(i+4);	
					CreateInstanceGeneric(name, generic, typeOpt, i, false);
					i += 5;
					if(tokeniser.GetTokenAt(i) == "=")
						i -= 1;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"new"," ","*","(","**",")","EndExpression"}, ref matchEnd))
				{
					// new T(args): i moves onto the "(", the arguments are read, and
					// ConstructorCall builds a script object or a .NET object.
					string type = tokeniser.GetTokenAt(i+2);
					List<Type> types = new List<Type>();
					List<object> vals = new List<object>();
					i += 3;
					GetFunctionCallParams(ref i, types, vals);
					ret = ConstructorCall(type,types.ToArray(),vals.ToArray(),i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"new"," ","*","[","**","]","EndExpression"}, ref matchEnd))
				{
					string type = tokeniser.GetTokenAt(i+2);
					i += 4;
					// new T[n]: the size is decoded up to the "]" and must be a boxed int.
					object size = DecodeTokens(ref i, -2);
					ret = ConstructorCallArray(type,(int)size,i);

				}
				else if(TestTokenMatch(i,endToken,new string[]{"new"," ","*","[","]","{","**","}","EndExpression"}, ref matchEnd))
				{
					string type = tokeniser.GetTokenAt(i+2);
					// new T[]{a, b}: i lands on "{", and matchEnd - 2 is the "}" because matchEnd
					// lies just past the token that ends the expression. The array is sized by the
					// number of values read and filled in order.
					i += 5;
					List<Type> types = new List<Type>();
					List<object> vals = new List<object>();
					GetArrayInitParams(ref i, matchEnd-2, types, vals);
					ret = ConstructorCallArray(type, types.Count, i);
					for(int c = 0; c < types.Count; c++)
						((Array)ret).SetValue(vals[c], c);

				}
				else if(TestTokenMatch(i,endToken,new string[]{"new"," ","*","[","**","]","{","**","}","EndExpression"}, ref matchEnd))
				{
					string type = tokeniser.GetTokenAt(i+2);
					i += 4;
					object size = DecodeTokens(ref i, -2);
					// Steps over the "]" after the size to reach the "{"; the number of values
					// must then equal the size.
					i += 1;
					List<Type> types = new List<Type>();
					List<object> vals = new List<object>();
					GetArrayInitParams(ref i, matchEnd-2, types, vals);
					if(types.Count != (int)size)
						throw new HRScriptExc("Number of initialisers doesn't match array size at " + tokeniser.GetCharPos(i), i);
					ret = ConstructorCallArray(type, types.Count, i);
					for(int c = 0; c < types.Count; c++)
						((Array)ret).SetValue(vals[c], c);

				}
				else if(TestTokenMatch(i,endToken,new string[]{"new"," ","*","<","*",">","(","**",")","EndExpression"}, ref matchEnd))
				{
					string gen = tokeniser.GetTokenAt(i+2);
					string type = tokeniser.GetTokenAt(i+4);
					List<Type> types = new List<Type>();
					List<object> vals = new List<object>();
					// Moves from new over the space, G, <, T and > to the "(".
					i += 6;
					GetFunctionCallParams(ref i, types, vals);
					ret = ConstructorCallGeneric(gen,type,types.ToArray(),vals.ToArray(),i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*","(","**",")","EndExpression"}, ref matchEnd))
				{					
					// A name without a dot calls a script function of the enclosing class or
					// object and is allowed only from inside a function. currentScope is moved up
					// to that class or object scope, which ExecuteFunction requires, and restored
					// after.
					if(tokeniser.GetTokenAt(i).IndexOf('.') < 0)
					{
						string typeName = tokeniser.GetTokenAt(i);
						List<Type> types = new List<Type>();
						List<object> vals = new List<object>();
						i += 1;
						GetFunctionCallParams(ref i, types, vals);
						matchEnd = i;
						if(currentScope.scopeType != "class_function" && currentScope.scopeType != "object_function")
							throw new HRScriptExc("Function should be called from other function" + tokeniser.GetCharPos(i), i);
			
						Scope saveCurrentScope = currentScope;
						while(currentScope.scopeType != "class" && currentScope.scopeType != "object")
							currentScope = currentScope.parentScope;
						ret = ExecuteFunction(typeName, null, types.ToArray(), vals.ToArray(), i, false);
						currentScope = saveCurrentScope;
						i = matchEnd;
					}
					else
					{
						// beforeLast is the first segment, typeName everything before the last dot
						// and methName the rest: a.b.Run gives a, a.b and Run. typeName is tried
						// as a .NET type (static call), then as a script class (its static
						// function), then the first segment as a variable holding a script object
						// or a .NET object.
						string beforeLast = tokeniser.GetTokenAt(i).Substring(0,tokeniser.GetTokenAt(i).IndexOf('.'));
						string typeName = tokeniser.GetTokenAt(i).Substring(0,tokeniser.GetTokenAt(i).LastIndexOf('.'));
						string methName = tokeniser.GetTokenAt(i).Substring(tokeniser.GetTokenAt(i).LastIndexOf('.')+1);
						List<Type> types = new List<Type>();
						List<object> vals = new List<object>();
						i += 1;
						GetFunctionCallParams(ref i, types, vals);
						if(HRTools.GetType(typeName) != null)
						{
							ret = MethodCall(typeName, methName, types.ToArray(), vals.ToArray(), true, i0);
						}
						else if(GetScopeType(typeName) != null)
						{
							matchEnd = i;
							
							Scope saveCurrentScope = currentScope;
							currentScope = GetScopeType(typeName);
							ret = ExecuteFunction(methName, typeName, types.ToArray(), vals.ToArray(), i, false);
							currentScope = saveCurrentScope;
							i = matchEnd;
						}
						else if(ExistsInstance(beforeLast))
						{
							if(GetInstance(beforeLast) == null)
								throw new HRScriptExc("Instance '" + typeName + "' is null at " + tokeniser.GetCharPos(i), i);
							if(GetInstance(beforeLast).GetType() == typeof(Scope))
							{
								matchEnd = i;
								
								Scope s = currentScope;
								currentScope = (Scope)GetInstance(beforeLast);
								
								// When the call switches to another script object, the path is
								// rewritten to start at this, so lookups by typeName inside
								// ExecuteFunction resolve from that object: obj becomes this and
								// obj.part becomes this.part.
								if(s != currentScope)
								{
									if(typeName.IndexOf('.') < 0)
										typeName = "this";
									else
										typeName = "this" + typeName.Substring(typeName.IndexOf('.'));
								}
								
								ret = ExecuteFunction(methName, typeName, types.ToArray(), vals.ToArray(), i, false);
								currentScope = s;
								i = matchEnd;
							}
							else
							{
								ret = MethodCall(typeName, methName, types.ToArray(), vals.ToArray(), false, i0);
							}
						}
						else
							throw new HRScriptExc("'" + typeName + "' is unknown at " + tokeniser.GetCharPos(i), i);
					}
				}				
				else if(TestTokenMatch(i,endToken,new string[]{"\"","*","\""}, ref matchEnd))
				{
					// String literal: the text is one token between two quote tokens.
					ret = tokeniser.GetTokenAt(i+1);
					i += 3;
				}
				else if(TestTokenMatch(i,endToken,new string[]{"'","*","'"}, ref matchEnd))
				{
					if(tokeniser.GetTokenAt(i+1).Length != 1)
						throw new HRScriptExc("Bad char declaration at " + tokeniser.GetCharPos(i), i);					
					ret = tokeniser.GetTokenAt(i+1)[0];
					i += 3;
				}
				else if(TestTokenMatch(i,endToken,new string[]{",;"}, ref matchEnd) || (parenLevel == 0 && TestTokenMatch(i,endToken,new string[]{")"}, ref matchEnd)) || (parenLevel == 0 && TestTokenMatch(i,endToken,new string[]{"]"}, ref matchEnd)))
				{
					// A "," or ";", and a ")" or "]" outside any bracket this call opened, end an
					// expression. In expression mode (-2) the call stops on that token without
					// consuming it, so the caller can see which one ended the value; otherwise it
					// is consumed and decoding goes on.
					i++;
					if(parenLevel == 0 && endToken == -2)
					{
						i--;
						break;
					}
				}
				else if(tokeniser.GetTokenAt(i) == "{")
				{
					// increment scope level
					scopeLevel++;
					
					// A plain block opens an unnamed scope of the current scope's type, so a block
					// inside a function is still a function scope and calls stay allowed in it.
					i += 1;
					
					scopes.Add(new Scope(currentScope.scopeType));
					scopes[scopes.Count-1].parentScope = currentScope;
					currentScope = scopes[scopes.Count-1];
				}
				else if(tokeniser.GetTokenAt(i) == "}")
				{
					// decrement scope level
					scopeLevel--;

					i += 1;

					// At the "}" matching the first brace of this call scopeLevel is back to 0,
					// and the call returns null with i past the "}"; a "}" with no opening brace
					// in this call is an error.
					if(scopeLevel < 0)
						throw new HRScriptExc("Unmatched '}' at " + tokeniser.GetCharPos(i), i);
                    
					Scope prevScope = currentScope;
					
					currentScope = prevScope.parentScope;

					// Only unnamed scopes are removed; namespace and class scopes keep their place
					// in scopes.
					if(prevScope.fullName == "")
						scopes.Remove(prevScope);

					if(scopeLevel == 0)
					{
						ret = null;
						break;
					}
				}
				else if(tokeniser.GetTokenAt(i) == "(" || tokeniser.GetTokenAt(i) == "[")
				{
					// Brackets not taken by another pattern, like the "(" in (a + b) * c, are
					// counted so that the ")" or "]" inside them is not taken as the end of the
					// expression.
					parenLevel++;
					i += 1;
				}
				else if(tokeniser.GetTokenAt(i) == ")" || tokeniser.GetTokenAt(i) == "]")
				{
					parenLevel--;
					i += 1;
					if(parenLevel < 0)
						throw new HRScriptExc("Unmatched ')' or ']' at " + tokeniser.GetCharPos(i), i);
				}
				else if(TestTokenMatch(i,endToken,new string[]{"*"}, ref matchEnd))
				{
					{
						// A lone token is tried, in this order, as null, an int, a float with an F
						// suffix, a double, a bool, a variable or dotted member path, a static
						// member of a script class or .NET type, and last a function name.
						// Example: 3 is an int, 2.5F a float, 2.5 a double and true a bool.
						if(tokeniser.GetTokenAt(i) == "null")
						{
							ret = null;
						}
						else
						{
							bool resolved = false;
							
							// A failed parse only means the next form is tried.
							try
							{
								int ni = int.Parse(tokeniser.GetTokenAt(i));
								ret = ni; 
								resolved = true;
							}
							catch(Exception) {}
							
							if(!resolved)
							{
								try
								{
									NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
									string s = tokeniser.GetTokenAt(i);
									if(s.EndsWith("F"))
									{
										// The F is removed before parsing, so 1F is the float 1.
										s = s.Substring(0,s.Length-1);
										float n = float.Parse(s,nfi);
										ret = n;
										resolved = true;
									}
								}
								catch(Exception) {}
							}
	
							if(!resolved)
							{
								try
								{
									NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
									string s = tokeniser.GetTokenAt(i);
									double n = double.Parse(s,nfi);
									ret = n; 
									resolved = true;
								}
								catch(Exception) {}
							}
		
							if(!resolved)
							{
								try
								{
									bool b = bool.Parse(tokeniser.GetTokenAt(i)); 
									ret = b; 
									resolved = true;
								}
								catch(Exception) {}
							}
							
							if(!resolved)
							{
								// A path starting at a variable is walked segment by segment. In a
								// script object a segment may name a function, giving an
								// RHSFunctionPtr to it and ending the walk; otherwise it must be
								// one of the object's variables. On a .NET object it is tried as a
								// property, then an event, whose EventInfo itself becomes the
								// value, then a field.
								string[] names = tokeniser.GetTokenAt(i).Split('.');
								if(ExistsInstance(names[0]))
								{
									ret = GetInstance(names[0]);
									for(int j = 1; j < names.Length; j++)
									{
										Type t = ret.GetType();
										
										if(t == typeof(Scope))
										{
											Scope s = (Scope)ret;
											if(ExistsFunctionFromScope(names[j],s))
											{
												ret = new RHSFunctionPtr(names[j],s);
												break;
											}
											else
												ret = s.instances[names[j]].o;
										}
										else
										{
											System.Reflection.PropertyInfo pif = t.GetProperty(names[j]);
											System.Reflection.EventInfo evf = t.GetEvent(names[j]);
											System.Reflection.FieldInfo fif = t.GetField(names[j]);
											
											if(pif != null)
												ret = pif.GetValue(ret, null);
											else if(evf != null)
												ret = evf;
											else if(fif != null)
												ret = fif.GetValue(ret);
											else
												throw new HRScriptExc("Can't resolve '" + names[j] + "' in '" + tokeniser.GetTokenAt(i) + "' at " + tokeniser.GetCharPos(i),i);
										}
									}
									resolved = true;
								}
								else if(tokeniser.GetTokenAt(i).IndexOf('.') > 0)
								{
									// Without a variable at its start, a dotted token is a static
									// member: a variable read from a script class scope, or a
									// public static field or property of a .NET type.
									string typeName = tokeniser.GetTokenAt(i).Substring(0,tokeniser.GetTokenAt(i).LastIndexOf('.'));
									string fieldName = tokeniser.GetTokenAt(i).Substring(tokeniser.GetTokenAt(i).LastIndexOf('.')+1);
									if(GetScopeType(typeName) != null)
									{
										Scope s = GetScopeType(typeName);
										ret = s.instances[fieldName].o;
										resolved = true;
									}
									else if(HRTools.GetType(typeName) != null)
									{
										Type t = HRTools.GetType(typeName);
										System.Reflection.FieldInfo fif = t.GetField(fieldName);
										System.Reflection.PropertyInfo pif = t.GetProperty(fieldName);
										
										if(fif != null)
											ret = fif.GetValue(null);
										else if(pif != null)
											ret = pif.GetValue(null, null);
										else
											throw new HRScriptExc("Can't resolve '" + fieldName + "' in '" + tokeniser.GetTokenAt(i) + "' at " + tokeniser.GetCharPos(i),i);
										resolved = true;
									}
								}
							}
							
							if(!resolved)
							{
								// A bare function name becomes an RHSFunctionPtr bound to the
								// scope that declares it, usable as a value such as the argument
								// of new EventHandler(OnClick).
								string funcName = tokeniser.GetTokenAt(i);
								if(ExistsFunction(funcName))
									ret = new RHSFunctionPtr(funcName, GetFunctionScope(funcName));
								else
									throw new HRScriptExc("Unknown type/token '" + tokeniser.GetTokenAt(i) + "' at " + tokeniser.GetCharPos(i), i);
							}
						}
					}
					i += 1;
				}
				else
					throw new HRScriptExc("Unknown expression at " + tokeniser.GetCharPos(i), i);
			}
			return ret;
			}
			catch(HRScriptExc hre)
			{
				// Script errors already carry their position and pass up unchanged.
				throw hre;
			}
			catch(HRScriptCtrl hrc)
			{
				CloseScopes(nbScopes, scope0);
				throw hrc;
			}
			catch(Exception e)
			{
				CloseScopes(nbScopes, scope0);
				// Any other exception comes from called .NET code or a script throw. At the top
				// level it is shown with its stack trace and replaced by an HRScriptExc at the
				// failing statement; below it passes up unchanged so a script try block can catch
				// it.
				if(highestLevel)
				{
					HRLogger.GUIInfo("Error at " + tokeniser.GetCharPos(i0) + ". " + e.Message + HRTools.newLine + e.StackTrace, "Script error");
					throw new HRScriptExc(i0);
				}
				else
					throw e;
			}
		}
		
		/// <summary>
		/// Drops the unnamed scopes opened since the list held nbScopes, as their "}" would, and
		/// makes scope current again.
		/// </summary>
		private void CloseScopes(int nbScopes, Scope scope)
		{
			// Walks from the top down so RemoveAt does not shift entries still to be visited;
			// named scopes opened since the count was taken are kept.
			for(int k = scopes.Count-1; k >= nbScopes; k--)
				if(scopes[k].fullName == "")
					scopes.RemoveAt(k);
			currentScope = scope;
		}
		
		/// <summary>
		/// Tests one token against one pattern element. An element is either a literal token from
		/// the known list or a category name, such as EndExpression, ArithmeticOp or ",;", that
		/// accepts a set of tokens; an element missing from the list throws, which catches mistyped
		/// patterns. Example: "+=" matches AssignementOp and ")" matches EndExpression.
		/// </summary>
		bool SingleTokenMatch(string token, string matcher, int ind)
		{
			string[] allTypesTokens = new string[]{"EndExpression",",;",";=","using","class","namespace"
				,"new","while","if","else","for","try","catch","throw","return","break","continue"
				,"static"," ","//","/*","*/", "#region","#endregion"
				,";",",",":","(",")","{","}", "AssignementOp", "ShiftOp", "<", ">", "RelationalOp"
				, "=", "IncrementOp", "\"", "'", "ArithmeticOp", "LogicalOp", "[", "]"};
			
			string[] arithmeticTokens = new string[]{"+","-","/","*","%"};
			string[] relationalTokens = new string[]{"<=",">=","==","!=","<",">"};
			string[] logicalTokens = new string[]{"&&","||","&","|","^","!","~"};
			
			for(int i = 0; i < allTypesTokens.Length; i++)
			{
				if(allTypesTokens[i] == "EndExpression" && matcher == "EndExpression")
				{
					// EndExpression accepts every token that can follow an operand: separators,
					// closing brackets and any arithmetic, relational or logical operator, so a
					// pattern ending in it accepts a value followed by more expression.
					if(token == "," || token == ";" || token == ")" || token == "]")
						return true;
					for(int j = 0; j < arithmeticTokens.Length; j++)
						if(token == arithmeticTokens[j])
							return true;
					for(int j = 0; j < relationalTokens.Length; j++)
						if(token == relationalTokens[j])
							return true;
					for(int j = 0; j < logicalTokens.Length; j++)
						if(token == logicalTokens[j])
							return true;
					return false;			
				}
				else if(allTypesTokens[i] == ",;" && matcher == ",;")
				{
					if(token == "," || token == ";")
						return true;
					return false;
				}
				else if(allTypesTokens[i] == ";=" && matcher == ";=")
				{
					if(token == ";" ||  token == "=")
						return true;
					return false;
				}
				else if(allTypesTokens[i] == "ArithmeticOp" && matcher == "ArithmeticOp")
				{
					for(int j = 0; j < arithmeticTokens.Length; j++)
						if(token == arithmeticTokens[j])
							return true;
					return false;
				}
				else if(allTypesTokens[i] == "RelationalOp" && matcher == "RelationalOp")
				{
					for(int j = 0; j < relationalTokens.Length; j++)
						if(token == relationalTokens[j])
							return true;
					return false;
				}
				else if(allTypesTokens[i] == "LogicalOp" && matcher == "LogicalOp")
				{
					for(int j = 0; j < logicalTokens.Length; j++)
						if(token == logicalTokens[j])
							return true;
					return false;
				}
				else if(allTypesTokens[i] == "IncrementOp" && matcher == "IncrementOp")
				{
					string[] incDecTokens = new string[]{"++","--"};
					for(int j = 0; j < incDecTokens.Length; j++)
						if(token == incDecTokens[j])
							return true;
					return false;
				}
				else if(allTypesTokens[i] == "AssignementOp" && matcher == "AssignementOp")
				{
					string[] assignementTokens = new string[]{"+=","-=","*=","/=","%=","&=","|=","^=","<<=",">>="};
					for(int j = 0; j < assignementTokens.Length; j++)
						if(token == assignementTokens[j])
							return true;
					return false;
				}
				else if(allTypesTokens[i] == "ShiftOp" && matcher == "ShiftOp")
				{
					string[] shiftTokens = new string[]{"<<",">>"};
					for(int j = 0; j < shiftTokens.Length; j++)
						if(token == shiftTokens[j])
							return true;
					return false;
				}
				else if(allTypesTokens[i] == matcher)
				{
					if(token == matcher)
						return true;
					return false;
				}
			}
			throw new HRScriptExc("Error in token matcher. Unrecognised matcher token '" + matcher + "' at " + tokeniser.GetCharPos(ind), ind);
		}
		
		
		// from point followed by one single char or * and **
		bool TestTokenMatch(int indStart, int endInd, string[] matcher, ref int indOut)
		{
			// Checks whether the pattern matches from indStart and, only on success, writes the
			// index just past the last matched token to indOut; on failure indOut keeps its old
			// value. "*" takes any one token, "**" skips to the next token matching the element
			// after it, and any other element must match the token at its place. Reaching the end
			// of the tokens or endInd before the pattern ends is a failure.
			int ind = indStart;
			
			for(int m = 0; m < matcher.Length; m++)
			{
				if(ind == tokeniser.GetNbTokens() || ind == endInd)
					return false;
				if(matcher[m] == "*")
				{
					// pass
				}
				else if(matcher[m] == "**")
				{
					if(m+1 == matcher.Length)
						throw new HRScriptExc("Error in token matcher. Must have a token after '**' at " + tokeniser.GetCharPos(m), m);
					
					// When the target is ")" or "}", opening and closing tokens of that kind are
					// counted on the way, so nested pairs are passed over and only a closing token
					// at depth zero stops the search. "**" matches nothing when the target is
					// already at the current place. Example: in while ( f ( x ) ) the search for
					// ")" passes f ( x ) and stops at the last ")".
					int ind1 = ind;
					int depth = 0;
					while(depth != 0 || !SingleTokenMatch(tokeniser.GetTokenAt(ind),matcher[m+1],ind))
					{
						if(matcher[m+1] == ")" && tokeniser.GetTokenAt(ind) == "(")
							depth++;
						if(matcher[m+1] == ")" && tokeniser.GetTokenAt(ind) == ")")
							depth--;
						
						if(matcher[m+1] == "}" && tokeniser.GetTokenAt(ind) == "{")
							depth++;
						if(matcher[m+1] == "}" && tokeniser.GetTokenAt(ind) == "}")
							depth--;
						
						ind++;
						// Reaching the end without finding the target throws rather than failing
						// the match.
						if(ind == tokeniser.GetNbTokens())
							throw new HRScriptExc("Couldn't find '" + matcher[m+1] + "' after '**' at " + tokeniser.GetCharPos(ind1), ind1);
					}
					
					ind--; // the final ind++ is after this. So go back one.
				}
				else if(matcher[m] == "**;")
				{
					if(m+1 == matcher.Length)
						throw new HRScriptExc("Error in token matcher. Must have a token after '**' at " + tokeniser.GetCharPos(m), m);
					
					int ind1 = ind;
					int depth = 0;
					// This form fails at the first ";" it meets, and counts all three bracket
					// kinds whatever the target is.
					while(depth != 0 || !SingleTokenMatch(tokeniser.GetTokenAt(ind),matcher[m+1],ind))
					{
						if(tokeniser.GetTokenAt(ind) == ";")
							return false;
						
						if(tokeniser.GetTokenAt(ind) == "(")
							depth++;
						if(tokeniser.GetTokenAt(ind) == ")")
							depth--;
						
						if(tokeniser.GetTokenAt(ind) == "{")
							depth++;
						if(tokeniser.GetTokenAt(ind) == "}")
							depth--;
						
						if(tokeniser.GetTokenAt(ind) == "[")
							depth++;
						if(tokeniser.GetTokenAt(ind) == "]")
							depth--;
						
						ind++;
						if(ind == tokeniser.GetNbTokens())
							throw new HRScriptExc("Couldn't find '" + matcher[m+1] + "' after '**' at " + tokeniser.GetCharPos(ind1), ind1);
					}
					
					ind--; // the final ind++ is after this. So go back one.
				}
				else
				{
					if(!SingleTokenMatch(tokeniser.GetTokenAt(ind), matcher[m], ind))
						return false;
				}
				
				ind++;
			}

			indOut = ind;
			
			return true;
		}		
		
	    /// <summary>
	    /// Logs the command line to output, starts the process with the arguments and blocks the
	    /// script until it exits.
	    /// </summary>
	    private void Exec(string cmd, string args)
	    {
	    	output += "Exec(" + cmd + "," + args + ");";
	    	output += HRTools.newLine;
	    	
	    	using(Process p = Process.Start(cmd, args))
	    		p.WaitForExit();
	    }
	    
	    /// <summary>
	    /// Calls a .NET method by reflection: with stat set, a static method of the type named by
	    /// typeName; otherwise a method of the object that path resolves to, found on its runtime
	    /// type. GetMethod picks the method from the argument values' runtime types, with nulls
	    /// filled in by TypesForNullArgs; tp serves only for error positions.
	    /// </summary>
	    private object MethodCall(string typeName, string methName, Type[] types, object[] vals, bool stat, int tp)
		{			
			// In plugin mode the form is recorded before ShowDialog is invoked on it below.
			if(pluginMode && methName == "ShowDialog")
			{
				pluginForm = (Form)GetEndObject(typeName, tp);
			}

			Type t;
			if(stat)
				t = HRTools.GetType(typeName);
			else
			{
				t = GetEndObject(typeName, tp).GetType();
			}
			
			System.Reflection.MethodInfo mif = t.GetMethod(methName, TypesForNullArgs(t, methName, types));
			if(mif == null)
				throw new HRScriptExc("No method '" + methName + "' on type '" + typeName + "' at " + tokeniser.GetCharPos(tp), tp);

			object ret = null;
			if(stat)
				ret = mif.Invoke(null, vals);
			else
			{
				// The target object is resolved from its path again for the invocation.
				ret = mif.Invoke(GetEndObject(typeName, tp), vals);
			}
			return ret;
		}
	    
		/// <summary>
		/// A null argument has no type, and GetMethod and GetConstructor throw on a null in types.
		/// Where there is one, the parameter types of the first public method called name, or
		/// constructor when name is null, that fits the arguments are given instead; a null
		/// fits any parameter that is not a value type.
		/// </summary>
		private static Type[] TypesForNullArgs(Type t, string name, Type[] types)
		{
			if(Array.IndexOf(types, null) < 0)
				return types;
			System.Reflection.MethodBase[] candidates = name == null ? (System.Reflection.MethodBase[])t.GetConstructors() : t.GetMethods();
			foreach(System.Reflection.MethodBase mb in candidates)
			{
				System.Reflection.ParameterInfo[] ps = mb.GetParameters();
				if((name != null && mb.Name != name) || ps.Length != types.Length)
					continue;
				Type[] fit = new Type[ps.Length];
				// Example: arguments typed String and null against a method (string, object) give
				// String and Object; against (string, int) the null can't fill the int, so the
				// next candidate is tried.
				for(int k = 0; k < ps.Length && fit != null; k++)
					if(types[k] == null ? ps[k].ParameterType.IsValueType : !ps[k].ParameterType.IsAssignableFrom(types[k]))
						fit = null;
					else
						fit[k] = ps[k].ParameterType;
				if(fit != null)
					return fit;
			}
			return types;
		}
		
		/// <summary>
		/// Builds the object for new T(args). For a script class the class scope makes a new
		/// instance Scope, and a function named after the class's last name segment, Widget for
		/// N.Widget, runs as constructor with that Scope current. EventHandler and
		/// MouseEventHandler take a function reference as their only argument and become a
		/// CSSEventHandler that calls the script function; any other type is built by its reflected
		/// constructor.
		/// </summary>
		private object ConstructorCall(string typeName, Type[] types, object[] vals, int tp)
		{
			if(GetScopeType(typeName) != null)
			{
				Scope st = GetScopeType(typeName);
				Scope s = st.MakeInstance();
				Scope prev = currentScope;
				currentScope = s;

				string className = typeName.Substring(typeName.LastIndexOf('.')+1);

				if(currentScope.functions.ContainsKey(className))
					ExecuteFunction(className, null, types, vals, tp, false);

				currentScope = prev;
				return s;
			}
			else
			{
				Type t = HRTools.GetType(typeName);
			
				if(t == typeof(EventHandler) ||
				   t == typeof(MouseEventHandler))
				{
					RHSFunctionPtr rfp = (RHSFunctionPtr)vals[0];
					return new CSSEventHandler(this, rfp.fName, tp, rfp.fScope);
				}
				else
				{
					System.Reflection.ConstructorInfo cif = t.GetConstructor(TypesForNullArgs(t, null, types));
					return cif.Invoke(vals);
				}
			}
		}
		
		/// <summary>
		/// Creates a one-dimensional array of the resolved element type; a negative size makes
		/// Array.CreateInstance throw.
		/// </summary>
		private object ConstructorCallArray(string typeName, int size, int tp)
		{
			Type t = HRTools.GetType(typeName);
			
			return Array.CreateInstance(t,size);
		}

		/// <summary>
		/// Builds the name of a generic type with one argument, e.g. List and a type whose full
		/// name is System.Int32 give List`1[System.Int32], then constructs it by reflection.
		/// </summary>
		private object ConstructorCallGeneric(string genericName, string typeName, Type[] types, object[] vals, int tp)
		{
			typeName = HRTools.GetType(typeName).FullName;
			Type t = HRTools.GetType(genericName+"`1["+typeName+"]");
			System.Reflection.ConstructorInfo cif = t.GetConstructor(TypesForNullArgs(t, null, types));
			return cif.Invoke(vals);
		}
		
		/// <summary>
		/// Reads an element of an array, or calls the Item indexer of any other object; the index
		/// is unboxed as an int.
		/// </summary>
		private object IndexorOp(object instance, object index, int tp)
		{
			Type t = instance.GetType();
			
			if(t.IsArray)
			{
				return ((Array)instance).GetValue((int)index);
			}
			else
			{
				System.Reflection.PropertyInfo pif = t.GetProperty("Item");
				return pif.GetValue(instance, new object[]{(int)index});
			}
		}
		
		/// <summary>
		/// Plain assignment, marked by index -1.
		/// </summary>
		private object EqualOp(string lhs, object rhsValue, int tp)
		{
			return EqualOp(lhs, rhsValue, -1, tp);
		}		
		
		private object EqualOp(string lhs, object rhsValue, int index, int tp)
		{
			// Two cases here. If current scope is a class and there is no dots in the lhs (ie. no '(' or '['),
			// the call is completely static, i.e. uses all the instances in the current scope (which is the class).
			// The second case is when there is some dots in the lhs.
			if(currentScope.scopeType == "class" && lhs.IndexOf('.') < 0 && !ExistsInstance(lhs))
			{
				// Example: in a class scope, int x = 5; declares x under the suffixed name (see
				// CreateInstance), so x itself is not found and the suffixed name receives 5.
				lhs += "_disable_because_non_stat";
			}

			object ret = null;
			
			string[] names = lhs.Split('.');
			
			// A prefix naming a script class, as in C.count = 3, is assigned inside that class
			// scope; its scopeType is blanked during the recursive call so the suffix rule above
			// is skipped there, then set back to class.
			if(lhs.LastIndexOf('.') > 0)
			{
				string typeName = lhs.Substring(0,lhs.LastIndexOf('.'));
				if(GetScopeType(typeName) != null)
				{
					Scope s = currentScope;
					currentScope = GetScopeType(typeName);
					if(currentScope.scopeType != "class")
						throw new vallera.system.HRException("Trying to access non 'class' Scope in equalop", true);
					currentScope.scopeType = "";
					object o = EqualOp(lhs.Substring(typeName.Length+1), rhsValue, index, tp);
					currentScope.scopeType = "class";
					currentScope = s;
					return o;
				}				
			}
			
			if(ExistsInstance(names[0]))
			{
				// A single name is stored by SetInstanceIndexor, which also type checks a plain
				// store; longer paths are walked segment by segment and stored at the last one.
				if(names.Length == 1)
					SetInstanceIndexor(names[0], rhsValue, index, tp);
				
				ret = GetInstance(names[0]);
				for(int i = 1; i < names.Length; i++)
				{
					Type t = ret.GetType();
					
					if(t == typeof(Scope))
					{
						Scope s = (Scope)ret;
						if(s.instances.ContainsKey(names[i]))
						{
							Instance inst = s.instances[names[i]];
							if(names.Length-1 == i)
							{
								if(index == -1)
								{
									// Plain assignments to script fields must match the declared
									// type, null excepted. Indexed stores rely on the array or
									// indexer to reject bad values.
									if(rhsValue != null && !(inst.t.IsAssignableFrom(rhsValue.GetType())))
										throw new HRScriptExc("Can't assign rhs to lhs at " + tokeniser.GetCharPos(tp), tp);
									inst.o = rhsValue;
								}
								else
								{
									if(inst.t.IsArray)
									{
										((Array)inst.o).SetValue(rhsValue,index);
									}
									else
									{
										System.Reflection.PropertyInfo pif = inst.t.GetProperty("Item");
										pif.SetValue(inst.o,rhsValue, new object[]{index});
									}
								}
							}
							ret = inst.o;
						}
						else
						{
							// A name not found on a script object is looked up on its base: the
							// walk moves into baseObject and retries the same segment.
							if(s.baseClass != null && s.scopeType == "object")
							{
								ret = s.baseObject;
								i--;
							}
							else if(s.baseScope != null && s.scopeType == "object")
							{
								ret = s.baseObject;
								i--;
							}
						}
					}
					else
					{
						System.Reflection.PropertyInfo pif = t.GetProperty(names[i]);
						if(pif == null)
							throw new HRScriptExc("Can't resolve  '" + names[i] + "'at " + tokeniser.GetCharPos(tp), tp);
						if(names.Length-1 == i)
						{
							if(index == -1)
							{
								if(rhsValue != null && !(pif.PropertyType.IsAssignableFrom(rhsValue.GetType())))
									throw new HRScriptExc("Can't assign rhs to lhs at " + tokeniser.GetCharPos(tp), tp);
								pif.SetValue(ret,rhsValue,null);
							}
							else
							{
								if(t.IsArray)
								{
									((Array)ret).SetValue(rhsValue,index);
								}
								else
								{
									System.Reflection.PropertyInfo pif2 = t.GetProperty("Item");
									pif2.SetValue(ret,rhsValue, new object[]{index});
								}
							}
						}
						ret = pif.GetValue(ret, null);
					}
				}
			}
			else
				throw new HRScriptExc("LHS must be an instance at " + tokeniser.GetCharPos(tp), tp);
			
			// Giving back the assigned value lets a = b = 1; store 1 in both.
			return rhsValue;
		}
		
		private object EqualOpIndexor(string lhs, object rhsValue, int index, int tp)
		{
			return EqualOp(lhs, rhsValue, index, tp);
		}
		
		/// <summary>
		/// Applies a compound operator. When the right side is a CSSEventHandler and the operator
		/// is +=, the handler is attached to the event named by the last segment of lhs on the
		/// object the rest resolves to, wrapped as an EventHandler for Click or a MouseEventHandler
		/// for MouseDown and MouseUp; -= is refused. Otherwise the matching binary operation
		/// combines both values and EqualOp stores the result into lhs.
		/// </summary>
		private object AssignementOp(string lhs, object lhsValue, object rhsValue, int tp, string op)
		{
			if(rhsValue.GetType() == typeof(CSSEventHandler) && (op == "+=" || op == "-="))
			{
				// allow for += on dynamic functions
				object ret = null;
				
				string[] names = lhs.Split('.');
				if(ExistsInstance(names[0]))
				{
					string typeName = lhs.Substring(0,lhs.LastIndexOf('.'));
					string eventName = lhs.Substring(lhs.LastIndexOf('.')+1);
					ret = GetEndObject(typeName, tp);

					Type t = ret.GetType(); // type here is a windows form object or similar
					
					System.Reflection.EventInfo evinfo = t.GetEvent(eventName);
					{
						if(op == "+=")
						{
							if(eventName == "Click")
							{
								EventHandler h = new EventHandler(((CSSEventHandler)rhsValue).handler);
								evinfo.AddEventHandler(ret, h);
							}
							else if(eventName == "MouseDown" || eventName == "MouseUp")
							{
								MouseEventHandler h = new MouseEventHandler(((CSSEventHandler)rhsValue).handler);
								evinfo.AddEventHandler(ret, h);
							}
						}
						if(op == "-=")
						{
							throw new HRScriptExc("RemoveEventHandler not supported for AssignementOp at " + tokeniser.GetCharPos(tp), tp);
						}
					}
					return ret;
				}
				else
					throw new HRScriptExc("LHS must be an instance for AssignementOp at " + tokeniser.GetCharPos(tp), tp);				
			}
			
			// else
			{
				object ret = null;
				
				if(op == "+=")
					ret = ArithmeticOp(lhsValue, rhsValue, tp, "+");
				if(op == "-=")
					ret = ArithmeticOp(lhsValue, rhsValue, tp, "-");
				if(op == "*=")
					ret = ArithmeticOp(lhsValue, rhsValue, tp, "*");
				if(op == "/=")
					ret = ArithmeticOp(lhsValue, rhsValue, tp, "/");
				if(op == "%=")
					ret = ArithmeticOp(lhsValue, rhsValue, tp, "%");
				if(op == "&=")
					ret = LogicalOp(lhsValue, rhsValue, tp, "&");
				if(op == "|=")
					ret = LogicalOp(lhsValue, rhsValue, tp, "|");
				if(op == "^=")
					ret = LogicalOp(lhsValue, rhsValue, tp, "^");
				if(op == "<<=")
					ret = ShiftOp(lhsValue, rhsValue, tp, "<<");
				if(op == ">>=")
					ret = ShiftOp(lhsValue, rhsValue, tp, ">>");
				
				EqualOp(lhs, ret, tp);
				
				return ret;
			}
		}
		
		private object ArithmeticOp(object val1, object val2, int tp, string op)
		{
			try
			{
				// If the first attempt fails, the operands are retried in swapped order with
				// onlySwitchable set. This lets the mixed int, float and double branches cover
				// both operand orders with a single block each; "-", "/" and "%" put the
				// operands back in their order there.
				return ArithmeticOpSwitch(val1, val2, tp, op, false);
			}
			catch(Exception)
			{
				try
				{
					// Example: 2.5F - 1 fails on the first pass, which has no float-int case, and
					// the swapped pass takes the int-float block with the operands put back in
					// order, giving 1.5F.
					return ArithmeticOpSwitch(val2, val1, tp, op, true);
				}
				catch(Exception)
				{
					throw new HRScriptExc("Couldn't handle type in ArithmeticOp at " + tokeniser.GetCharPos(tp), tp);
				}
			}
		}
		
		/// <summary>
		/// Computes val1 op val2 for matching numeric types or string concatenation and throws a
		/// plain exception when no case applies, so ArithmeticOp can retry. With onlySwitchable set
		/// only the mixed-type blocks run, the same-type, string and null cases having been tried
		/// on the first pass.
		/// </summary>
		private object ArithmeticOpSwitch(object val1, object val2, int tp, string op, bool onlySwitchable)
		{
			if(!onlySwitchable)
			{
				// A null left side means unary + or -.
				if(val1 == null)
				{
					if(val1 == null && val2.GetType() == typeof(int))
					{
						if(op == "+") return (int) val2;
						if(op == "-") return -(int) val2;
					}
					if(val1 == null && val2.GetType() == typeof(float))
					{
						if(op == "+") return (float) val2;
						if(op == "-") return -(float) val2;
					}				
					if(val1 == null && val2.GetType() == typeof(double))
					{
						if(op == "+") return (double) val2;
						if(op == "-") return -(double) val2;
					}
					throw new HRScriptExc("Couldn't handle null LHS in ArithmeticOp at " + tokeniser.GetCharPos(tp), tp);
				}
				
				// If either side is a string, + joins the text of both: "a" + 1 gives "a1" and 1 +
				// "a" gives "1a".
				if(op == "+" && (val1.GetType() == typeof(string) || val2.GetType() == typeof(string)))
				{
					return "" + val1 + val2;
				}
				
				// Two ints use int arithmetic, so 7 / 2 gives 3 and 7 % 2 gives 1.
				if(val1.GetType() == typeof(int) && val2.GetType() == typeof(int))
				{
					if(op == "+") return (int) val1 + (int) val2;
					if(op == "-") return (int) val1 - (int) val2;
					if(op == "*") return (int) val1 * (int) val2;
					if(op == "/") return (int) val1 / (int) val2;
					if(op == "%") return (int) val1 % (int) val2;
				}
				if(val1.GetType() == typeof(float) && val2.GetType() == typeof(float))
				{
					if(op == "+") return (float) val1 + (float) val2;
					if(op == "-") return (float) val1 - (float) val2;
					if(op == "*") return (float) val1 * (float) val2;
					if(op == "/") return (float) val1 / (float) val2;
					if(op == "%") return (float) val1 % (float) val2;
				}
				if(val1.GetType() == typeof(double) && val2.GetType() == typeof(double))
				{
					if(op == "+") return (double) val1 + (double) val2;
					if(op == "-") return (double) val1 - (double) val2;
					if(op == "*") return (double) val1 * (double) val2;
					if(op == "/") return (double) val1 / (double) val2;
					if(op == "%") return (double) val1 % (double) val2;
				}
			}
			
			// Mixed blocks give the wider type: int with float gives float, and int or float with
			// double gives double.
			if(val1.GetType() == typeof(int) && val2.GetType() == typeof(float))
			{
				if(op == "+") return (int) val1 + (float) val2;
				if(op == "-") return onlySwitchable ? (float) val2 - (int) val1 : (int) val1 - (float) val2;
				if(op == "*") return (int) val1 * (float) val2;
				if(op == "/") return onlySwitchable ? (float) val2 / (int) val1 : (int) val1 / (float) val2;
				if(op == "%") return onlySwitchable ? (float) val2 % (int) val1 : (int) val1 % (float) val2;
			}
			if(val1.GetType() == typeof(int) && val2.GetType() == typeof(double))
			{
				if(op == "+") return (int) val1 + (double) val2;
				if(op == "-") return onlySwitchable ? (double) val2 - (int) val1 : (int) val1 - (double) val2;
				if(op == "*") return (int) val1 * (double) val2;
				if(op == "/") return onlySwitchable ? (double) val2 / (int) val1 : (int) val1 / (double) val2;
				if(op == "%") return onlySwitchable ? (double) val2 % (int) val1 : (int) val1 % (double) val2;
			}
			if(val1.GetType() == typeof(float) && val2.GetType() == typeof(double))
			{
				if(op == "+") return (float) val1 + (double) val2;
				if(op == "-") return onlySwitchable ? (double) val2 - (float) val1 : (float) val1 - (double) val2;
				if(op == "*") return (float) val1 * (double) val2;
				if(op == "/") return onlySwitchable ? (double) val2 / (float) val1 : (float) val1 / (double) val2;
				if(op == "%") return onlySwitchable ? (double) val2 % (float) val1 : (float) val1 % (double) val2;
			}		
			
			throw new Exception("Couldn't handle type in ArithmeticOp. This should never show");
		}
		
		/// <summary>
		/// Shifts only an int by an int; any other pair is an error.
		/// </summary>
		private object ShiftOp(object val1, object val2, int tp, string op)
		{
			if(val1.GetType() == typeof(int) && val2.GetType() == typeof(int))
			{
				if(op == "<<") return (int) val1 << (int) val2;
				if(op == ">>") return (int) val1 >> (int) val2;
			}
			throw new HRScriptExc("Couldn't handle type in ShiftOp at " + tokeniser.GetCharPos(tp), tp);
		}
		
		private object RelationalOp(object val1, object val2, int tp, string op)
		{			
			try
			{
				return RelationalOpSwitch(val1, val2, tp, op, false);
			}
			catch(Exception)
			{
				try
				{
					// Swapped operands take the mirrored comparison: a < b is b > a.
					return RelationalOpSwitch(val2, val1, tp, op == "<" ? ">" : op == ">" ? "<" : op == "<=" ? ">=" : op == ">=" ? "<=" : op, true);
				}
				catch(Exception)
				{
					throw new HRScriptExc("Couldn't handle type in RelationalOp at " + tokeniser.GetCharPos(tp), tp);
				}
			}
		}
	
		/// <summary>
		/// Compares two values: == and != are defined for null, bools and strings, and all six
		/// operators for int, float and double. Mixed numeric pairs are handled only in the order
		/// int-float, int-double and float-double; the reverse order arrives through the swapped
		/// retry.
		/// </summary>
		private object RelationalOpSwitch(object val1, object val2, int tp, string op, bool onlySwitchable)
		{
			if(!onlySwitchable)
			{
				if(val1 == null && val2 == null)
				{
					if(op == "==") return true;
					if(op == "!=") return false;
				}
				
				// Parsed as (val1 == null) ^ (val2 == null): true when exactly one side is null.
				if(val1 == null ^ val2 == null)
				{
					if(op == "==") return false;
					if(op == "!=") return true;
				}
				
				if(val1.GetType() == typeof(bool) && val2.GetType() == typeof(bool))
				{
					if(op == "==") return (bool) val1 == (bool) val2;
					if(op == "!=") return !((bool) val1 == (bool) val2);
				}
				
				if(val1.GetType() == typeof(string) && val2.GetType() == typeof(string))
				{
					if(op == "==") return (string) val1 == (string) val2;
					if(op == "!=") return (string) val1 != (string) val2;
				}
				
				if(val1.GetType() == typeof(int) && val2.GetType() == typeof(int))
				{
					if(op == "<") return (int) val1 < (int) val2;
					if(op == ">") return (int) val1 > (int) val2;
					if(op == "<=") return (int) val1 <= (int) val2;
					if(op == ">=") return (int) val1 >= (int) val2;
					if(op == "==") return (int) val1 == (int) val2;
					if(op == "!=") return !((int) val1 == (int) val2);
				}
				if(val1.GetType() == typeof(float) && val2.GetType() == typeof(float))
				{
					if(op == "<") return (float) val1 < (float) val2;
					if(op == ">") return (float) val1 > (float) val2;
					if(op == "<=") return (float) val1 <= (float) val2;
					if(op == ">=") return (float) val1 >= (float) val2;
					if(op == "==") return (float) val1 == (float) val2;
					if(op == "!=") return !((float) val1 == (float) val2);
				}		
				if(val1.GetType() == typeof(double) && val2.GetType() == typeof(double))
				{
					if(op == "<") return (double) val1 < (double) val2;
					if(op == ">") return (double) val1 > (double) val2;
					if(op == "<=") return (double) val1 <= (double) val2;
					if(op == ">=") return (double) val1 >= (double) val2;
					if(op == "==") return (double) val1 == (double) val2;
					if(op == "!=") return !((double) val1 == (double) val2);
				}		
			}
			
			if(val1.GetType() == typeof(int) && val2.GetType() == typeof(float))
			{
				if(op == "<") return (int) val1 < (float) val2;
				if(op == ">") return (int) val1 > (float) val2;
				if(op == "<=") return (int) val1 <= (float) val2;
				if(op == ">=") return (int) val1 >= (float) val2;
				if(op == "==") return (int) val1 == (float) val2;
				if(op == "!=") return !((int) val1 == (float) val2);
			}
			if(val1.GetType() == typeof(int) && val2.GetType() == typeof(double))
			{
				if(op == "<") return (int) val1 < (double) val2;
				if(op == ">") return (int) val1 > (double) val2;
				if(op == "<=") return (int) val1 <= (double) val2;
				if(op == ">=") return (int) val1 >= (double) val2;
				if(op == "==") return (int) val1 == (double) val2;
				if(op == "!=") return !((int) val1 == (double) val2);
			}
			if(val1.GetType() == typeof(float) && val2.GetType() == typeof(double))
			{
				if(op == "<") return (float) val1 < (double) val2;
				if(op == ">") return (float) val1 > (double) val2;
				if(op == "<=") return (float) val1 <= (double) val2;
				if(op == ">=") return (float) val1 >= (double) val2;
				if(op == "==") return (float) val1 == (double) val2;
				if(op == "!=") return !((float) val1 == (double) val2);
			}			
					
			throw new Exception("Couldn't handle type in RelationalOp. This should never show");
		}
		
		/// <summary>
		/// Handles unary ! on a bool and ~ on an int (left side null), the five bool operators,
		/// bitwise &amp;, | and ^ on ints, and &amp;, | and ^ on two enum values, whose result is
		/// turned back into the first value's enum type.
		/// </summary>
		private object LogicalOp(object val1, object val2, int tp, string op)
		{
			if(val1 == null && val2.GetType() == typeof(bool))
			{
				if(op == "!")
					return !(bool) val2;
			}
			if(val1 == null && val2.GetType() == typeof(int))
			{
				if(op == "~")
					return ~(int) val2;
			}
			
			if(val1.GetType() == typeof(bool) && val2.GetType() == typeof(bool))
			{
				if(op == "&") return (bool) val1 & (bool) val2;
				if(op == "|") return (bool) val1 | (bool) val2;
				if(op == "^") return (bool) val1 ^ (bool) val2;
				if(op == "&&") return (bool) val1 && (bool) val2;
				if(op == "||") return (bool) val1 || (bool) val2;
			}
			if(val1.GetType() == typeof(int) && val2.GetType() == typeof(int))
			{
				if(op == "&") return (int) val1 & (int) val2;
				if(op == "|") return (int) val1 | (int) val2;
				if(op == "^") return (int) val1 ^ (int) val2;
			}
			
			if(val1.GetType().IsEnum && val2.GetType().IsEnum)
			{
				// Unboxing each enum value as int relies on its underlying type being int.
				if(op == "&") return Enum.ToObject(val1.GetType(), (int)val1 & (int)val2);
				if(op == "|") return Enum.ToObject(val1.GetType(), (int)val1 | (int)val2);
				if(op == "^") return Enum.ToObject(val1.GetType(), (int)val1 ^ (int)val2);
			}				
			
			throw new HRScriptExc("Couldn't handle types in LogicalOp at " + tokeniser.GetCharPos(tp), tp);
		}
		
		/// <summary>
		/// Adds or subtracts one on an int or float variable found by name through the scope chain
		/// and stores it back; pre gives the new value and post the old one. Example: with x at 4,
		/// x++ stores 5 and gives 4, while ++x stores 5 and gives 5.
		/// </summary>
		private object IncrementOp(string valName, int tp, string op, string prePost)
		{
			object val = GetInstance(valName);
			
			if(val.GetType() == typeof(int))
			{
				int n = (int)val;
				if(op == "++") n++;
				if(op == "--") n--;
				SetInstance(valName, n, tp);
				if(prePost == "pre") return n;
				if(prePost == "post") return (int)val;
			}
			if(val.GetType() == typeof(float))
			{
				float n = (float)val;
				if(op == "++") n++;
				if(op == "--") n--;
				SetInstance(valName, n, tp);
				if(prePost == "pre") return n;
				if(prePost == "post") return (float)val;
			}				
			
			throw new HRScriptExc("Couldn't handle types in LogicalOp at " + tokeniser.GetCharPos(tp), tp);
		}
	    
		/// <summary>
		/// Runs a for statement with i on "for" and iOut just past the statement. The loop gets its
		/// own scope, so a variable declared in the initialiser exists only for the loop; the three
		/// parts are located once by position and decoded again on every pass.
		/// </summary>
		private void ForLoop(ref int i, ref int iOut, int endToken)
		{
			// Kept because the TestTokenMatch calls below overwrite iOut.
			int i0 = iOut;
			
			i += 2;//"("
			
			scopes.Add(new Scope(currentScope.scopeType));
			scopes[scopes.Count-1].parentScope = currentScope;
			currentScope = scopes[scopes.Count-1];
			DecodeTokens(ref i, -2); // consume start expresion
			if(tokeniser.GetTokenAt(i) != ";")
				throw new HRScriptExc("Missing ';' at " + tokeniser.GetCharPos(i), i);
			// Example: for(int k = 0; k < 3; k++){...} leaves i on the ";" after the initialiser;
			// condI is the k after it, endI the k after the second ";", and loopI the "{" after
			// the ")".
			int condI = i+1;
			TestTokenMatch(condI, endToken, new string[]{"**",";"},ref iOut); // get cond expresion
			int endI = iOut;
			TestTokenMatch(i, endToken, new string[]{"**",";","**",")"}, ref iOut); // get end expresion
			int loopI = iOut;
			
			while(true)
			{
				// eval condition, before each body run
				i = condI;
				object o = DecodeTokens(ref i, -2);
				// The condition must give a bool or the cast fails.
				if(!(bool)o)
					break;
				i = loopI;
				try
				{
					if(tokeniser.GetTokenAt(i) == "{")
					{
						if(tokeniser.GetTokenAt(i) != "{")
							throw new HRScriptExc("Missing '{' at " + tokeniser.GetCharPos(i), i);
						DecodeTokens(ref i, -1); // consume body
					}
					else
						DecodeTokens(ref i, -2); // single line loop
				}
				catch(HRScriptCtrl hrc)
				{
					// return and any other signal pass up with the loop scope still listed; the
					// catch of the calling DecodeTokens drops it with the other unnamed scopes
					// above its count.
					if(hrc.type == "break")
						break;
					if(hrc.type == "continue")
					{//pass
					}
					else
						throw hrc;
				}
				// After each body run, the step expression runs.
				i = endI;
				DecodeTokens(ref i, -2); // get and consume end expresion
			}
	    	// Resumes after the statement and pops the loop scope, which is last in scopes by
	    	// then.
	    	i = i0;
	    	
	    	currentScope = scopes[scopes.Count-1].parentScope;
	    	scopes.RemoveAt(scopes.Count-1);
		}
	    
		/// <summary>
		/// Runs a while statement with i on "while": the condition, from just after "(", is decoded
		/// again before every pass, and i ends at iOut, past the body. No scope is opened for the
		/// loop itself; a braced body opens its own on each pass.
		/// </summary>
		private void WhileLoop(ref int i, ref int iOut)
		{
			i += 2;//"("
			
			int i0 = i;
			while(true)
			{
				i = i0;
				object o = DecodeTokens(ref i, -2); // get condition expresision
				if(!(bool)o)
					break;
				if(tokeniser.GetTokenAt(i) != ")")
					throw new HRScriptExc("Missing ')' at " + tokeniser.GetCharPos(i), i);
				else
					i++;
				try
				{
					if(tokeniser.GetTokenAt(i) == "{")
					{
						if(tokeniser.GetTokenAt(i) != "{")
							throw new HRScriptExc("Missing '{' at " + tokeniser.GetCharPos(i), i);
						DecodeTokens(ref i, -1); // consume body
					}
					else
						DecodeTokens(ref i, -2); // single line loop
				}
				catch(HRScriptCtrl hrc)
				{
					if(hrc.type == "break")
						break;
					if(hrc.type == "continue")
					{//pass
					}
					else
						throw hrc;
				}
			}
			i = iOut;		
		}
	    
		/// <summary>
		/// Decodes the condition and runs the body once if it holds, then moves i to iOut so the
		/// body is passed over otherwise. Returns the condition, which must be a bool.
		/// </summary>
		private bool IfCondition(ref int i, ref int iOut, int endToken)
		{
			i += 2;//"("
			
			object o = DecodeTokens(ref i, -2); // get condition expresision
			if(tokeniser.GetTokenAt(i) != ")")
				throw new HRScriptExc("Missing ')' at " + tokeniser.GetCharPos(i), i);
			else
				i++;
			
			if((bool)o)
			{
				lastIfTrue = true;
				
				if(tokeniser.GetTokenAt(i) == "{")
				{
					if(tokeniser.GetTokenAt(i) != "{")
						throw new HRScriptExc("Missing '{' at " + tokeniser.GetCharPos(i), i);
					DecodeTokens(ref i, -1); // consume body
				}
				else
					DecodeTokens(ref i, -2); // single line loop
			}
			
			i = iOut;
			
			return (bool)o;
		}
		
		/// <summary>
		/// Runs try { } followed by one or more catch clauses, with i on "try" and iOut just past
		/// the try block. Script errors and control signals leave at once and no clause sees them.
		/// A .NET exception is kept and the clauses are read in order; the first whose type it is
		/// assignable to runs its body in a new scope holding the catch variable. An exception no
		/// clause takes is rethrown after the last clause.
		/// </summary>
		private void ExecuteTryBlock(ref int i, int iOut, int endToken)
		{
			i += 1;
			
			if(tokeniser.GetTokenAt(i) != "{")
				throw new HRScriptExc("Missing '{' at " + tokeniser.GetCharPos(i), i);
			
			Exception ex = null;
			try
			{
	        	DecodeTokens(ref i, -1); // consume body
			}
			catch(HRScriptExc hre)
			{
				// A new HRScriptExc with the same token position replaces the original.
				throw new HRScriptExc(hre.tp);
			}
			catch(HRScriptCtrl hrc)
			{
				// return, break and continue leave the try block; the catch clauses are not run.
				throw hrc;
			}
			catch(Exception e)
			{
				ex = e;
			}
			i = iOut;

			if(tokeniser.GetTokenAt(i) != "catch")
				throw new HRScriptExc("Missing 'catch' at " + tokeniser.GetCharPos(i), i);
			
			while(tokeniser.GetTokenAt(i) == "catch")
			{
				// A clause must read catch(Type name){...}: i+2 is the type, i+4 the variable name
				// and i+6 the "{".
				if(!TestTokenMatch(i, endToken, new string[]{"catch","(","*"," ","*",")","{","**","}"}, ref iOut))
					throw new HRScriptExc("Error in catch syntax, must be 'catch(Type var){}' at " + tokeniser.GetCharPos(i), i);
				if(ex != null)
				{
					string type = tokeniser.GetTokenAt(i+2);
					Type exType = ex.GetType();
					Type ct = HRTools.GetType(type);
					
					if(ct.IsAssignableFrom(exType))
					{
						// handle
				    	
						scopes.Add(new Scope(currentScope.scopeType));
						scopes[scopes.Count-1].parentScope = currentScope;
						currentScope = scopes[scopes.Count-1];
						
						string varFromCatch = tokeniser.GetTokenAt(i+4);
						CreateInstance(varFromCatch, ct, i, false);
						
						SetInstance(varFromCatch, ex, i+2);
						
						i += 6;
						DecodeTokens(ref i, -1); // consume body of catch
						
						// Clearing ex marks it handled, so later clauses are only stepped over.
						ex = null;
						
						currentScope = scopes[scopes.Count-1].parentScope;
						scopes.RemoveAt(scopes.Count-1);
					}
				}
				
				i = iOut;
			}
			
			if(ex != null)
			{
				// pass up
				throw ex;
			}
		}
		
        /// <summary>
        /// Gets the output of the script run as a string
        /// </summary>
        public string GetOutput()
        {
            return output;
        }
       
        /// <summary>
        /// Gets how the script was interpretted as a string
        /// </summary>
        public string GetInterp()
        {
            return interp;
        }
		
		
		// object, scope, or variable stuff
		
		private object GetInstance(string name)
		{
			// Finds a variable's value by name from currentScope outward. Inside an object or one
			// of its functions, this names the nearest enclosing object scope itself. A missing
			// name gives null, just like a variable holding null, so callers use ExistsInstance to
			// tell the two apart.
			if(name == "this" && (currentScope.scopeType == "object_function" || currentScope.scopeType == "object"))
			{
				Scope s = currentScope;
				while(s.scopeType != "object")
					s = s.parentScope;
				return s;
			}
			
			Scope scope = currentScope;
			while(true)
			{
				if(scope.instances.ContainsKey(name))
					return scope.instances[name].o;
				scope = scope.parentScope;
				if(scope == null)
					return null;
			}
		}
		
		/// <summary>
		/// Stores into the nearest variable of that name, refusing a value whose type is not
		/// assignable to the declared type; null is accepted for any type. Throws if no scope
		/// declares the name.
		/// </summary>
		private void SetInstance(string name, object obj, int tp)
		{
			Scope scope = currentScope;
			while(true)
			{
				if(scope.instances.ContainsKey(name))
				{
					if(obj != null)
						if(!scope.instances[name].t.IsAssignableFrom(obj.GetType()))
							throw new HRScriptExc("RHS of type '" + obj.GetType() + "' can't be affected to LHS '" + name + "' of type '" + scope.instances[name].t + "' at " + tokeniser.GetCharPos(tp), tp);
							
					scope.instances[name].o = obj;
					return;
				}
				scope = scope.parentScope;
				if(scope == null)
					break;
			}
			throw new HRScriptExc("Couldn't find object '" + name + "' at " + tokeniser.GetCharPos(tp), tp);
		}
		
		/// <summary>
		/// Behaves as SetInstance for index -1; otherwise stores into that element of the
		/// variable's array or Item indexer, without a type check here.
		/// </summary>
		private void SetInstanceIndexor(string name, object obj, int index, int tp)
		{
			Scope scope = currentScope;
			while(true)
			{
				if(scope.instances.ContainsKey(name))
				{
					if(index == -1)
					{
						if(obj != null)
							if(!scope.instances[name].t.IsAssignableFrom(obj.GetType()))
								throw new HRScriptExc("RHS of type '" + obj.GetType() + "' can't be affected to LHS '" + name + "' of type '" + scope.instances[name].t + "' at " + tokeniser.GetCharPos(tp), tp);
								
						scope.instances[name].o = obj;
					}
					else
					{
						if(scope.instances[name].t.IsArray)
						{
							((Array)scope.instances[name].o).SetValue(obj,index);
						}
						else
						{
							System.Reflection.PropertyInfo pif = scope.instances[name].t.GetProperty("Item");
							pif.SetValue(scope.instances[name].o,obj, new object[]{index});
						}
					}
					return;
				}
				scope = scope.parentScope;
				if(scope == null)
					break;
			}
			throw new HRScriptExc("Couldn't find object '" + name + "' at " + tokeniser.GetCharPos(tp), tp);
		}
		
		/// <summary>
		/// Declares a variable with no value in the current scope. A non-static variable declared
		/// directly in a class scope goes under its name plus _disable_because_non_stat, which
		/// keeps it out of plain lookups by name in that class; every other variable uses the plain
		/// name.
		/// </summary>
		private void CreateInstance(string name, Type type, int tp, bool stat)
		{
			Instance i = new Instance(type);
			
			i.stat = stat;
			
			if(currentScope.scopeType == "class" && i.stat == false)
			// note that if element already exists, it will be replaced
				currentScope.instances[name + "_disable_because_non_stat"] = i;
			else
				currentScope.instances[name] = i;
		}
		
		/// <summary>
		/// typeName is tried first as a script class, declared as a Scope, then as a .NET type.
		/// </summary>
		private void CreateInstance(string name, string typeName, int tp, bool stat)
		{
			if(GetScopeType(typeName) != null)
			{
				if(GetScopeType(typeName).scopeType != "class")
					throw new HRScriptExc("Only 'class' scopes can be intiantiated at " + tokeniser.GetCharPos(tp), tp);
				else
					CreateInstance(name, typeof(Scope), tp, stat);
			}
			else
			{
				Type t = HRTools.GetType(typeName);
				if(t == null)
					throw new HRScriptExc("Couldn't resolve Type '" + typeName + "' at " + tokeniser.GetCharPos(tp), tp);
				CreateInstance(name, HRTools.GetType(typeName), tp, stat);
			}
		}
		
		/// <summary>
		/// Declares a variable of a one-argument generic type built as in ConstructorCallGeneric.
		/// </summary>
		private void CreateInstanceGeneric(string name, string genericName, string typeName, int tp, bool stat)
		{
			typeName = HRTools.GetType(typeName).FullName;
			Type t = HRTools.GetType(genericName+"`1["+typeName+"]");
			CreateInstance(name, t, tp, stat);
		}
		
		/// <summary>
		/// Same search as GetInstance, but tells whether the name is declared whatever its value.
		/// </summary>
		private bool ExistsInstance(string name)
		{
			if(name == "this" && (currentScope.scopeType == "object_function" || currentScope.scopeType == "object"))
				return true;
			
			Scope scope = currentScope;
			while(true)
			{
				if(scope.instances.ContainsKey(name))
					return true;
				scope = scope.parentScope;
				if(scope == null)
					break;
			}			
			return false;
		}
		
		/// <summary>
		/// Nearest function of that name from currentScope outward, or null.
		/// </summary>
		private Function GetFunction(string name)
		{
			Scope scope = currentScope;
			while(true)
			{
				if(scope.functions.ContainsKey(name))
				{
					return scope.functions[name];
				}
				scope = scope.parentScope;
				if(scope == null)
					return null;				
			}
		}
		
		/// <summary>
		/// start is the token index of the body's "{", where ExecuteFunction resumes decoding. A
		/// second function of the same name in the same scope replaces the first, so there is one
		/// function per name per scope.
		/// </summary>
		private void CreateFunction(string name, Type retType, Type[] argTypes, string[] argNames, int start, bool stat)
		{
			currentScope.functions[name] = new Function(retType, argTypes, argNames, start, stat);
		}
		
		private bool ExistsFunction(string name)
		{
			return ExistsFunctionFromScope(name, currentScope);
		}
		
		/// <summary>
		/// Whether name is a function in s or any scope above it.
		/// </summary>
		private bool ExistsFunctionFromScope(string name, Scope s)
		{
			while(true)
			{
				if(s.functions.ContainsKey(name))
					return true;
				s = s.parentScope;
				if(s == null)
					break;
			}			
			return false;
		}
		
		/// <summary>
		/// The scope declaring the nearest function of that name, or null.
		/// </summary>
		private Scope GetFunctionScope(string name)
		{
			Scope scope = currentScope;
			while(true)
			{
				if(scope.functions.ContainsKey(name))
					return scope;
				scope = scope.parentScope;
				if(scope == null)
					break;
			}			
			return null;
		}
		
		/// <summary>
		/// Calls a script function by name with currentScope on a class or object scope. A name not
		/// found from an object goes to its base: a .NET base object's method by reflection, or the
		/// base script object's functions by recursion. A static function called from an object
		/// runs in the parent class scope, a non-static one can't be called from a class, and a
		/// frame scope holding the arguments is pushed before the body is decoded from its "{".
		/// </summary>
		public object ExecuteFunction(string name, string typeName, Type[] argTypes, object[] argVals, int tp, bool useHighestLevel)
		{
			if(currentScope.scopeType != "class" && currentScope.scopeType != "object")
				throw new HRScriptExc("Function called outsise 'class' or 'object' scope" + tokeniser.GetCharPos(tp), tp);
			
			Scope saveScope = currentScope;
			Function fn = GetFunction(name);
			if(fn == null && currentScope.scopeType == "object" && currentScope.baseClass != null)
			{
				object o = GetEndObject(typeName, tp);
				if(o.GetType() == typeof(Scope) && ((Scope)o).baseClass != null)
					o = ((Scope)o).baseObject;
				System.Reflection.MethodInfo mif = o.GetType().GetMethod(name, TypesForNullArgs(o.GetType(), name, argTypes));
				return mif.Invoke(o, argVals);
			}
			if(fn == null && currentScope.scopeType == "object" && currentScope.baseScope != null)
			{
				currentScope = (Scope)currentScope.baseObject;
				return ExecuteFunction(name, typeName, argTypes, argVals, tp, useHighestLevel);
			}
			if(fn == null)
				throw new HRScriptExc("No function of name '" + name + "' at " + tokeniser.GetCharPos(tp), tp);
			
			if(fn.stat && currentScope.scopeType == "object")
				currentScope = currentScope.parentScope;
			
			if(currentScope.scopeType == "class" && !fn.stat)
				throw new HRScriptExc("Function '" + name + "' isn't static at " + tokeniser.GetCharPos(tp), tp);
			
			if(currentScope.scopeType == "class")
				scopes.Add(new Scope("class_function"));
			if(currentScope.scopeType == "object")
				scopes.Add(new Scope("object_function"));
			
			int frame = scopes.Count-1;
			scopes[frame].parentScope = currentScope;
			currentScope = scopes[frame];

			// Arguments are declared in the frame in order and type checked, with null fitting any
			// parameter type; null argVals skips binding altogether.
			if(argVals != null)
			{
				if(fn.argTypes.Length != argVals.Length)
					throw new HRScriptExc("Wrong number of args for '" + name + "' at " + tokeniser.GetCharPos(tp), tp);
				
				for(int i = 0; i < fn.argTypes.Length; i++)
				{
					if(argVals[i] != null && !(fn.argTypes[i].IsAssignableFrom(argVals[i].GetType())))
						throw new HRScriptExc("Wrong arg type for '" + name + "' at " + tokeniser.GetCharPos(tp), tp);
					CreateInstance(fn.argNames[i], fn.argTypes[i], tp, false);
					SetInstance(fn.argNames[i], argVals[i], tp);
				}
			}
			
			int indSave = fn.start;
			object ret = null;
			try
			{
				DecodeTokens(ref indSave, -1, useHighestLevel);
			}
			catch(HRScriptCtrl hrc)
			{
				// return; without a value ends the call normally. A value return needs a non-null
				// return type and a non-null value assignable to it; break or continue reaching
				// the function is an error.
				if(hrc.type != "return_void")
				{
					if(hrc.type != "return")
						throw new HRScriptExc("Function '" + name + "' used HRScriptCtrl type different of 'return' at " + tokeniser.GetCharPos(tp), tp);
				
					if(fn.retType == null)
						throw new HRScriptExc("Function '" + name + "' doesn't return a value at " + tokeniser.GetCharPos(tp), tp);
					ret = hrc.value;
					if(ret == null)
						throw new HRScriptExc("Function '" + name + "' must return a value at " + tokeniser.GetCharPos(tp), tp);
					if(!(fn.retType.IsAssignableFrom(ret.GetType())))
						throw new HRScriptExc("Wrong return type for '" + name + "' at " + tokeniser.GetCharPos(tp), tp);
				}
			}
			
			// A function with a return type must end in a return carrying a non-null value; only
			// functions registered with a null return type may end without one.
			if(fn.retType != null && ret == null)
				throw new HRScriptExc("Function '" + name + "' must return a value at " + tokeniser.GetCharPos(tp), tp);
			
			// The function frame is popped with any scope still above it, and then the caller's
			// scope is restored from saveScope. saveScope covers the cases where currentScope was
			// moved to a parent or base scope above.
			currentScope = scopes[frame].parentScope;
			scopes.RemoveRange(frame, scopes.Count-frame);
			
			currentScope = saveScope;
			
			return ret;
		}
		
		/// <summary>
		/// Finds a named namespace or class scope for scopeName relative to the nearest enclosing
		/// class or namespace: the candidates are scopeName itself and scopeName qualified by each
		/// prefix of that scope's full name. Example: from inside N.C, Helper matches a scope named
		/// Helper, N.Helper or N.C.Helper, whichever comes first in scopes.
		/// </summary>
		private Scope GetScopeType(string scopeName)
		{
			Scope sr = currentScope;
			while(sr.scopeType != "class" && sr.scopeType != "namespace")
				sr = sr.parentScope;
			
			string[] currentNameSplit = ("." + sr.fullName).Split('.');
			
			for(int i = 0; i < scopes.Count; i++)
			{
				string curName = "";

				for(int j = 0; j < currentNameSplit.Length; j++)
				{
					curName += currentNameSplit[j];
					if(j != 0)curName += ".";				
				
					if(scopes[i].fullName == curName + scopeName)
					{						
						return scopes[i];
					}
				}
			}

			return null;
		}
	}
}
