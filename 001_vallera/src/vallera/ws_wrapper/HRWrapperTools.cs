/*
 * Calls web-service operations by name and retries a few known transient failures. SuperWrapper
 * builds a fresh proxy with its own connection group, the configured base URL and a long timeout.
 * It then finds the method by reflection and invokes it with the given argument array. A matched
 * failure repeats the whole call, and anything else is rethrown.
 */
using System;
using System.Reflection;
using vallera.HRSupportWS_stub;
using vallera.HRElemFactoryWS_stub;
using vallera.ws_wrapper;
using System.Net;
using vallera.system;
using System.Xml.Serialization;
using lorveno.gui;

namespace vallera.ws_wrapper
{
	public class HRWrapperTools
	{
		/// <summary>
		/// Incremented for every proxy built, giving each proxy a new connection group name so it
		/// does not reuse an earlier pooled connection.
		/// </summary>
		private static int grpNameCnt = 0; // wscg (web service client generator) generates code which gives many connection names to 
		// web service proxy.
		private const int nbTries = 2;

		private static HRSupportWS GetHRSupportWS()
		{
			HRSupportWS supportWS = new HRSupportWS();
			supportWS.ConnectionGroupName = "trash" + grpNameCnt++;
			supportWS.Url = HRConfig.wsUrl + "HRSupportWS.asmx";
			// The timeout is in milliseconds, so 1000000 ms is about 16.7 minutes.
			supportWS.Timeout = 1000000;
            return supportWS;
		}
		
		private static HRElemFactoryWS GetHRElemFactoryWS()
		{
			HRElemFactoryWS elemFactoryWS = new HRElemFactoryWS();
			elemFactoryWS.ConnectionGroupName = "trash" + grpNameCnt++;
            elemFactoryWS.Url = HRConfig.wsUrl + "HRElemFactoryWS.asmx";
			elemFactoryWS.Timeout = 1000000;
            return elemFactoryWS;
		}

		// Wrapper with try
		// experimental : it seems that exception "KeepAlive exception" 
		// is because computer is too slow for pocket to process XML streams
		public static object SuperWrapperSupportWS(string methodName, object[] parameters)
		{
			return SuperWrapper(methodName, parameters, "SupportWS");
		}

		public static object SuperWrapperElemFactoryWS(string methodName, params object[] parameters)
		{
			return SuperWrapper(methodName, parameters, "ElemFactoryWS");
		}

		private static object SuperWrapper(string methodName, object[] parameters, string whichWS)
		{
			// i counts attempts from 0, and a retry is allowed only while i < nbTries. That gives
			// at most three attempts: failures at 0 and 1 retry, and a failure at 2 is rethrown.
			for(int i=0; true; i++)
			{
				try
				{
					HRLogger.DisplayStatus("Start of "+methodName + " (try "+ i+")");
					object result = null;
					if (whichWS == "SupportWS")
						result = GetHRSupportWS().GetType().GetMethod(methodName).Invoke(GetHRSupportWS(), parameters);
					if (whichWS == "ElemFactoryWS")
						result = GetHRElemFactoryWS().GetType().GetMethod(methodName).Invoke(GetHRElemFactoryWS(), parameters);
					HRLogger.DisplayStatus("End of "+methodName +" (try "+ i+")");
					return result;
				}
				catch (WebException we)
				{
					HRLogger.GUIInfo("Trying to manage this exception : " + we.Message, "Server pb");
					if (we.Message.StartsWith("The underlying connection was closed: A connection that was expected to be kept alive was closed by the server."))
						if (i<nbTries) continue;  
					throw we;
				}
				catch (System.Reflection.TargetInvocationException trie)
				{
					// Reflection wraps exceptions raised inside the proxy call in
					// TargetInvocationException, so the real cause is judged from InnerException.
					// Matching is by message text.
					HRLogger.GUIInfo("Trying to manage this exception : " + trie.Message, "Server pb");
					if (trie.Message.StartsWith("Exception has been thrown by the target of an invocation."))
					{
						HRLogger.GUIInfo("Trying to manage this exception (inner) : " + trie.InnerException.Message, "Server pb");
						if(	   (trie.InnerException.GetType() == typeof(System.InvalidOperationException) && trie.InnerException.Message.StartsWith("There is an error in XML document"))
							|| (trie.InnerException.GetType() == typeof(System.Net.WebException) && trie.InnerException.Message.StartsWith("The request failed with HTTP status 502: Bad Gateway.")))
							if (i<nbTries) continue;
					}
					throw trie;
				}
				catch(System.BadImageFormatException bife)
				{
					HRLogger.GUIInfo("Trying to manage this exception : " + bife.Message, "Server pb");
					if (bife.Message.StartsWith("Could not load file or assembly"))
						if (i<nbTries) continue;
					throw bife;
				}
			}
		}
	}

}
