/*
 * Keeps one XML record in memory and moves it to and from files in the configured elements folder.
 * Slash paths such as "HRE/Common/Name" address its nodes, which are called entries. Instantiate
 * builds a record from the shared common.xml plus a meta-element file. Create then empties its
 * lists and saves it under a fresh name, while Load reads an existing file. Every change to the
 * tree rebuilds the flat `nodes` index, because each index-based method assumes it matches the
 * document. Save keeps the nodes that changed since the on-disk copy as numbered History entries,
 * and Rollback restores the newest of them.
 */
using System.Xml;
using System;
using vallera.system;
using System.Collections.Generic;
using System.IO;

namespace vallera.element_manager
{
	public class HRElementImpl
	{
		private int GenerateMyId()
		{
			// Each call asks the factory again, so the ID, the Name and the file name in Create
			// come from separate calls.
			return HRTools.GetHRElementFactory ().GenerateNewId ();
		}

		/// <summary>
		/// A null name passes. A rooted path, or any ".." segment split on either slash, is
		/// rejected. For example "a/b" passes and "a/../b" throws.
		/// </summary>
		private static void CheckElementName(string name)
		{
			if (name == null)
				return;
			if (Path.IsPathRooted (name))
				throw new HRException ("Element name must be relative: " + name, false);
			foreach (string part in name.Split ('/', '\\'))
				if (part == "..")
					throw new HRException ("Element name must stay inside its folder: " + name, false);
		}

		/// <summary>
		/// Stays null until Instantiate, Load or the char[] constructor fills it.
		/// </summary>
		XmlDocument xmlDoc = null;
		/// <summary>
		/// Flat index of the document's nodes. It is rebuilt after structural edits so that
		/// positions from GetEntryIndex stay valid.
		/// </summary>
		List<XmlNode> nodes = null;
		/// <summary>
		/// An empty value marks an unnamed record, and Save refuses to write it.
		/// </summary>
		string xmlFileName = "";

		public HRElementImpl ()
		{
		}

		/// <summary>
		/// Reads the layout written by SerialiseHRElementImpl: separator, XML, separator, file
		/// name, separator. The first character is the separator, so after the split cs[0] is
		/// empty, cs[1] is the XML and cs[2] is the name.
		/// </summary>
		public HRElementImpl (char[] xmlDataAllChars)
		{
			string data = new string (xmlDataAllChars);

			char splitter = data [0];

			string[] cs = data.Split (splitter);
			string xmldocText = cs [1];

			xmlFileName = cs [2];  

			xmlDoc = new XmlDocument ();
			// With no resolver, external DTDs and entities in the text are not fetched.
			xmlDoc.XmlResolver = null;
			try {
				xmlDoc.LoadXml (xmldocText);
			} catch (Exception e) {
				throw new HRException ("Failed to load HRElement from fileData", e, false);
			}

			XmlNode root = xmlDoc.DocumentElement;

			nodes = new List<XmlNode> ();

			HRTools.GetAllNodesRecursive (root, nodes);
		}

		/// <summary>
		/// Produces the char[] form that the char[] constructor reads back.
		/// </summary>
		public char[] SerialiseHRElementImpl()
		{
			StringWriter sw = new StringWriter ();
			XmlTextWriter xw = new XmlTextWriter (sw);
			xmlDoc.Save (xw);

			string data = sw.ToString ();
			char sep = '\u0001';
			while (sep == '\0' || data.IndexOf (sep) >= 0 || xmlFileName.IndexOf (sep) >= 0)
				sep++;
			return (sep + data + sep + xmlFileName + sep).ToCharArray();
		}

		/// <summary>
		/// Create the element from metaElement and save it to disk.
		/// </summary>
		/// <param name="metaElement">Meta element (sort of relative path)</param>
		/// <param name="user">User.</param>
		/// <param name="hrCorp">Hr corp.</param>
		public string Create (string metaElement, string user, string hrCorp, string transaction)
		{
			// Builds the record in memory, strips list contents, then writes it to disk as a new
			// file.
			Instantiate (metaElement, user, hrCorp);

			XmlNode root = xmlDoc.DocumentElement;

			List<XmlNode> listNodes = new List<XmlNode> ();
			List<XmlNode> myNodes = new List<XmlNode> ();

			HRTools.GetAllNodesRecursive (root, myNodes);

			// The list nodes are collected first and removed afterwards, so the tree does not
			// change while it is being walked. Only the children are removed; the list node and
			// its "nb" attribute stay.
			for (int x = 0; x < myNodes.Count; x++)
			{
				if (myNodes [x].Attributes.GetNamedItem ("t") != null) 
				{
					string ftype = myNodes [x].Attributes.GetNamedItem ("t").InnerText;

					// The first character of a "t" code is the access flag and the second is the
					// kind. The code must therefore have at least two characters, and 'l' marks a
					// list.
					if (ftype [1] == 'l')
					{
						for (int x2 = 0; x2 < myNodes [x].ChildNodes.Count; x2++)
						{
							listNodes.Add (myNodes [x].ChildNodes [x2]);
						}
					}
				}
			}

			for (int y = 0; y < listNodes.Count; y++)
			{
				listNodes [y].ParentNode.RemoveChild (listNodes [y]);
			}
			string element = metaElement + "_" + GenerateMyId();

			try {
				// Saved with history on, under metaElement_id. xmlFileName is set only after the
				// write succeeds.
				Save(element, user, transaction, true);
				xmlFileName = element;
			} catch (Exception e) {
				throw new HRException ("Failed to write HRElement to " + element, e, false);
			}

			// Returns "name(name)", the same form that GetUI builds and LoadUI parses.
			return element+"("+element+")";
		}

		/// <summary>
		/// Replaces xmlDoc with common.xml and imports the meta element's root beneath its root.
		/// xmlFileName is left as it was.
		/// </summary>
		public  void Instantiate(string metaElement, string user, string hrCorp)
		{
			CheckElementName (metaElement);
			string hrmeta = HRConfig.metaElementsFolder;
			HRLogger.AddInfo ("Using HRMetaElements in " + hrmeta);
			
			
			string hrElements = HRConfig.elementsFolder;
			HRLogger.AddInfo ("Creating HRElements in " + hrElements);

			xmlDoc = new XmlDocument ();

			try {
				if (!FileIO.GetFileIO().ReadFile (hrmeta + "common.xml", xmlDoc))
					throw new HRException ("...", false);
			} catch (Exception e) {
				throw new HRException ("Failed to load HRMetaElement from " + hrmeta+"common.xml", e, false);
			}
			XmlDocument element = new XmlDocument ();
			try {
				if (!FileIO.GetFileIO().ReadFile (hrmeta + metaElement + ".xml", element))
					throw new HRException ("...", false);
			} catch (Exception e) {
				throw new HRException ("Failed to load HRMetaElement from " + hrmeta + metaElement, e, false);
			}

			try {
				string ID = "HRID_" + GenerateMyId();
				string Date = "" + System.DateTime.Now;

				// Each of these tags is looked up by its first match. A missing tag makes the
				// assignment fail, and the catch below wraps that failure.
				xmlDoc.GetElementsByTagName ("CreationDate") [0].InnerText = Date;
				xmlDoc.GetElementsByTagName ("CreatedBy") [0].InnerText = user;
				xmlDoc.GetElementsByTagName ("Corp") [0].InnerText = hrCorp;
				xmlDoc.GetElementsByTagName ("ElementID") [0].InnerText = ID;
				string Name = metaElement + "_" + GenerateMyId();
				xmlDoc.GetElementsByTagName ("Name") [0].InnerText = Name;
			} catch (Exception e) {
				throw new HRException ("Failed to set common values (date,id,...)", e, false);
			}

			XmlNode rootdest = xmlDoc.DocumentElement;
			XmlNode rootsrc = element.DocumentElement;
			// ImportNode copies the meta element's tree into xmlDoc, which is needed before a node
			// from another document can be appended.
			rootdest.AppendChild(xmlDoc.ImportNode (rootsrc, true));

			XmlNode root = xmlDoc.DocumentElement;

			nodes = new List<XmlNode> ();

			HRTools.GetAllNodesRecursive (root, nodes);
		}

		/// <summary>
		/// Copies the subtree at otherEntry from other into this record, as the first or last child
		/// of entry.
		/// </summary>
		public void AppendOther(HRElementImpl other, string otherEntry, string entry, bool prepend)
		{
			// When entry is missing, any absent segments after the first are created one by one.
			// Each new element is added to nodes so the next segment's lookup finds it. For
			// example, "HRE/History2" with only HRE present creates History2 under HRE.
			if (GetEntryIndex (entry) == -1) 
			{
				string[] entries = entry.Split ('/');
				if (GetEntryIndex (entries [0]) == -1)
					throw new HRException ("Root of Append must exist", false);
				string prev = entries [0];
				for (int i = 1; i < entries.Length; i++) 
				{
					XmlNode n = nodes[GetEntryIndex (prev)];
					prev = prev+"/"+entries [i];

					if (GetEntryIndex (prev) == -1) 
					{
						XmlNode n2 = xmlDoc.CreateElement (entries [i]);
						n.AppendChild (n2);
						nodes.Add (n2);
					}
				}

			}
			int index = GetEntryIndex (entry);
			XmlNode node = nodes [index];
			int otherIndex = other.GetEntryIndex (otherEntry);
			XmlNode otherNode = other.nodes [otherIndex];
			if (prepend)
				node.PrependChild (xmlDoc.ImportNode (otherNode, true));
			else
				node.AppendChild (xmlDoc.ImportNode (otherNode, true));
		}

		public void AppendNode(string entry, XmlNode node)
		{
			AppendNode (entry, node, 0);
		}

		/// <summary>
		/// Appens a node
		/// </summary>
		/// <param name="entry">Entry, if null append on root</param>
		/// <param name="node">Node to add</param>
		/// <param name="pos">IF 0, appends in children, else (-1, 1), insert before/after entry as sibling of entry. Can't be used on root (hence indicate entry)</param>
		public void AppendNode(string entry, XmlNode node, int pos)
		{
			// A null entry means the document node itself. Appending works there, but inserting
			// before or after does not, because the document has no parent.
			XmlNode root = xmlDoc;
			if (entry != null) {
				int en = GetEntryIndex (entry);
				if (en == -1)
					throw new HRException ("coudln't find entry", false);
				root = nodes [en];
			}
			XmlNode n = xmlDoc.ImportNode (node, true);

			if (pos == 0)
				root.AppendChild (n);
			else {
				if (root.ParentNode == null)
					throw new HRException ("Can't insert after/before on root", false);
				if (pos == -1)
					root.ParentNode.InsertBefore (n, root);
				if (pos == 1)
					root.ParentNode.InsertAfter (n, root);
			}
			// Only the imported node itself is indexed, not its descendants. That is enough for a
			// later call that names it as a parent, as Save does with a History node.
			nodes.Add (n);
		}

		public  void LinkToXSL(string xslName)
		{
			string data = "type='text/xsl' href='"+xslName+"'";
			XmlProcessingInstruction xslInstruction = xmlDoc.CreateProcessingInstruction("xml-stylesheet", data);
			// The stylesheet instruction goes right after the document's first child.
			xmlDoc.InsertAfter(xslInstruction,xmlDoc.FirstChild);
		}
		
		public  string GetUI()
		{
			// Gives "Name(file)", which LoadUI can turn back into a file name.
			return GetEntryValueAt ("HRE/Common/Name") + "("+xmlFileName+")";
		}

		public  void LoadUI(string element)
		{
			// Keeps the text after the last '(' and drops its final character. "Foo_3(Foo_3)"
			// gives "Foo_3".
			string[] sElements = element.Split('(');
			element = sElements [sElements.Length - 1].Substring(0, sElements [sElements.Length - 1].Length - 1);
			Load (element);
		}
		
		public bool Exists(string element)
		{
			CheckElementName (element);
			string hrElements = HRConfig.elementsFolder;
			HRLogger.AddInfo ("Creating HRElements in " + hrElements);
			
			// The folder string is joined straight to the name, with no separator added.
			if(FileIO.GetFileIO().ExistsFile(hrElements + element + ".xml"))
				return true;
			return false;

		}

		public void Load(string element)
		{
			CheckElementName (element);
			string hrElements = HRConfig.elementsFolder;
			HRLogger.AddInfo ("Creating HRElements in " + hrElements);
			
			// xmlDoc is replaced before the read. A failed read therefore leaves an empty document
			// here while keeping the previous file name.
			xmlDoc = new XmlDocument ();
			try {
				if(!FileIO.GetFileIO().ReadFile (hrElements + element + ".xml", xmlDoc)) // Loads the document
					throw new HRException ("...", false);
			} catch (Exception e) {
				throw new HRException ("Failed to load HRElement from " + hrElements + element, e, false);
			}

			xmlFileName = element;
	
			XmlNode root = xmlDoc.DocumentElement;

			nodes = new List<XmlNode> ();

			HRTools.GetAllNodesRecursive (root, nodes);
		}

		public void Rollback(string user, string transaction)
		{
			Rollback (user, null, transaction);
		}


			/// <summary>
			/// Reverts the xmlFileName to history the specified history or transaction
			/// </summary>
			/// <param name="user"></param>
			/// <param name="history"></param>
			/// <param name="transactionTxt"></param>
		public void Rollback(string user, string history, string transactionTxt)
		{
			// Takes either a history path such as "HRE/History2" or a transaction, not both. In
			// either case only the newest history can be undone. That history's HRE is written
			// back over the current HRE, and the History node is removed.
			if (history != null && transactionTxt != null)
					throw new HRException("Use either history or transaction for rollback, but not both", false);

			if (xmlFileName == "")
				throw new HRException ("Trying to save unamed element (probably Instanciated)", false);

			string element = xmlFileName;

			HRTransactionWS transaction = null;
			if (transactionTxt != null)
				transaction = new HRTransactionWS (user, transactionTxt);

			// Counts HRE/History0, History1 and so on, stopping at the first missing number.
			int nbHistories = 0;
			while(true) 
			{
				int h = GetEntryIndex ("HRE/History"+nbHistories);
				if (h < 0)
					break;
				nbHistories++;
			}



			int r = GetEntryIndex ("HRE");

			// Histories are walked newest first, so several trailing histories of one transaction
			// come off in turn. For example, with History0..2 and T on 1 and 2: History2 goes,
			// then History1 becomes the newest and goes, and History0 is skipped if it has no
			// "transaction" attribute.
			for(int i = nbHistories-1; i >= 0; i--)
			{
				int h = GetEntryIndex ("HRE/History"+i);
				if (h < 0)
					break;

				int hval = GetEntryIndex ("HRE/History"+i+"/HRE");


				if(history != null) 
				{
					if(history=="HRE/History"+i)
					{
						XmlAttribute xmlTransaction;
						xmlTransaction = (XmlAttribute)nodes[hval].Attributes.GetNamedItem ("transaction");
						if(xmlTransaction != null)
							throw new HRException("Can't delete history which holds a transaction (delete transaction instead)", false);

						if(i != nbHistories-1)
							throw new HRException("Only last history can be deleted", false);
						nbHistories--;
						HRTools.ReplaceNodesRecursive(nodes[r], nodes[hval]);
						nodes[h].ParentNode.RemoveChild(nodes[h]);

						// The removal changes the tree, so the index is rebuilt before the next
						// iteration looks anything up.
						nodes = new List<XmlNode> ();
						
						HRTools.GetAllNodesRecursive (xmlDoc.DocumentElement, nodes);

					}
				}
				if (transaction != null)
				{
					XmlAttribute xmlTransaction;
					xmlTransaction = (XmlAttribute)nodes [hval].Attributes.GetNamedItem ("transaction");
					if (xmlTransaction == null)
						continue; // not just yet
					if (transaction.IsSameID (xmlTransaction.Value)) 
					{
						if(i != nbHistories-1)
							throw new HRException("Only last history can be deleted (transaction case)", false);
						nbHistories--;
						HRTools.ReplaceNodesRecursive(nodes[r], nodes[hval]);
						nodes[h].ParentNode.RemoveChild(nodes[h]);

						nodes = new List<XmlNode> ();
						
						HRTools.GetAllNodesRecursive (xmlDoc.DocumentElement, nodes);
					}
				}

			}
				
			// Saved without adding a history, so the undo itself is not recorded as a change.
			Save (element, user, transaction != null ? transaction.Get() : null, false);

			// Once no history remains, the factory is asked to delete this element through its UI
			// string.
			if (nbHistories == 0) // element is not used anymore, rid of it
			{
				HRTools.GetHRElementFactory().DeleteElementUI(GetUI());
			}
		}


		/// <summary>
		/// Histories are listed in order until the first gap. A transaction is added only for
		/// histories that carry the attribute, so the two lists may differ in length and do not
		/// line up by index.
		/// </summary>
		public void GetHistories(out List<string> histories, out List<string> transactions)
		{
			histories = new List<string> ();
			transactions = new List<string> ();
			int nbHistories = 0;
			while(true) 
			{
				int h = GetEntryIndex ("HRE/History"+nbHistories);
				if (h < 0)
					return;
				histories.Add ("HRE/History"+nbHistories);

				int hval = GetEntryIndex ("HRE/History"+nbHistories+"/HRE");
				nbHistories++;
				XmlAttribute transaction;
				transaction = (XmlAttribute)nodes[hval].Attributes.GetNamedItem ("transaction");
				if(transaction == null)
				{
					continue;
				}
				transactions.Add (transaction.Value);
			}
		}

		/// <summary>
		/// Sets the XML file name.
		/// </summary>
		/// <param name="name">Name.</param>
		public void SetXMLFileName(string name) 
		{
			xmlFileName = name;
		}
		/// <summary>
		/// Gets the name of the XML file
		/// </summary>
		/// <returns>The XML file name.</returns>
		public string GetXMLFileName() 
		{
			return xmlFileName;
		}

		/// <summary>
		/// Save this xmlFileName to disk. Instantiate or Load must be called before
		/// </summary>
		public void Save(string user, string transaction)
		{
			if (xmlFileName == "")
				throw new HRException ("Trying to save unamed element (probably Instanciated)", false);

			Save (xmlFileName, user, transaction, true);
		}

		/// <summary>
		/// With addHistory set and a file already on disk, the disk copy is diffed against this
		/// document before the write. The differing old nodes become a new History entry.
		/// </summary>
		private void Save(string element, string user, string transaction, bool addHistory)
		{
			CheckElementName (element);
			string hrElements = HRConfig.elementsFolder;
			HRLogger.AddInfo ("Creating HRElements in " + hrElements);

			HRElementImpl histElement = new HRElementImpl ();
			if (addHistory && histElement.Exists (element)) 
			{
				try 
				{
					histElement.Load (element);
					int hist = 0;
					// Removes from the disk copy every node whose XML matches the node at the same
					// path here, leaving only what changed. Existing History entries are counted
					// during the scan, so hist ends as the next free number. With History0 and
					// History1 on disk, hist becomes 2.
					for(int n=0; n < histElement.GetNbEntries(); n++)
					{
						if (histElement.GetEntryAt(n) == "HRE/History"+hist)
							hist++;
						int index = GetEntryIndex (histElement.GetEntryAt(n));
						if(index != -1)
						{
							if (histElement.GetNodeAt (n).OuterXml == GetNodeAt (index).OuterXml)
							{
								histElement.SuppressEntryAt (n);
								// SuppressEntryAt rebuilds the index and shifts later entries
								// down, so the same position is checked again.
								n--;
							}
						}
					}

					// HRE itself is removed only when the whole disk copy equals this document. In
					// that case no history is added.
					if (histElement.ContainsEntry ("HRE") != -1) 
					{
						// The date, user and optional transaction are stamped on the first indexed
						// node of the diff. Rollback and GetHistories read "transaction" from the
						// History's HRE.
						XmlAttribute xmlDate = histElement.xmlDoc.CreateAttribute ("date");
						xmlDate.Value = "" + System.DateTime.Now;
						histElement.nodes [0].Attributes.Append (xmlDate);
						
						XmlAttribute xmlUser = histElement.xmlDoc.CreateAttribute ("user");
						xmlUser.Value = "" + user;
						histElement.nodes [0].Attributes.Append (xmlUser);

						if (transaction != null) 
						{
							XmlAttribute xmlTransaction = histElement.xmlDoc.CreateAttribute ("transaction");
							xmlTransaction.Value = "" + transaction;
							histElement.nodes [0].Attributes.Append (xmlTransaction);
						}
						AppendOther (histElement, "HRE", "HRE/History" + hist, true);
					}
					
					
					// A transaction ending in "_closed" also adds an empty HRE marker carrying the
					// stamp, under History(hist + 1).
					if ((transaction != null) && transaction.EndsWith ("_closed")) 
					{
						
						XmlElement he = xmlDoc.CreateElement ("HRE");
						
						XmlAttribute xmlDate = xmlDoc.CreateAttribute ("date");
						xmlDate.Value = "" + System.DateTime.Now;
						he.Attributes.Append (xmlDate);
						
						XmlAttribute xmlUser = xmlDoc.CreateAttribute ("user");
						xmlUser.Value = "" + user;
						he.Attributes.Append (xmlUser);
						
						XmlAttribute xmlTransaction = xmlDoc.CreateAttribute ("transaction");
						xmlTransaction.Value = "" + transaction;
						he.Attributes.Append (xmlTransaction);
						
						
						XmlElement e = xmlDoc.CreateElement ("History" + (hist + 1));
						// The first call indexes the new History node, which lets the second call
						// find it as a parent.
						AppendNode ("HRE", e);
						AppendNode ("HRE/History" + (hist + 1), he);
					}



				} catch (Exception ex) {
					throw new HRException ("Failed to update HRElement history for " + hrElements + element, ex, false);
				}
			}

			try {
				if(!FileIO.GetFileIO().WriteFile (hrElements + element + ".xml", xmlDoc))
					throw new HRException ("...", false);
			} catch (Exception e) {
				throw new HRException ("Failed to save HRElement to " + hrElements + element, e, false);
			}

			XmlNode root = xmlDoc.DocumentElement;

			// Rebuilt because the history step may have added nodes.
			nodes = new List<XmlNode> ();

			HRTools.GetAllNodesRecursive (root, nodes);

		}

		public void SaveExport(string fileName, string user, string t) 
		{
			try {
				// Writes to the path exactly as given. The name is not checked, no history is
				// kept, and the index is not touched.
				xmlDoc.Save (fileName);
			} catch (Exception e) {
				throw new HRException ("Failed to save HRElement from " + fileName, e, false);
			}
		}

		/// <summary>
		/// Copies all fields of an other element to ourself using SetFieldValueAtForce, and preserving history
		/// </summary>
		/// <param name="other">Other.</param>
		public void CopyFieldToField(HRElementImpl other)
		{
			// Every node with a "t" attribute takes other's value at the same path, using the
			// forced setter so write protection is bypassed. For a list the value copied is its
			// "nb" count, so the list here is resized to match. A path missing in other, or a
			// value that fails the type check, is skipped.
			for (int i = 0; i < GetNbEntries (); i++) 
			{
				string en = GetEntryAt(i);

				if(!IsEntryAt (i))
					continue;
				try 
				{
					string s = other.GetEntryValueAt (en);
					SetEntryValueAtForce (en, s);
				}catch (HRException ) {}
			}

			List<string> histories;
			List<string> transactions;
			other.GetHistories (out histories, out transactions);
			for (int i = 0; i < histories.Count; i ++) 
			{
				// Each of other's History subtrees is appended under this record's HRE, keeping
				// its own name.
				AppendOther(other, histories[i], "HRE", false);
			}
		}

		#region Functions to work at XML nodes level
		private XmlNode GetNodeAt(int i)
		{
			// An index of -1 from a failed lookup makes this throw ArgumentOutOfRangeException.
			return nodes [i];
		}
		#endregion

		#region FUnctions to work at Entry level = transforms element into something pseudo flat but wer're still somewhat XML
		public int GetNbEntries()
		{
			return nodes.Count;
		}
		
		public string GetEntryAt(int i)
		{
			// The path is computed again on each call, so every lookup by path is a linear scan.
			return HRTools.GetNodePath(GetNodeAt (i));
		}

		public void AddEntry(string parent, string beforeThisEntry, string name, string type)
		{
			// The non-short-circuit & still throws only when both are null. When both are given,
			// beforeThisEntry is used and parent is ignored.
			if (parent == null & beforeThisEntry == null)
				throw new HRException ("parent xor beforeThisEntry must be true", false);
			XmlElement node = xmlDoc.CreateElement (name);
			XmlAttribute att = xmlDoc.CreateAttribute ("t");
			att.Value = type;
			node.Attributes.Append (att);
			if(beforeThisEntry == null)
				AppendNode (parent, node, 0);
			if(beforeThisEntry != null)
				AppendNode (beforeThisEntry, node, -1);
		}

		public void SuppressEntry(string entry)
		{
			SuppressEntryAt (GetEntryIndex (entry));
		}

		/// <summary>
		/// Removes the node with its subtree and rebuilds the index, so positions after i shift
		/// down.
		/// </summary>
		public void SuppressEntryAt(int i)
		{
			if (GetNodeAt (i).ParentNode == null)
				throw new HRException ("Can't delete root node (ore node with no parent)", false);
			GetNodeAt (i).ParentNode.RemoveChild (GetNodeAt (i));
			XmlNode root = xmlDoc.DocumentElement;

			nodes = new List<XmlNode> ();
			
			HRTools.GetAllNodesRecursive (root, nodes);
		}

		public string GetEntryValueAt (string entry)
		{
			for (int i = 0; i < GetNbEntries (); i++) 
			{
				if(GetEntryAt(i)==entry)
				{
					return GetEntryValueAt (i);
				}
			}
			throw new HRException ("Couldn't find entry "+entry, false);
		}

		public string GetAttributeValueAt(string entry, string attribute)
		{
			int i = GetEntryIndex (entry);
			XmlNode node = GetNodeAt (i);
			// A node without the attribute makes this throw.
			XmlAttribute xmlAtt = (XmlAttribute)node.Attributes.GetNamedItem (attribute);
			return xmlAtt.Value;
		}

		public void SetAttributeValueAt(string entry, string attribute, string value)
		{
			int i = GetEntryIndex (entry);
			XmlNode node = GetNodeAt (i);
			XmlAttribute xmlAtt = (XmlAttribute)node.Attributes.GetNamedItem (attribute);
			// Only changes an existing attribute. A missing one is never created, and this line
			// then throws.
			xmlAtt.Value = value;
		}

		public int GetEntryIndex(string entry)
		{
			for (int i = 0; i < GetNbEntries (); i++) 
			{
				if(GetEntryAt(i)==entry)
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// A list type that has an "nb" attribute returns that count instead of its text. t="wl"
		/// nb="3" gives "3".
		/// </summary>
		public string GetEntryValueAt(int i)
		{
			if (GetNodeAt (i).Attributes.GetNamedItem ("t") != null ) 
			{
				string ftype;
				ftype = GetNodeAt (i).Attributes.GetNamedItem ("t").InnerText;
				
				if(ftype[1] == 'l')
				{
					if(GetNodeAt (i).Attributes.GetNamedItem ("nb") != null )
					{
						string sizeList = GetNodeAt (i).Attributes.GetNamedItem ("nb").InnerText;
						return sizeList;
					}
				}
			}
			return GetNodeAt (i).InnerText;
		}
		
		public bool IsListEntryAt(int i)
		{
			if (GetNodeAt (i).Attributes.GetNamedItem ("t") != null ) 
			{
				string ftype;
				ftype = GetNodeAt (i).Attributes.GetNamedItem ("t").InnerText;
				
				if(ftype[1] == 'l')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same first-match scan as GetEntryIndex, returning -1 when nothing matches.
		/// </summary>
		public int ContainsEntry(string entry)
		{
			for (int i = 0; i < GetNbEntries (); i++) 
			{
				if(GetEntryAt(i)==entry)
				{
					return i;
				}
			}
			return -1;
		}

		public void SetEntryValueAtForce (string entry, string val)
		{
			for (int i = 0; i < GetNbEntries (); i++) 
			{
				if(GetEntryAt(i)==entry)
				{
					SetEntryValueAt (i, val, true);
					return;
				}
			}
			throw new HRException ("Couldn't find entry "+entry, false);
		}
		
		public void SetEntryValueAt (string entry, string val)
		{
			for (int i = 0; i < GetNbEntries (); i++) 
			{
				if(GetEntryAt(i)==entry)
				{
					SetEntryValueAt (i, val);
					return;
				}
			}
			throw new HRException ("Couldn't find entry "+entry, false);
		}
		
		public void SetEntryValueAt(int i, string t)
		{
			SetEntryValueAt (i, t, false); // Default is not forced set (write once)
		}
		
		private bool IsEntryAt(int i)
		{
			if (GetNodeAt (i).Attributes.GetNamedItem ("t") == null )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The first character of the "t" code must be 'w' unless force is set. The rest selects
		/// the check: s for a non-empty string, ns for anything, i for an integer, i-i for two
		/// integers joined by '-', r for a real number, and l for a list resize. Codes not listed
		/// are written without any check.
		/// </summary>
		private void SetEntryValueAt(int i, string t, bool force)
		{
			string name = GetNodeAt(i).Name;
			if (GetNodeAt (i).Attributes.GetNamedItem ("t") == null ) 
			{
				throw new HRException ("This field isn't an entry ("+name+")", false);
			}

			string ftype;
			ftype = GetNodeAt (i).Attributes.GetNamedItem ("t").InnerText;

			if (!force && ftype [0] != 'w')
				throw new HRException ("This field is write protected ("+name+")", false);
			ftype = ftype.Substring (1);

			if (ftype == "s") 
			{
				if (t.Length == 0)
					throw new HRException ("Non null string expected ("+name+")", false);
			}
			if (ftype == "ns") 
			{
				// Anything...
			}
			if (ftype == "i") 
			{
				// Let's check
				int index = 0;
				try 
				{
					index = int.Parse (t);
				} catch (Exception e) {
					throw new HRException ("Integer expected ("+name+")", e, false);
				}
			}
			if (ftype == "i-i") 
			{
				// Let's check
				int indexs = 0;
				int indexe = 0;
				try 
				{
					// "3-7" passes. "-3-7" fails, because its first part is empty.
					indexs = int.Parse (t.Split ('-')[0]);
					indexe = int.Parse (t.Split ('-')[1]);
				} catch (Exception e) {
					throw new HRException ("Integer-Integer expected ("+name+")", e, false);
				}
			}
			if (ftype == "r") 
			{
				float value = 0;
				try 
				{
					// The invariant format makes '.' the decimal point whatever the current
					// culture is.
					value = float.Parse (t, System.Globalization.NumberFormatInfo.InvariantInfo);
				} catch (Exception e) {
					throw new HRException ("Real expected ("+name+")", e, false);
				}
			}

			// For a list, the value is the new length, and the list is trimmed or grown to it.
			if (ftype == "l") 
			{
				int numberOfEntries;
				try 
				{
					numberOfEntries = int.Parse (t);
				} catch (Exception e) {
					throw new HRException ("Integer expected ("+name+")", e, false);
				}

				// Need some kind of meta element to create a new list element
				try 
				{
					string metaElement = HRTools.GetNodeMetaElement (GetNodeAt(i));
					HRElementImpl metaInstance = null; 	// used to create a metaelement instance to instantiate an entry for
											// expand the list
					metaInstance = new HRElementImpl (HRTools.GetHRElemFactoryWS().Instantiate(metaElement, "UnknownUser", "UnknownCorp"));

					string[] entries = HRTools.GetNodePath (GetNodeAt (i)).Split('/');
					string entryToReplace = "";
					// Maps an instance path to its meta path. A segment following a "...List"
					// segment and starting with its base name is cut back to that base.
					// "HRE/ItemList/Item2/SubList" becomes "HRE/ItemList/Item/SubList".
					for (int entryIndex = 0; entryIndex < entries.Length-1; entryIndex++) 						
 					{
						if (entries[entryIndex].EndsWith("List")) 
						{
							string oldListName = entries[entryIndex].Substring (0, entries[entryIndex].Length-4);
							if (entries[entryIndex+1].StartsWith(oldListName)) 
							{
								entries[entryIndex+1] = oldListName;
							}
						}
						entryToReplace += entries[entryIndex]+"/";
						if (entryIndex == entries.Length-2)
							entryToReplace += entries[entryIndex+1];
					}
					int entryIdx = metaInstance.ContainsEntry (entryToReplace);
					if (entryIdx == -1)
						throw new HRException ("Failed to find entry "+entryToReplace+" in MetaElement", false);

					XmlNode metaListNode = metaInstance.GetNodeAt (entryIdx);
					XmlNode listNode = GetNodeAt (i);

					if (metaListNode.ChildNodes.Count != 1)
						throw new HRException ("List should contain only 1 entry", false);
					// shorten list

					if (GetNodeAt (i).Attributes.GetNamedItem ("nb") == null )
						throw new HRException ("Error in reading list size", false);
					int currentListSize = int.Parse (GetNodeAt (i).Attributes.GetNamedItem ("nb").InnerText);
					// The list is first trimmed to its recorded "nb" and then to the requested
					// count.
					while (listNode.ChildNodes.Count > currentListSize) 
					{
						listNode.RemoveChild (listNode.LastChild);
					}
					while (listNode.ChildNodes.Count > numberOfEntries) 
					{
						listNode.RemoveChild (listNode.LastChild);
					}
					while (listNode.ChildNodes.Count < numberOfEntries) 
					{
						XmlNode n = xmlDoc.ImportNode (metaListNode.ChildNodes [0], true);
						// New items are named after the template plus their position. With two
						// items present and four requested, Item2 and Item3 are added.
						XmlNode cpyOfN = xmlDoc.CreateElement (n.Name + listNode.ChildNodes.Count);
						for (int x = 0; x < n.ChildNodes.Count; x++)
						{
							cpyOfN.AppendChild (n.ChildNodes[x].CloneNode (true));
						}
						while (n.Attributes.Count > 0)
						{
							// Each Append moves attribute 0 from n to the copy, which is what lets
							// this loop end.
							cpyOfN.Attributes.Append (n.Attributes [0]);
						}
						listNode.AppendChild (cpyOfN);
					}
					if (listNode.ChildNodes.Count != numberOfEntries)
						throw new HRException ("Error in list size adjustement", false);

					if (GetNodeAt (i).Attributes.GetNamedItem ("nb") == null )
						throw new HRException ("Error in writting new list size", false);
					GetNodeAt (i).Attributes.GetNamedItem ("nb").InnerText = "" + numberOfEntries;
					XmlNode root = xmlDoc.DocumentElement;
					
					nodes = new List<XmlNode> ();
					
					HRTools.GetAllNodesRecursive (root, nodes);

				} catch (Exception e) {
					// Every failure, including the HRExceptions above, is rewrapped with this
					// message.
					throw new HRException ("Failed to add entry to list", e, false);
				}
				return;
			}

			// Other kinds store the value as the node's text, replacing its content.
			GetNodeAt(i).InnerText = t;
		}
	
		#endregion
	}
}
