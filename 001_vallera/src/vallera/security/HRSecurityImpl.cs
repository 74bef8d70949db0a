/*
 * Decides a user's access level for a plugin by scanning a corp's Authorisation elements.
 * IsAuthorised returns -1 for full access, 0 when nothing matches or nothing is granted, and
 * otherwise the level stored for that plugin.
 */
using vallera.system;
using vallera.element_manager;
using System.Collections.Generic;

namespace vallera.security
{
	public class HRSecurityImpl
	{
		private string val = "";
		/// <summary>
		/// Appends to text kept on this instance across calls and returns the whole accumulated
		/// string.
		/// </summary>
		public string AppendString(string s)
		{
			val += s;
			return val;
		}

		public int IsAuthorised(string log, string hrCorp, string pass, string plugin)
		{
			// super administrator, whose password is a setting
			if ((log == "hradmin")&&!string.IsNullOrEmpty(HRConfig.superAdminPassword)&&(pass == HRConfig.superAdminPassword))
				return -1;

			// Each Authorisation element of the corp holds a numbered list: Authorisation0,
			// Authorisation1 and so on.
			List<string> elementArray = HRTools.GetHRElementFactory().GetElementFilesFromMetaUI("Authorisation", hrCorp);
			for (int i=0; i<elementArray.Count; i++)
			{
				HRElementImpl hre = new HRElementImpl(HRTools.GetHRElementFactory().GetElementUI(elementArray[i]));
				// there is a number instead of "GetEntryValueAt(0)" which is the number of Authorisation elements
				int nbAuthorisations = int.Parse(hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList")); 
				for (int j=0; j<nbAuthorisations; j++)
				{
					if ((hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation" + j +"/User")== log)
						&&(hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation" + j +"/Password") == pass))
					{
						// A GrantAll of -1 returns full access before any modules are checked. A
						// matching user without the plugin keeps the search going through later
						// entries.
						if(int.Parse(hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation" + j +
							"/GrantAll")) == -1)
							return -1; 
						int nbModules = int.Parse(hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation" + j + 
							"/ModuleList"));
						for (int k=0; k<nbModules; k++)
						{
							if(hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation" + j +
								"/ModuleList/Module" + k + "/PluginName") == plugin)
								return int.Parse(hre.GetEntryValueAt("HRE/Authorisation/AuthorisationList/Authorisation" + j +
									"/ModuleList/Module" + k + "/Level"));
						}
					}
				}
			}
			return 0; // it means that log, pass don't exist OR have not grant access to this plugin
		}
	}
}
