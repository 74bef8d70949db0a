using System;
using System.IO;
using vallera.system;
using css_plugin.application;
using Xunit;

namespace tests
{
    /// <summary>
    /// The interpreter as the Run menu drives it. Scripts hand their result back through the
    /// environment variable R.
    /// </summary>
    public class InterpreterTest
    {
        static CsInterpretor Run(string script)
        {
            Install.Init();
            Environment.SetEnvironmentVariable("R", null);
            CsInterpretor csi = new CsInterpretor(script);
            csi.runScript();
            return csi;
        }

        static string Result(string script)
        {
            CsInterpretor csi = Run(script);
            Assert.Equal(-1, csi.errorTokenPos);
            return Environment.GetEnvironmentVariable("R");
        }

        [Fact]
        public void StatementsLoopsArraysGenericsCastsAndOperators()
        {
            // Also a for loop whose body calls a function that returns, then a use of a local of
            // Main. Expressions are read right to left: "," + a[1] + a.Length adds 7 and 3 first.
            Assert.Equal("10,3,three,10,10,8,8,3,True", Result(T1));
        }

        [Fact]
        public void ScriptClassesObjectsAndBaseClasses()
        {
            Assert.Equal("rex4System.Windows.Forms.Form, Text: winhi", Result(T2));
        }

        [Fact]
        public void CatchByTypeEventHandlersAndExec()
        {
            CsInterpretor csi = Run(T3);
            Assert.Equal("bad,clicked,", Environment.GetEnvironmentVariable("R"));
            Assert.StartsWith("Exec(/bin/true,x);", csi.GetOutput());
        }

        /// <summary>Main of a class P holding members, with r handed back as the result.</summary>
        static string Script(string members, string body)
        {
            return "using System;\nusing System.Collections.Generic;\nusing System.Windows.Forms;\nclass P\n{\n" + members +
                "\n static void Main()\n {\n  string r = \"\";\n" + body + "\n  Environment.SetEnvironmentVariable(\"R\", r);\n }\n}\n";
        }

        [Theory]
        // Mixed operand types keep their order.
        [InlineData("", "double d = 10.5;\nfloat f = 2.5F;\nr = r + (d - 3) + \",\" + (d / 2) + \",\" + (d % 4) + \",\" + (f - 1);", "7.5,5.25,2.5,1.5")]
        [InlineData("", "double d = 2.5;\nr = r + (d < 3) + \",\" + (d > 3) + \",\" + (d <= 2) + \",\" + (d >= 2);", "True,False,False,True")]
        [InlineData("", "double d = -2.5;\nr = r + d + \",\" + (-d);", "-2.5,2.5")]
        // A for loop tests its condition first; an else follows only the untaken branches.
        [InlineData("", "int n = 0;\nfor (int i = 0; i < 0; i++)\n{\nn++;\n}\nr = r + n;", "0")]
        [InlineData("", "int k = 2;\nif (k == 1)\n{\nr = r + \"one\";\n}\nelse if (k == 2)\n{\nif (k == 5)\n{\nr = r + \"five\";\n}\nr = r + \"two\";\n}\nelse\n{\nr = r + \"other\";\n}", "two")]
        // return and break leave a try block as they do elsewhere; a throw closes the try block.
        [InlineData(" static int F()\n {\n  try\n  {\n   return 1;\n  }\n  catch(Exception e)\n  {\n   return 2;\n  }\n  return 3;\n }",
            "int n = 0;\nfor (int i = 0; i < 3; i++)\n{\ntry\n{\nbreak;\n}\ncatch(Exception e)\n{\nn++;\n}\n}\nr = r + F() + \",\" + n;", "1,0")]
        [InlineData("", "int x = 1;\ntry\n{\nint x = 5;\nthrow new Exception(\"e\");\n}\ncatch(Exception e)\n{\nr = r + \"c\";\n}\nr = r + x;", "c1")]
        // .NET instance fields, null arguments and null stores.
        [InlineData("", "ValueTuple<int> v = new ValueTuple<int>(5);\nr = r + v.Item1;", "5")]
        [InlineData("", "List<string> l = new List<string>();\nl.Add(null);\nException ex = new Exception(null);\nr = r + l.Count;", "1")]
        [InlineData(" class Box\n {\n  string v;\n }", "Box b = new Box();\nb.v = \"x\";\nb.v = null;\nForm f = new Form();\nf.Tag = \"t\";\nf.Tag = null;\nr = r + (b.v == null) + \",\" + (f.Tag == null);", "True,True")]
        public void ScriptsGiveWhatCSharpGives(string members, string body, string expected)
        {
            using (Person.Clicking("OK"))
                Assert.Equal(expected, Result(Script(members, body)));
        }

        [Fact]
        public void ScriptErrorInAnEventHandlerLetsTheCallerGoOn()
        {
            string script = Script(" static void Bad(object sender, EventArgs e)\n {\n  int x = zz;\n }",
                "Button b = new Button();\nb.Click += new EventHandler(Bad);\nb.PerformClick();\nr = r + \"after\";");
            using (Person person = Person.Clicking("OK"))
            {
                Run(script);
                Assert.Contains("Compile time error", person.Titles);
            }
            Assert.Equal("after", Environment.GetEnvironmentVariable("R"));
        }

        const string Prelude = "using System;\nclass P\n{\n static int Twice(int n)\n {\n  return n * 2;\n }\n int Inst()\n {\n  return 1;\n }\n";

        [Theory]
        [InlineData(" static void Main()\n {\n  int x = 0;\n  x = \"s\";\n }\n}", ";", "can't be affected to LHS 'x'")]
        [InlineData(" static void Main()\n {\n  int x = Twice(\"a\");\n }\n}", ";", "Wrong arg type for 'Twice'")]
        [InlineData(" static void Main()\n {\n  int x = Twice(1, 2);\n }\n}", ";", "Wrong number of args for 'Twice'")]
        [InlineData(" static void Main()\n {\n  int x = Inst();\n }\n}", ";", "Function 'Inst' isn't static")]
        [InlineData(" void Main()\n {\n }\n}", "{", "Main must be declared static")]
        [InlineData(" static void Main()\n {\n  int x = y;\n }\n}", "y", "Unknown type/token 'y'")]
        public void ErrorsAreReportedAtTheirToken(string main, string token, string message)
        {
            string script = Prelude + main;
            CsInterpretor csi;
            using (Person person = Person.Clicking("OK"))
            {
                csi = Run(script);
                Assert.Contains("Compile time error", person.Titles);
            }
            Assert.Equal(token, script.Substring(csi.errorTokenPos, csi.errorTokenLength));
            string[] log = File.ReadAllLines(HRConfig.logFile);
            Assert.Contains(message, log[log.Length - 2]);
        }

        const string T1 = @"using System;
using System.Collections.Generic;
namespace Test
{
    class Prog
    {
        static int Twice(int n)
        {
            return n * 2;
        }
        static void Main()
        {
            string r = """";
            int total = 0;
            for (int i = 0; i < 5; i++)
            {
                if (i == 1)
                {
                    continue;
                }
                if (i == 4)
                {
                    break;
                }
                total += Twice(i);
            }
            r = r + total;
            int w = 0;
            while (w < 3)
            {
                w++;
            }
            r = r + "","" + w;
            if (w > 5)
            {
                r = r + "",big"";
            }
            else if (w == 3)
            {
                r = r + "",three"";
            }
            else
            {
                r = r + "",small"";
            }
            int[] a = new int[]{4, 5, 6};
            a[1] = 7;
            r = r + "","" + a[1] + a.Length;
            List<int> l = new List<int>();
            l.Add(9);
            r = r + "","" + l.Count + l[0];
            double d = 7.5;
            int c = (int)d;
            r = r + "","" + c + "","" + (1 << 3) + "","" + (7 % 4) + "","" + (true && !false);
            Environment.SetEnvironmentVariable(""R"", r);
        }
    }
}
";

        const string T2 = @"using System;
using System.Windows.Forms;
namespace Test
{
    class Animal
    {
        string name;
        Animal(string n)
        {
            name = n;
        }
        string Name()
        {
            return name;
        }
    }
    class Dog : Animal
    {
        int legs;
        Dog(int l)
        {
            legs = l;
        }
        int Legs()
        {
            return this.legs;
        }
    }
    class Window : Form
    {
        void Title(string t)
        {
            this.Text = t;
        }
    }
    class Prog
    {
        static string Say()
        {
            string s = ""hi"";
            return s;
        }
        static void Main()
        {
            Animal a = new Animal(""rex"");
            Dog d = new Dog(4);
            Window w = new Window();
            w.Title(""win"");
            string t = w.ToString();
            string r = a.Name() + d.Legs() + t + Prog.Say();
            Environment.SetEnvironmentVariable(""R"", r);
        }
    }
}
";

        const string T3 = @"using System;
using System.Windows.Forms;
namespace Test
{
    class Prog
    {
        static string r = """";
        static void Clicked(object sender, EventArgs e)
        {
            r = r + ""clicked,"";
        }
        static void Main()
        {
            try
            {
                throw new InvalidOperationException(""bad"");
            }
            catch(ArgumentException e)
            {
                r = r + ""wrong,"";
            }
            catch(InvalidOperationException e)
            {
                r = r + e.Message + "","";
            }
            Button b = new Button();
            b.Click += new EventHandler(Clicked);
            b.PerformClick();
            Exec(""/bin/true"", ""x"");
            Environment.SetEnvironmentVariable(""R"", r);
        }
    }
}
";
    }
}
