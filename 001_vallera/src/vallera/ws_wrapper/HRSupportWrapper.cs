/*
 * Gives one shared object whose methods forward each call through
 * HRWrapperTools.SuperWrapperSupportWS. Each method passes its operation name as a string and its
 * arguments as an object array, then casts the reply to the expected type.
 */
using vallera.system;
using vallera.ws_wrapper;

namespace vallera.ws_wrapper
{
    public class HRSupportWrapper
    {
        private HRSupportWrapper() { }

        static HRSupportWrapper instance = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same one afterwards; the private
        /// constructor leaves this as the only way to get one.
        /// </summary>
        public static HRSupportWrapper GetInstance()
        {
            if (instance == null) instance = new HRSupportWrapper();
            return instance;
        }

        public string[] GetEnabledPlugins(string userName, string hrCorp, string password)
        {
            return (string[])HRWrapperTools.SuperWrapperSupportWS("GetEnabledPlugins", new object[] { userName, hrCorp, password });
        }

        public string[] LoadPlugins(int whatString)
        {
            return (string[])HRWrapperTools.SuperWrapperSupportWS("LoadPlugins", new object[] { whatString });
        }

        public bool IsUsingDB()
        {
            return (bool)HRWrapperTools.SuperWrapperSupportWS("IsUsingDB", new object[] { });
        }

        public void GenerateDB()
        {
            HRWrapperTools.SuperWrapperSupportWS("GenerateDB", new object[] { });
        }

        public void GenerateXML()
        {
            HRWrapperTools.SuperWrapperSupportWS("GenerateXML", new object[] { });
        }

        public int PerformUpdate(string userName, string corpName)
        {
            return (int)HRWrapperTools.SuperWrapperSupportWS("PerformUpdate", new object[] { userName, corpName });
        }
    }
}
