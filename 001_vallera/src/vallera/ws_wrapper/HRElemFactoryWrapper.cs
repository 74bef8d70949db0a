/*
 * Exposes element-factory operations through a single lazily created instance. Each method
 * forwards its own name and arguments to HRWrapperTools.SuperWrapperElemFactoryWS and casts the
 * object returned to its declared type. Element data travels as char arrays and lists of element
 * files as string arrays, while the void methods only send.
 */
namespace vallera.ws_wrapper
{
    public class HRElemFactoryWrapper
    {
        static HRElemFactoryWrapper instance = null;

        private HRElemFactoryWrapper()
        {
        }

        /// <summary>
        /// Created on the first call; every later call returns that same instance.
        /// </summary>
        public static HRElemFactoryWrapper GetInstance()
        {
            if (instance == null)
                instance = new HRElemFactoryWrapper();
            return instance;
        }

        /// <summary>
        /// The operation is named by a string, so renaming a method here does not change the
        /// request. The returned object is cast to the declared type, and for this int a null
        /// result would throw on unboxing.
        /// </summary>
        public int GetNbMetaElementFiles()
        { return (int)HRWrapperTools.SuperWrapperElemFactoryWS("GetNbMetaElementFiles"); }

        public string GetMetaElementFileAt(int i)
        { return (string)HRWrapperTools.SuperWrapperElemFactoryWS("GetMetaElementFileAt", i); }

        public string[] GetElementFilesContainingEntryUI_old(string entry, string hrCorp)
        { return (string[])HRWrapperTools.SuperWrapperElemFactoryWS("GetElementFilesContainingEntryUI_old", entry, hrCorp); }

        public string[] GetElementFilesFromMetaUI(string metaElementName, string hrCorp)
        { return (string[])HRWrapperTools.SuperWrapperElemFactoryWS("GetElementFilesFromMetaUI", metaElementName, hrCorp); }

        public string[] GetElementFilesContainingEntryUI2(string[][] matcher, string hrCorp)
        { return (string[])HRWrapperTools.SuperWrapperElemFactoryWS("GetElementFilesContainingEntryUI2", matcher, hrCorp); }

        public string[] GetElementFilesLinkedTo(string linkedToUI, string name)
        { return (string[])HRWrapperTools.SuperWrapperElemFactoryWS("GetElementFilesLinkedTo", linkedToUI, name); }

        public char[] GetElementUI(string element)
        { return (char[])HRWrapperTools.SuperWrapperElemFactoryWS("GetElementUI", element); }

        public char[] GetElementIN(string element)
        { return (char[])HRWrapperTools.SuperWrapperElemFactoryWS("GetElementIN", element); }

        public string CreateElement(string metaElement, string user, string hrCorp, string transaction)
        { return (string)HRWrapperTools.SuperWrapperElemFactoryWS("CreateElement", metaElement, user, hrCorp, transaction); }

        public char[] Instantiate(string metaElementName, string user, string hrCorp)
        {
            return (char[])HRWrapperTools.SuperWrapperElemFactoryWS("Instantiate", metaElementName, user, hrCorp);
        }

        public string CreateLink1to1Element(string e1UI, string e2UI, string name, string user, string hrCorp, string transaction)
        { return (string)HRWrapperTools.SuperWrapperElemFactoryWS("CreateLink1to1Element", e1UI, e2UI, name, user, hrCorp, transaction); }

        /// <summary>
        /// The void methods discard whatever the call returns.
        /// </summary>
        public void DeleteElementUI(string element)
        { HRWrapperTools.SuperWrapperElemFactoryWS("DeleteElementUI", element); }

        /// <summary>
        /// Element data is sent as char[], the same form that GetElementUI returns.
        /// </summary>
        public void SaveElementUI(string userName, string elemNameUI, char[] xmlData, string transaction)
        { HRWrapperTools.SuperWrapperElemFactoryWS("SaveElementUI", userName, elemNameUI, xmlData, transaction); }

        public void RollbackElementUI(string userName, string elemNameUI, string selectedHistory, string selectedTransaction)
        { HRWrapperTools.SuperWrapperElemFactoryWS("RollbackElementUI", userName, elemNameUI, selectedHistory, selectedTransaction); }
    }
}
