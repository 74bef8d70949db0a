using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using vallera.system;

namespace vallera.tokeniser
{
    /*****************************   Tokeniser    *********************************/
    public class Tokeniser
    {
        private string script;
        private List<string> tokens; //this is the output of the tokeniser
        //used to store the position of the tokens so that error messages can be 
        //thrown correctly
        private List<int> tokensPos = new List<int>();

        /// <summary>
        /// Tokenise must be called before the token accessors are used.
        /// </summary>
        public Tokeniser(string scriptTmp)
        {
            tokensPos.Clear();
            tokens = new List<string>();
            script = scriptTmp;
        }

        public void GetTokenPos(int i, ref int pos, ref int length)
        {
            pos = tokensPos[i];
            length = tokens[i].Length;
        }

        /// <summary>
        /// Returns "line;column" for a token. Both are counted from 1 and include the token's first
        /// character. Existing '/' characters are first turned into ';' so that only the newline
        /// markers split lines. Example: "ab\ncd" with a token at index 3 gives "2;1".
        /// </summary>
        public string GetCharPos(int i)
        {
            i = tokensPos[i];
            if (i >= script.Length)
                throw new HRException("index greater then string length", true);
            string bscript = script.Replace("/", ";");
            string scriptN = null;

            // Newline forms other than one or two characters leave scriptN null, and Substring
            // then throws.
            if (HRTools.newLine.Length == 1)
                scriptN = bscript.Replace(HRTools.newLine, "/"); //substitute for "\n"
            // For "\r\n", ";/" keeps the string the same length, so index i still points at the
            // same character.
            if (HRTools.newLine.Length == 2)
                scriptN = bscript.Replace(HRTools.newLine, ";/");//substitute for "\r\n"

            string subscript = scriptN.Substring(0, i + 1);
            string[] vals = subscript.Split('/');
            return vals.Length + ";" + vals[vals.Length - 1].Length;
        }
     

        /**
         * Strips out comments, new lines, globalisers
         */
        public bool Tokenise()
        {
            //these are multi-char globalisers
            string[] globalisers = {
                            "\"" , "\"", 
                            "//" , "\n",//use for comments
                            "/*" , "*/",//use for comments
                            "#region" , "\n",//use for code collaps
                            "#endregion" , "\n"//use for code collaps
                         };

            //these are the operators
            string[] ops = {
                        " ", "\n",
                        "//", "/*", "*/", "#region", "#endregion",
                        ";", ",", ":",
                        "using", "namespace",
                        "(", ")", "{", "}",

                        "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "<<=", ">>=",
                        "<<", ">>", "<=", ">=", "==", "!=", "<", ">", "=", "++", "--",
                        "\"", "'",
                        "+", "-", "/",  "*", "%",  "&&", "||", "&", "|", "^", "!", "~",
                        "[", "]"
                         };

            //tokenise comments
            char[] scriptc = script.ToCharArray();
            MatchCollection com1s = Regex.Matches(script, @"/\*");
            MatchCollection com2s = Regex.Matches(script, @"\*/");
            if (com1s.Count != com2s.Count)
                throw new HRException("Number of '/*' and '*/' don't match... ", true);
            // The blanking applies to scriptc, but the loop below reads cscript, which is taken
            // from script. Comments are therefore handled by the globaliser scan, not by this
            // blanking.
            for (int i = 0; i < com1s.Count; i++) //identify comments, erase comment and replace with spaces
                for (int j = com1s[i].Index; j < com2s[i].Index + 2; j++)
                    scriptc[j] = ' ';
            //tokenise single line ignore comments
            MatchCollection comsls = Regex.Matches(script, @"//.*"); //single comments handling
            for (int i = 0; i < comsls.Count; i++)
                for (int j = 0; j < comsls[i].Length; j++)
                    scriptc[j + comsls[i].Index] = ' ';

            //tokenise regions
            comsls = Regex.Matches(script, "#region.*");
            for (int i = 0; i < comsls.Count; i++)
                for (int j = 0; j < comsls[i].Length; j++)
                    scriptc[j + comsls[i].Index] = ' ';

            //for Windows formatting
            string cscript = script;
            // Each "\r" becomes "\n", so "\r\n" yields two newline tokens. The string length does
            // not change, so positions still match script.
            cscript = cscript.Replace("\r", "\n");
            //tokenise multichar globalisers
            int ii = 0;
            try
            {
                while (true)
                {
                    //get position from latest index
                    int pos = ii;
                    if (pos >= cscript.Length) break;//last token found
                    //find the next token
                    ii = -1;
                    int indx = -1;
                    for (int i = 0; i < ops.Length; i++)
                    {
                        //find the next index of the operator in the string
                        //search should start from the last token found i.e. pos
                        int nIndxT = 0;

                        // Once a candidate has been found, later operators are searched only
                        // before it, so the earliest match wins. A tie keeps the operator listed
                        // first, which is why "<<=" must come before "<<" and "<".
                        if (ii != -1)
                            nIndxT = cscript.IndexOf(ops[i], pos, ii - pos);
                        else
                            nIndxT = cscript.IndexOf(ops[i], pos);

                        //pick up the smallest index in the string in relation
                        //to all the operators
                        if (nIndxT != -1)
                            if (ii == -1 || ii > nIndxT)
                            {
                                ii = nIndxT; //store the index in the string
                                indx = i;//store the index in the operator array
                            }
                    }
                    if (ii == -1 || indx == -1) //last token found, the text after the last operator
                    {
                        tokens.Add(cscript.Substring(pos));
                        tokensPos.Add(pos);
                        break;
                    }

                    //get rid of unnecessary tokens
                    string t1 = cscript.Substring(pos, ii - pos);
                    if (t1.Length > 0)
                    {
                        tokens.Add(cscript.Substring(pos, ii - pos));
                        tokensPos.Add(pos);
                    }

                    tokens.Add("" + ops[indx]);
                    tokensPos.Add(ii);
                    int wordLength = ops[indx].Length;//operator length to avoid matching words in the operator later

                    for (int i = 0; i < globalisers.Length; i += 2)
                    {
                        if (tokens[tokens.Count - 1] == globalisers[i])
                        {
                            // Skips the opening mark and finds the closing one. For a quote, a
                            // closing '"' preceded by an odd number of '\' is skipped. The closing
                            // "\n" of "//" and "#region" is kept as its own token.
                            pos = ii + globalisers[i].Length;
                            if (pos >= cscript.Length) throw new HRException( "Missing closing 'globalisers' to match at "+GetCharPos(tokensPos.Count -1),true);

                            //get the position of the first occurrence of "open 'globalisers'" string in the string
                            int pos2 = pos;
                            while (true)
                            {
                                ii = cscript.IndexOf(globalisers[i + 1], pos2);
                                if (ii == -1) throw new HRException("Missing closing quotes to match at " + GetCharPos(tokensPos.Count - 1), true);
                                int nbBackslashes = 0;
                                while (globalisers[i] == "\"" && cscript[ii - 1 - nbBackslashes] == '\\') nbBackslashes++;
                                if (nbBackslashes % 2 == 1) //is com not \" -> such tokens must be captured as well
                                {
                                    pos2 = ii + 1; continue;
                                }
                                break;
                            }

                            //extract globaliser word and make it a token
                            string gTmp = cscript.Substring(pos, ii - pos);
                            // This test is always true, so an empty string such as "" still
                            // produces a token.
                            if (gTmp.Length >= 0)
                            {
                                //use to identidy "space" in string
                                if (gTmp == " ")
                                    tokens.Add("JALVIREN_SOFTWARE_this_is_one_space");
                                else
                                    tokens.Add(gTmp);

                                //edit all "shown" special character here
                                if (globalisers[i] == "\"")
                                {

                                    // An escaped backslash is set aside first, so that the backslash
                                    // it leaves does not start another escape. "\r\n" is replaced
                                    // next so that it becomes one newline rather than two.
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\\\", "\uFFFF");
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\r\\n", HRTools.newLine);
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\n", HRTools.newLine);
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\r", HRTools.newLine);
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\f", HRTools.newLine);
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\a", "\a");
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\b", "\b");
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\t", "\t");
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\v", "\v");


                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\\\"", "\"");
                                    tokens[tokens.Count - 1] = tokens[tokens.Count - 1].Replace("\uFFFF", "\\");
                                }                                
                                    
                                tokensPos.Add(pos);
                            }
                            if (ops[indx] == "//") tokens.Add("//");
                            else
                                if (ops[indx] == "#region") tokens.Add("#region");
                                else
                                    if (ops[indx] == "#endregion") tokens.Add("#endregion");
                                    else
                                        tokens.Add("" + globalisers[i + 1]);
                            // A position is added for each token (text, content, closing mark), so
                            // tokensPos stays aligned with tokens.
                            tokensPos.Add(ii); //add position for opg closing op
                            wordLength = globalisers[i + 1].Length; //used to get pos of token in string
                            break;
                        }
                    }
                    // Moves past the operator or closing mark so the scan does not match inside it
                    // again.
                    ii += wordLength;
                    continue;
                } //end while
            }
            catch (HRException)
            {
                return false;
            }

            //remove redundant global space char
            for (int i = 0; i < tokens.Count; i++)
                if (tokens[i] == "\n")
                    tokens[i] = " ";
            for (int i = 0; i < tokens.Count; i++)
                if (tokens[i] == "\r")
                    tokens[i] = " ";

            // After spaces are removed around an operator at i, i is moved back by the number of
            // spaces removed on the left so that it keeps pointing at the same operator. Because "
            // " is itself in ops, runs of spaces collapse too.
            for (int i = 0; i < tokens.Count; i++)
                for (int j = 0; j < ops.Length; j++)
                {
                    if (tokens[i] == ops[j])
                    {//if the current token is a parentheses remove spaces ise works
                        int l = i - 1; //=> go to the token to the left
                        int h = i + 1; //=> go to the token to the right 
                        while (h < tokens.Count && tokens[h] == " ") h++; //while right is space go to the next from right
                        while (l >= 0 && tokens[l] == " ") l--; //while left is space go to the next to the left

                        if (h > i + 1)
                        {
                            tokens.RemoveRange(i + 1, (h - 1) - i); //remove spaces
                            tokensPos.RemoveRange(i + 1, (h - 1) - i);
                        }
                        if (i - 1 > l)
                        {
                            tokens.RemoveRange(l + 1, (i - 1) - l); //remove spaces
                            tokensPos.RemoveRange(l + 1, (i - 1) - l);
                            i = i - (i - 1 - l);//make sure the global access is correct
                        }

                    }
                }

            //remove the space tag from the tokens so the user does not see it
            for (int j = 0; j < tokens.Count; j++)
                if (tokens[j] == "JALVIREN_SOFTWARE_this_is_one_space")
                    tokens[j] = " ";
            //remove consequetive ; from the token list
            //be carefull because a single ; should be left behind
            for (int i = 0; i < tokens.Count - 1; i++)
            {
                // Keeps the first ';' of each run. The loop bound skips the last token, which can
                // never start a run.
                if (tokens[i] == ";")
                {
                    int j = i + 1;
                    while (j < tokens.Count && tokens[j] == ";") j++;//move to the next token right if ;
                    if (j > i + 1)
                    {
                        tokens.RemoveRange(i + 1, (j - 1) - i);
                        tokensPos.RemoveRange(i + 1, (j - 1) - i);
                    }
                }
            }
            return true;
        }

        public int GetNbTokens()
        {
            return tokens.Count;
        }

        public string GetTokenAt(int i)
        {
            return tokens[i];
        }

        public void SetTokenAt(int i, string t)
        {
            tokens[i] = t;
        }
    }
}
