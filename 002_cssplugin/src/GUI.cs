/*
 * Serializable GUI whose flag constructor forwards to the presentation GUI base.
 */
using System;
using vallera.system;
namespace css_plugin
{
  [Serializable]
  public class GUI:css_plugin.presentation.GUI{
  	public GUI(bool fromGetPluginUIName) : base (fromGetPluginUIName) { }
	public GUI() { }
  }
}
