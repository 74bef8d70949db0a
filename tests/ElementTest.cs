using System.Collections.Generic;
using System.IO;
using System.Xml;
using vallera.element_manager;
using vallera.system;
using Xunit;

namespace tests
{
    /// <summary>The element factory and element fields, on the installed meta elements.</summary>
    public class ElementTest
    {
        static HRElementFactoryImpl Factory()
        {
            Install.ClearElements();
            return HRElementFactoryImpl.GetInstance();
        }

        static HRElementImpl Element(string ui)
        {
            return new HRElementImpl(HRElementFactoryImpl.GetInstance().GetElementUI(ui));
        }

        [Fact]
        public void CreateFindReadAndDelete()
        {
            HRElementFactoryImpl f = Factory();
            string a = f.CreateElement("DataUpdate", "bob", "acme", null);
            int id = f.GenerateNewId() - 1;
            Assert.Equal("DataUpdate_" + id + "(DataUpdate_" + id + ")", a);
            string b = f.CreateElement("Link1to1", "ann", "other", null);

            Assert.Equal(new List<string> { a }, f.GetElementFilesFromMetaUI("DataUpdate", "acme"));
            Assert.Empty(f.GetElementFilesFromMetaUI("DataUpdate", "other"));
            Assert.Equal(new List<string> { b }, f.GetElementFilesContainingEntryUI_old("HRE/Link1to1/ElementIN1", "other"));

            HRElementImpl e = Element(a);
            Assert.Equal("bob", e.GetEntryValueAt("HRE/Common/CreatedBy"));
            Assert.Equal("HRID_" + id, e.GetEntryValueAt("HRE/Common/ElementID"));
            Assert.Equal("1", e.GetAttributeValueAt("HRE/DataUpdate", "version"));
            Assert.Equal(new string(f.GetElementUI(a)), new string(f.GetElementIN("DataUpdate_" + id)));
            Assert.Contains("<CreatedBy t=\"rns\">bob</CreatedBy>", new string(f.GetElementContent("DataUpdate_" + id + ".xml")));
            Assert.Contains("<ElementIN1 t=\"ws\"", new string(f.GetMetaElementContent("Link1to1.xml")));
            Assert.Contains("Link1to1.xml", f.GetAllMetaElementNames());
            Assert.Equal(2, f.GetAllElementNames().Length);
            Assert.Equal("anyone", new HRElementImpl(f.Instantiate("Link1to1", "anyone", "acme")).GetEntryValueAt("HRE/Common/CreatedBy"));

            f.DeleteElementUI(a);
            Assert.Equal(new[] { HRTools.GetINFromUI(b) + ".xml" }, f.GetAllElementNames());
        }

        [Fact]
        public void MatchersHonourNullValuesAndCorp()
        {
            HRElementFactoryImpl f = Factory();
            string a = f.CreateElement("Link1to1", "bob", "acme", null);
            string b = f.CreateElement("Link1to1", "bob", "other", null);
            List<string[]> m = new List<string[]> { new string[] { "HRE/Link1to1", null } };
            Assert.Equal(2, f.GetElementFilesContainingEntryUI2(m, null).Count);
            Assert.Equal(new List<string> { b }, f.GetElementFilesContainingEntryUI2(m, "other"));
            m.Add(new string[] { "HRE/Common/CreatedBy", "" });
            Assert.Equal(2, f.GetElementFilesContainingEntryUI2(m, null).Count);
            m.Add(new string[] { "HRE/Common/Name", HRTools.GetINFromUI(a) });
            Assert.Equal(new List<string> { a }, f.GetElementFilesContainingEntryUI2(m, null));
            m.Add(new string[] { "HRE/Missing", null });
            Assert.Empty(f.GetElementFilesContainingEntryUI2(m, null));
        }

        [Fact]
        public void LinksTwoElements()
        {
            HRElementFactoryImpl f = Factory();
            string a = f.CreateElement("DataUpdate", "bob", "acme", null);
            string b = f.CreateElement("DataUpdate", "bob", "acme", null);
            string c = f.CreateElement("DataUpdate", "bob", "acme", null);
            f.CreateLink1to1Element(c, b, "owner", "bob", "acme", null);
            string link = f.CreateLink1to1Element(a, b, "owner", "bob", "acme", null);
            HRElementImpl l = Element(link);
            Assert.Equal(HRTools.GetINFromUI(a), l.GetEntryValueAt("HRE/Link1to1/ElementIN1"));
            Assert.Equal(new List<string> { HRTools.GetINFromUI(b) }, f.GetElementFilesLinkedTo(a, "owner"));
            Assert.Equal(new List<string> { HRTools.GetINFromUI(c), HRTools.GetINFromUI(a) }, f.GetElementFilesLinkedTo(b, "owner"));
            Assert.Empty(f.GetElementFilesLinkedTo(a, "friend"));
        }

        [Fact]
        public void SaveKeepsChangesAsHistoryAndRollbackRestoresThem()
        {
            HRElementFactoryImpl f = Factory();
            string a = f.CreateElement("Link1to1", "bob", "acme", null);
            HRElementImpl e = Element(a);
            e.SetEntryValueAt("HRE/Link1to1/ElementIN1", "first");
            f.SaveElementUI("bob", e.GetUI(), e.SerialiseHRElementImpl(), null);
            e = Element(a);
            e.SetEntryValueAt("HRE/Link1to1/ElementIN1", "second");
            f.SaveElementUI("ann", e.GetUI(), e.SerialiseHRElementImpl(), "42.5_open");

            e = Element(a);
            List<string> histories, transactions;
            e.GetHistories(out histories, out transactions);
            Assert.Equal(new List<string> { "HRE/History0", "HRE/History1" }, histories);
            Assert.Equal(new List<string> { "42.5_open" }, transactions);
            // The snapshot holds only what changed.
            Assert.Equal("first", e.GetEntryValueAt("HRE/History1/HRE/Link1to1/ElementIN1"));
            Assert.Equal(-1, e.ContainsEntry("HRE/History1/HRE/Common/Corp"));

            Assert.Throws<HRException>(() => f.RollbackElementUI("bob", a, "HRE/History0", null));
            f.RollbackElementUI("bob", a, null, "42.5_closed");
            e = Element(a);
            Assert.Equal("first", e.GetEntryValueAt("HRE/Link1to1/ElementIN1"));
            f.RollbackElementUI("bob", a, "HRE/History0", null);
            // With no history left the element is gone.
            Assert.Empty(f.GetAllElementNames());
        }

        [Fact]
        public void RollingBackTheLastHistoryDeletesTheElementsOwnFile()
        {
            HRElementFactoryImpl f = Factory();
            string a = f.CreateElement("Link1to1", "bob", "acme", null);
            // A copy saved under another file keeps the name of the original.
            HRElementImpl copy = Element(a);
            copy.SetXMLFileName("Link1to1_77");
            copy.Save("bob", null);
            copy.SetEntryValueAt("HRE/Link1to1/ElementIN1", "first");
            copy.Save("bob", null);
            f.RollbackElementUI("bob", copy.GetUI(), "HRE/History0", null);
            Assert.Equal(new[] { HRTools.GetINFromUI(a) + ".xml" }, f.GetAllElementNames());
        }

        [Fact]
        public void TypedSetChecksEachType()
        {
            HRElementImpl e = new HRElementImpl(HRElementFactoryImpl.GetInstance().Instantiate("Link1to1", "bob", "acme"));
            e.AddEntry("HRE/Link1to1", null, "Rate", "wr");
            e.AddEntry(null, "HRE/Link1to1/Rate", "Span", "wi-i");
            e.AddEntry("HRE/Link1to1", null, "Count", "wi");
            e.AddEntry("HRE/Link1to1", null, "Note", "wns");
            Assert.Throws<HRException>(() => e.AddEntry(null, null, "X", "ws"));
            e.SetEntryValueAt("HRE/Link1to1/Rate", "1.5");
            e.SetEntryValueAt("HRE/Link1to1/Span", "3-7");
            e.SetEntryValueAt("HRE/Link1to1/Count", "12");
            e.SetEntryValueAt("HRE/Link1to1/Note", "");
            Assert.Equal("3-7", e.GetEntryValueAt("HRE/Link1to1/Span"));
            string xml = new string(e.SerialiseHRElementImpl());
            Assert.True(xml.IndexOf("<Span") < xml.IndexOf("<Rate"));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Link1to1/Rate", "x"));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Link1to1/Span", "-3-7"));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Link1to1/Count", "1.5"));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Link1to1/ElementIN1", ""));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Link1to1", "x"));
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Nowhere", "x"));
            // Write protection, and the forced set past it.
            Assert.Throws<HRException>(() => e.SetEntryValueAt("HRE/Common/Corp", "x"));
            e.SetEntryValueAtForce("HRE/Common/Corp", "x");
            Assert.Equal("x", e.GetEntryValueAt("HRE/Common/Corp"));
            e.SuppressEntry("HRE/Link1to1/Count");
            Assert.Equal(-1, e.ContainsEntry("HRE/Link1to1/Count"));
        }

        [Fact]
        public void AppendCopyExportAndSerialise()
        {
            HRElementFactoryImpl f = Factory();
            HRElementImpl a = Element(f.CreateElement("Link1to1", "bob", "acme", null));
            HRElementImpl b = new HRElementImpl(f.Instantiate("Link1to1", "ann", "other"));
            b.SetEntryValueAt("HRE/Link1to1/ElementIN2", "two");
            b.AppendOther(a, "HRE/Common/Corp", "HRE/Extra/Copy", false);
            Assert.Equal("acme", new HRElementImpl(b.SerialiseHRElementImpl()).GetEntryValueAt("HRE/Extra/Copy/Corp"));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Mark/>");
            b.AppendNode("HRE/Extra", doc.DocumentElement, -1);
            Assert.Equal("HRE/Mark", b.GetEntryAt(b.GetNbEntries() - 1));
            Assert.Throws<HRException>(() => b.AppendNode(null, doc.DocumentElement, 1));
            Assert.Throws<HRException>(() => b.AppendNode("HRE/None", doc.DocumentElement));

            a.CopyFieldToField(b);
            Assert.Equal("two", a.GetEntryValueAt("HRE/Link1to1/ElementIN2"));
            Assert.Equal("other", a.GetEntryValueAt("HRE/Common/Corp"));

            a.LinkToXSL("show.xsl");
            string export = Install.Root + "export.xml";
            a.SaveExport(export, "bob", null);
            Assert.Contains("<?xml-stylesheet type='text/xsl' href='show.xsl'?>", File.ReadAllText(export));

            HRElementImpl c = new HRElementImpl(a.SerialiseHRElementImpl());
            Assert.Equal(a.GetUI(), c.GetUI());
            Assert.Equal("two", c.GetEntryValueAt("HRE/Link1to1/ElementIN2"));
        }

        [Fact]
        public void NamesThatClimbOutOfTheirFolderAreRefused()
        {
            HRElementFactoryImpl f = Factory();
            Assert.Throws<HRException>(() => f.Instantiate("../MetaElements/common", "bob", "acme"));
            Assert.Throws<HRException>(() => f.GetElementIN("/etc/passwd"));
            Assert.Throws<HRException>(() => f.GetElementContent("../config.xml"));
            Assert.Throws<HRException>(() => f.GetMetaElementContent("../config.xml"));
            Assert.Throws<HRException>(() => f.DeleteElementUI("x(../config)"));
        }
    }
}
