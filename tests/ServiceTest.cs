using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using vallera.element_manager;
using vallera.system;
using vallera.ws_wrapper;
using Xunit;

namespace tests
{
    /// <summary>The a2im_web stand-in, started from a copy of its built folder.</summary>
    public class Server : IDisposable
    {
        public readonly string Folder;
        public readonly string Url;

        public Server()
        {
            string built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/a2im_web"));
            Folder = Path.Combine(Path.GetTempPath(), "a2im_" + Guid.NewGuid().ToString("N"), "a2im_web") + "/";
            Install.Copy(built, Folder);
            if (Directory.Exists(Folder + "run"))
                Directory.Delete(Folder + "run", true);
            foreach (string f in Directory.GetFiles(Folder + "Elements"))
                File.Delete(f);
            int port = Free(3523) ? 3523 : FreePort();
            Script("start " + port + " " + FreePort() + " " + Folder);
            Url = "http://127.0.0.1:" + port + "/a2im_web/";
        }

        static bool Free(int port)
        {
            try
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, port);
                l.Start();
                l.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Script(string args)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash", Folder + "a2im_web.sh " + args);
            start.UseShellExecute = false;
            Process p = Process.Start(start);
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        /// <summary>Points the client at this server.</summary>
        public void Use()
        {
            Install.ClearElements();
            HRConfig.wsUrl = Url;
        }

        public void Dispose()
        {
            Script("stop " + Folder);
        }
    }

    public class ServiceTest : IClassFixture<Server>
    {
        readonly Server server;

        public ServiceTest(Server s)
        {
            server = s;
            server.Use();
        }

        [Fact]
        public void SupportCallsReturnWhatTheServerComputed()
        {
            HRSupportWrapper ws = HRTools.GetHRSupportWS();
            Assert.Equal(new[] { "css_plugin_a2im_dll_version24" }, ws.LoadPlugins(1));
            Assert.Equal(new[] { "CSS" }, ws.LoadPlugins(0));
            Assert.Empty(ws.GetEnabledPlugins("ann", "acme", "pw"));
            Assert.False(ws.IsUsingDB());
            ws.GenerateXML();
            Assert.Equal(1, ws.PerformUpdate("bob", "acme"));
            Assert.Single(HRTools.GetHRElemFactoryWS().GetElementFilesFromMetaUI("DataUpdate", "acme"));
            using (Person person = Person.Clicking("OK"))
            {
                Assert.Throws<TargetInvocationException>(() => ws.GenerateDB());
                Assert.Equal(new[] { "Server pb", "Server pb" }, person.Titles.ToArray());
            }
        }

        [Fact]
        public void ElementFactoryCallsReturnWhatTheServerComputed()
        {
            HRElemFactoryWrapper ws = HRTools.GetHRElemFactoryWS();
            Assert.Equal(4, ws.GetNbMetaElementFiles());
            Assert.Contains(ws.GetMetaElementFileAt(0), new[] { "Authorisation", "DataUpdate", "Link1to1", "common" });
            string a = ws.CreateElement("Link1to1", "bob", "acme", null);
            string b = ws.CreateElement("Link1to1", "ann", "other", null);
            Assert.Equal(new[] { a }, ws.GetElementFilesFromMetaUI("Link1to1", "acme"));
            Assert.Equal(new[] { b }, ws.GetElementFilesContainingEntryUI_old("HRE/Link1to1", "other"));
            string[] both = ws.GetElementFilesContainingEntryUI2(new string[][] { new string[] { "HRE/Link1to1/ElementIN1", null } }, null);
            Array.Sort(both);
            Assert.Equal(new[] { a, b }, both);
            Assert.Equal(new[] { b }, ws.GetElementFilesContainingEntryUI2(new string[][] { new string[] { "HRE/Common/CreatedBy", "ann" } }, null));

            HRElementImpl e = new HRElementImpl(ws.GetElementUI(a));
            Assert.Equal("bob", e.GetEntryValueAt("HRE/Common/CreatedBy"));
            Assert.Equal(new string(ws.GetElementUI(a)), new string(ws.GetElementIN(HRTools.GetINFromUI(a))));
            Assert.Equal("ann", new HRElementImpl(ws.Instantiate("DataUpdate", "ann", "acme")).GetEntryValueAt("HRE/Common/CreatedBy"));

            e.SetEntryValueAt("HRE/Link1to1/ElementIN1", "changed");
            ws.SaveElementUI("bob", e.GetUI(), e.SerialiseHRElementImpl(), null);
            Assert.Equal("changed", new HRElementImpl(ws.GetElementUI(a)).GetEntryValueAt("HRE/Link1to1/ElementIN1"));
            e = new HRElementImpl(ws.GetElementUI(a));
            e.SetEntryValueAt("HRE/Link1to1/ElementIN1", "again");
            ws.SaveElementUI("bob", e.GetUI(), e.SerialiseHRElementImpl(), null);
            ws.RollbackElementUI("bob", a, "HRE/History1", null);
            Assert.Equal("changed", new HRElementImpl(ws.GetElementUI(a)).GetEntryValueAt("HRE/Link1to1/ElementIN1"));

            ws.CreateLink1to1Element(a, b, "pair", "bob", "acme", null);
            Assert.Equal(new[] { HRTools.GetINFromUI(b) }, ws.GetElementFilesLinkedTo(a, "pair"));
            ws.DeleteElementUI(b);
            Assert.Empty(ws.GetElementFilesContainingEntryUI_old("HRE/Link1to1", "other"));
        }

        [Fact]
        public void ListSizeGrowsAndShrinksFromTheMetaElementPrototype()
        {
            HRElementImpl e = new HRElementImpl(HRElementFactoryImpl.GetInstance().Instantiate("Authorisation", "bob", "acme"));
            e.SetEntryValueAt("HRE/Authorisation/AuthorisationList", "0");
            Assert.Equal(-1, e.ContainsEntry("HRE/Authorisation/AuthorisationList/Authorisation"));
            e.SetEntryValueAt("HRE/Authorisation/AuthorisationList", "2");
            Assert.Equal("2", e.GetEntryValueAt("HRE/Authorisation/AuthorisationList"));
            e.SetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation1/User", "ann");
            e.SetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation1/ModuleList", "1");
            Assert.Equal("0", e.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation1/ModuleList/Module0/Level"));
            e.SetEntryValueAt("HRE/Authorisation/AuthorisationList", "1");
            Assert.Equal("1", e.GetEntryValueAt("HRE/Authorisation/AuthorisationList"));
            Assert.Equal(-1, e.ContainsEntry("HRE/Authorisation/AuthorisationList/Authorisation1"));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Authorisation/AuthorisationList", "two"));
        }

        [Fact]
        public void TransactionCommitsAndRollsBack()
        {
            HRTransactionWS t = new HRTransactionWS("bob");
            string a = t.CreateElement("Link1to1", "bob", "acme");
            string b = t.CreateElement("Link1to1", "bob", "acme");
            HRElementImpl e = new HRElementImpl(HRTools.GetHRElemFactoryWS().GetElementUI(a));
            e.SetEntryValueAt("HRE/Link1to1/ElementIN2", "kept");
            t.SaveElem(e, "bob");
            Assert.False(t.IsClosed());
            Assert.EndsWith("_open", t.Get());
            Assert.True(new HRTransactionWS("bob", t.Get()).IsSameID(t.Get()));
            t.Commit();
            Assert.True(t.IsClosed());
            Assert.EndsWith("_closed", t.Get());
            Assert.Equal("kept", new HRElementImpl(HRTools.GetHRElemFactoryWS().GetElementUI(a)).GetEntryValueAt("HRE/Link1to1/ElementIN2"));

            HRTransactionWS t2 = new HRTransactionWS("bob");
            t2.CreateLink1to1Element(a, b, "tpair", "bob", "acme");
            Assert.Equal(new[] { HRTools.GetINFromUI(b) }, HRTools.GetHRElemFactoryWS().GetElementFilesLinkedTo(a, "tpair"));
            t2.Rollback();
            Assert.Empty(HRTools.GetHRElemFactoryWS().GetElementFilesLinkedTo(a, "tpair"));
            Assert.Throws<HRException>(() => new HRTransactionWS().Get());
        }

        [Fact]
        public void AnswerThatDoesNotDeserialiseIsTriedThreeTimes()
        {
            TcpListener broken = new TcpListener(IPAddress.Loopback, 0);
            broken.Start();
            int requests = 0;
            System.Threading.Thread answer = new System.Threading.Thread(() =>
            {
                for (; requests < 3; requests++)
                    using (TcpClient c = broken.AcceptTcpClient())
                    {
                        NetworkStream st = c.GetStream();
                        st.Read(new byte[65536], 0, 65536);
                        string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                            + "<IsUsingDBResponse xmlns=\"http://tempuri.org/\"><IsUsingDBResult>maybe</IsUsingDBResult></IsUsingDBResponse></soap:Body></soap:Envelope>";
                        byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                            + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        st.Write(reply, 0, reply.Length);
                    }
            });
            answer.Start();
            HRConfig.wsUrl = "http://127.0.0.1:" + ((IPEndPoint)broken.LocalEndpoint).Port + "/a2im_web/";
            using (Person person = Person.Clicking("OK"))
            {
                TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => HRTools.GetHRSupportWS().IsUsingDB());
                Assert.StartsWith("There is an error in XML document", e.InnerException.Message);
                Assert.Equal(6, person.Titles.Count);
            }
            answer.Join(10000);
            broken.Stop();
            Assert.Equal(3, requests);
        }

        [Fact]
        public void CallsToAServerThatIsNotThereFailAtOnce()
        {
            HRConfig.wsUrl = "http://127.0.0.1:1/a2im_web/";
            using (Person person = Person.Clicking("OK"))
            {
                Assert.Throws<TargetInvocationException>(() => HRTools.GetHRSupportWS().IsUsingDB());
                Assert.Equal(2, person.Titles.Count);
            }
        }
    }
}
