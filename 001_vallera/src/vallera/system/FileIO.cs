/*
 * Thin file-system layer for XML and text files, reached through one shared instance. Its members
 * are virtual so a subclass can stand in.
 */
using System.Xml;
using System.IO;
using System.Text;

namespace vallera.system
{
	public class FileIO
	{
		/// <summary>
		/// Public and writable, so assigning a subclass here changes what every GetFileIO caller
		/// uses.
		/// </summary>
		public static FileIO fio = new FileIO();
		public static FileIO GetFileIO()
		{
			return fio;
		}

		public virtual bool WriteFile(string name, XmlDocument xmlDoc)
		{
			xmlDoc.Save(name);
			return true;
		}
		public virtual bool WriteFile(string name, string content)
		{
			// Overwrites any existing file and writes UTF-16 text.
			StreamWriter sw = new StreamWriter(name, false, Encoding.Unicode);
			sw.Write(content);
			sw.Close();
			return true;
		}

		public virtual bool ReadFile(string name, XmlDocument xmlDoc)
		{
			xmlDoc.Load(name);
			return true;
		}

		public virtual bool ExistsFile(string name)
		{
			if(File.Exists(name))
				return true;
			return false;
		}

		public virtual bool DeleteFile(string name)
		{
			File.Delete(name);
			return true;
		}

		public virtual string[] GetFiles(string folder, string ext)
		{
			string[] fileArray = Directory.GetFiles(folder, "*." + ext);
			return fileArray;
		}

		public virtual bool DeleteAllFiles()
		{
			return true;
		}
	}
}
