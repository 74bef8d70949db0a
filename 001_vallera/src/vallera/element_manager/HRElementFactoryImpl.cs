/*
 * Keeps one shared index of the element and meta-element XML files on disk and answers queries
 * over it. The lists hold bare file names, with folder and extension removed, and are filled at
 * construction. Every method that creates, saves, deletes or rolls back an element rescans the
 * elements folder, so counts and positions stay current. Queries load each element through
 * HRElementImpl, test entries such as HRE/Common/Corp, and return display names of the form
 * Name(file), which the UI-facing methods later split to recover the file. The content and name
 * listing methods read the folders directly and keep the .xml extension.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using vallera.system;

namespace vallera.element_manager
{
	/// <summary>
    /// The element manager shall contain the only access point to elements.
    /// It should be use like an Abstract data type. 
    /// Retrieving, deleting of elements and such things are method of the class.
    /// Furthermore, there is only one instance that is pre-defined :
    ///  <br>
    /// HRElementFactoryImpl tmp = HRElementFactoryImpl.GetInstance();
    /// </summary>
	public class HRElementFactoryImpl
	{
		/// <summary>
		/// Created on the first GetInstance call and returned to every later caller.
		/// </summary>
		static private HRElementFactoryImpl elementManager = null;

		/// <summary>
		/// Bare names without folder or extension, such as Person_3, refreshed only at
		/// construction.
		/// </summary>
		private string[] metaElementFiles;
		/// <summary>
		/// Refreshed after each write and at the start of GenerateNewId, so positions used by
		/// GetElementFileAt shift when files are added or removed.
		/// </summary>
		private string[] elementFiles;
	
		// Constructors
		private HRElementFactoryImpl()
		{
			LoadMetaElements();
			LoadElements();
		}

		public static HRElementFactoryImpl GetInstance()
		{
			if(elementManager == null)
				elementManager = new HRElementFactoryImpl();

			return elementManager;
		}
			
		public int GenerateNewId()
		{
			LoadElements();

			int hrIndex = 0;
			for (int i = 0; i < elementFiles.Length; i++)
			{
				// Takes the text after the last underscore as the number. A name without an
				// underscore yields the whole name, and any non-numeric suffix makes int.Parse
				// throw.
				string code = elementFiles[i].Substring(elementFiles[i].LastIndexOf('_')+1);
				if (hrIndex < int.Parse(code))
					hrIndex = int.Parse(code);
			}

			// Example: Person_3 and Link1to1_12 give 12, so 13 is returned, and an empty folder
			// gives 1. The maximum is taken across all meta types, not per type.
			return hrIndex + 1;
		}

		private void LoadMetaElements()
		{
			string metaFolder = HRConfig.metaElementsFolder;
			HRLogger.AddInfo("Loading HRMetaElements from " + metaFolder);
			metaElementFiles = FileIO.GetFileIO().GetFiles(metaFolder, "xml");
			for (int i=0; i<metaElementFiles.Length; i++)
			{
				// Cutting exactly the folder's length relies on Directory.GetFiles returning paths
				// that begin with the folder string as configured.
				metaElementFiles[i] = metaElementFiles[i].Substring(metaFolder.Length);
				metaElementFiles[i] = HRTools.GetFileWithoutExtension(metaElementFiles[i]);
			}
			HRLogger.AddInfo("Found " +metaElementFiles.Length +" HRMetaElements in folder " + metaFolder);
		}

		private void LoadElements()
		{
			string elementsFolder = HRConfig.elementsFolder;
			HRLogger.AddInfo("Loading HRElements from " + elementsFolder);
			elementFiles = FileIO.GetFileIO().GetFiles(elementsFolder, "xml");
			for (int i=0; i<elementFiles.Length; i++)
			{
				// Same trimming as for meta elements, so each entry is a name that Load accepts
				// directly.
				elementFiles[i] = elementFiles[i].Substring(elementsFolder.Length);
				elementFiles[i] = HRTools.GetFileWithoutExtension(elementFiles[i]);
            }
			HRLogger.AddInfo("Found " +elementFiles.Length +" HRElements in folder " + elementsFolder);
		}

		public int GetNbMetaElementFiles()
		{
			return metaElementFiles.Length;
		}

		public string GetMetaElementFileAt(int i)
		{
			return metaElementFiles[i];
		}

		public int GetNbElementFiles()
		{
			return elementFiles.Length;
		}

		private string GetElementFileAt(int i)
		{
			return elementFiles[i];
		}

		/// <summary>
		/// Returns elements that have the given entry path and belong to hrCorp, each as
		/// Name(file). Every element file is loaded, so cost grows with the folder.
		/// </summary>
		public List<string> GetElementFilesContainingEntryUI_old(string entry, string hrCorp)
		{
			List<string> fileArray = new List<string>();
			
			for (int i=0; i<GetNbElementFiles(); i++)
			{
				HRElementImpl element = new HRElementImpl();
				element.Load(GetElementFileAt(i));
				// ContainsEntry gives -1 when the entry is absent, and otherwise its position.
				if(element.ContainsEntry(entry) == -1) continue;
				if(element.GetEntryValueAt("HRE/Common/Corp")!= hrCorp) continue;
				fileArray.Add(element.GetEntryValueAt("HRE/Common/Name") + "(" + GetElementFileAt(i)+")");
			}
					
			return fileArray;
		}

		public List<string> GetElementFilesFromMetaUI(string metaElementName, string hrCorp)
		{
			List<string> fileArray = new List<string>();
			
			for (int i=0; i<GetNbElementFiles(); i++)
			{
				// A cheap filter on the file name before loading. It also passes other meta types
				// whose names start with the same text, so the entry check below decides.
				if(!GetElementFileAt(i).StartsWith(metaElementName)) continue;
				HRElementImpl element = new HRElementImpl();
				element.Load(GetElementFileAt(i));
                if(element.ContainsEntry("HRE/" +metaElementName) == -1) continue;
				if(element.GetEntryValueAt("HRE/Common/Corp")!= hrCorp) continue;
				fileArray.Add(element.GetEntryValueAt("HRE/Common/Name") + "(" + GetElementFileAt(i)+")");
			}
					
			return fileArray;
		}

		// value = null means that value is not be taken into account 
		// hrCorp = null means that corp is not be taken into account 
		public List<string> GetElementFilesContainingEntryUI2(List<string[]> matcher/*title + value*/, string hrCorp)
		{
			List<string> fileArray = new List<string>();
			
			for (int i=0; i<GetNbElementFiles(); i++)
			{
				HRElementImpl element = new HRElementImpl();
				element.Load(GetElementFileAt(i));
				int j;
				// Each matcher pair is an entry path and a value, and all pairs must hold. A null
				// or empty value only requires the entry to exist; otherwise the value at that
				// entry's position must be equal.
				for (j=0; j<matcher.Count; j++)
				{
					int position = element.ContainsEntry(matcher[j][0]);
					if(position == -1) break;
					if((matcher[j][1] != "") && (matcher[j][1] != null))
						if(element.GetEntryValueAt(position) != matcher[j][1]) break;
				}
				// j reaches matcher.Count only when no pair broke the loop, so an empty matcher
				// accepts every element.
				if(j != matcher.Count) continue; // it is not the element we are looking for

				if((hrCorp != null) && (element.GetEntryValueAt("HRE/Common/Corp") != hrCorp))
					continue;
                
				fileArray.Add(element.GetEntryValueAt("HRE/Common/Name") + "(" + GetElementFileAt(i)+")");
			}
					
			return fileArray;
		}

		public List<string> GetElementFilesLinkedTo(string linkedToUI, string name)
		{
			// Links store identifiers, so the UI name is converted before comparing.
			string linkedTo = HRTools.GetINFromUI(linkedToUI);

			List<string[]> matcher = new List<string[]>();
			// Selects Link1to1 elements with the given name; the null value means only the entry's
			// presence is checked.
			matcher.Add(new string[]{"HRE/Link1to1", null});
			matcher.Add(new string[]{"HRE/Common/Name", name});
			
			List<string> fileArray = GetElementFilesContainingEntryUI2(matcher, null);
			List<string> result = new List<string>();
			for (int i=0; i<fileArray.Count; i++)
			{
				// The Name(file) display string goes to GetElementUI, whose LoadUI accepts that
				// form.
				HRElementImpl elem = new HRElementImpl(GetElementUI(fileArray[i]));
				// Collects the identifier at the opposite end of each link. A link whose two ends
				// both equal linkedTo adds it twice.
				if(linkedTo == elem.GetEntryValueAt("HRE/Link1to1/ElementIN2"))
					result.Add(elem.GetEntryValueAt("HRE/Link1to1/ElementIN1"));
				if(linkedTo == elem.GetEntryValueAt("HRE/Link1to1/ElementIN1"))
					result.Add(elem.GetEntryValueAt("HRE/Link1to1/ElementIN2"));
			}
			
			return result;
		}

		// Instantiate an element from a file on disk
		// public for use through WS
		public char[] GetElementUI(string element)
		{
			// LoadUI takes a display name like Name(file), while GetElementIN below passes a bare
			// file name to Load. Both return the element serialised as characters.
			HRElementImpl element2Save = new HRElementImpl();
			element2Save.LoadUI(element);
			return element2Save.SerialiseHRElementImpl();
		}

		// Instantiate an element from a file on disk
		// public for use through WS
		public char[] GetElementIN(string element)
		{
			HRElementImpl element2Save = new HRElementImpl();
			element2Save.Load(element);
			return element2Save.SerialiseHRElementImpl();
		}

	
		public string CreateElement(string metaElement, string user, string hrCorp, string transaction)
		{
			HRElementImpl hre = new HRElementImpl();
			string res = hre.Create(metaElement, user, hrCorp, transaction);
			// Rescans so the new file is counted and GenerateNewId sees its number.
			LoadElements();
			return res;
		}

		public char[] Instantiate(string metaElementName, string user, string hrCorp)
		{
			HRElementImpl element = new HRElementImpl();
			element.Instantiate(metaElementName, user, hrCorp);
			return element.SerialiseHRElementImpl();
		}

		public string CreateLink1to1Element(string e1UI, string e2UI, string name, string user, string hrCorp, string transaction)
		{
			// The path returned by Create is fed to GetElementUI, so it is in a form LoadUI
			// accepts. Creation and the later save are two writes under the same transaction
			// string.
			string path = CreateElement("Link1to1", user, hrCorp, transaction);
				HRElementImpl eg = new HRElementImpl(GetElementUI(path));
			// Both ends are stored as identifiers derived from the UI names.
			eg.SetEntryValueAt("HRE/Link1to1/ElementIN1", HRTools.GetINFromUI(e1UI));
			eg.SetEntryValueAt("HRE/Link1to1/ElementIN2", HRTools.GetINFromUI(e2UI));
			eg.SetEntryValueAt("HRE/Common/Name", name);
			eg.Save(user, transaction);
			
			return path;
		}

		// Delete an element from a file on disk
		public void DeleteElementUI(string element)
		{
			string elementsFolder = HRConfig.elementsFolder;
			// Recovers the file from Name(file) by splitting on '(' and dropping the trailing ')'.
			// Example: Main(Person_3) gives Person_3, and taking the last piece keeps names that
			// contain '(' working.
			string[] tmp = element.Split('(');
			element = tmp[tmp.Length-1].Substring(0,tmp[tmp.Length-1].Length-1);
			// Rejects anything with a directory part, so the delete stays inside the elements
			// folder. The folder is joined by plain concatenation and must end with a separator.
			if(!IsPlainFileName(element))
				throw new HRException("...",false);
			element = elementsFolder + element;
			// DeleteFile is virtual. The base version returns true, and File.Delete does not fail
			// when the file is missing.
			if(!FileIO.GetFileIO().DeleteFile(element +".xml"))
				throw new HRException("...",false);
			LoadElements();
		}


		public void SaveElementUI(string userName, string elemNameUI, char[] xmlData, string transaction)
		{
			string[] tmp = elemNameUI.Split('(');
			string elemName = tmp[tmp.Length-1].Substring(0,tmp[tmp.Length-1].Length-1);
			
			// Save takes no file name, so where it writes is decided by the element built from
			// xmlData.
			HRElementImpl hre = new HRElementImpl(xmlData);
			hre.Save(userName, transaction);
			
			LoadElements();
		}

		public void RollbackElementUI(string userName, string elemNameUI, string selectedHistory, string selectedTransaction)
		{
			HRElementImpl element = new HRElementImpl();
			element.LoadUI(elemNameUI);
			element.Rollback(userName, selectedHistory, selectedTransaction);
			// Rescan after the rollback so the lists match the folder.
			LoadElements();
		}

		/// <summary>
		/// Unlike the cached list, these names keep their .xml extension, which is the form
		/// GetMetaElementContent expects. The folder is rescanned on each call.
		/// </summary>
		public string[] GetAllMetaElementNames()
		{
			string metaElementsFolder = HRConfig.metaElementsFolder;
			string[] result = FileIO.GetFileIO().GetFiles(metaElementsFolder, "xml");
			for (int i=0; i<result.Length; i++)
				result[i] = result[i].Substring(metaElementsFolder.Length);
			return result;
		}
			
		public char[] GetMetaElementContent(string name)
		{
			string metaFolder = HRConfig.metaElementsFolder;
			// Only bare file names pass, which keeps the read inside the meta-elements folder.
			if(!IsPlainFileName(name))
				throw new HRException("Failed to read file", false);
			XmlDocument xmlDoc = new XmlDocument();
			// The base ReadFile returns true or lets XmlDocument.Load throw, so the false branch
			// applies only to overriding FileIO versions.
			if(!FileIO.GetFileIO().ReadFile(metaFolder + name , xmlDoc))
				throw new HRException("Failed to read file", false);

			// Re-serialises the parsed document into a string, so the returned characters are the
			// document as rewritten by the writer, not the raw file text.
			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xmlDoc.Save(xw);

			string tmp = sw.ToString();
			return tmp.ToCharArray();
		}

		public string[] GetAllElementNames()
		{
			string elementsFolder = HRConfig.elementsFolder;
			string[] result = FileIO.GetFileIO().GetFiles(elementsFolder, "xml");
			for (int i=0; i<result.Length; i++)
				result[i] = result[i].Substring(elementsFolder.Length);
			return result;
		}
		
		/// <summary>
		/// Same steps as GetMetaElementContent, applied to the elements folder.
		/// </summary>
		public char[] GetElementContent(string name)
		{
			string elementsFolder = HRConfig.elementsFolder;
			if(!IsPlainFileName(name))
				throw new HRException("Failed to read file", false);
			XmlDocument xmlDoc = new XmlDocument();
			if(!FileIO.GetFileIO().ReadFile(elementsFolder + name , xmlDoc))
				throw new HRException("Failed to read file", false);

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xmlDoc.Save(xw);

			string tmp = sw.ToString();
			return tmp.ToCharArray();
		}

		// A name must denote a file directly inside its folder
		private static bool IsPlainFileName(string name)
		{
			// Path.GetFileName strips any directory part, so only names without separators equal
			// it. For example, sub/a.xml becomes a.xml and is rejected, and null is rejected too.
			return name != null && name == Path.GetFileName(name);
		}
	}
}
