/*
 * An exception whose constructors can also show its message to the user through HRLogger.GUIInfo
 * when guiDisplay is true, titled "HRException" unless a title is given. The message is shown when
 * the exception is created, whether or not it is then thrown.
 */
using System;

namespace vallera.system
{
    [Serializable]
    public class HRException : Exception
    {
        public HRException(string message, bool guiDisplay)
            : base(message)
        {
            if (guiDisplay)
            {
                HRLogger.GUIInfo(message, "HRException");
             
            }
        }
        public HRException(string message, string title,bool guiDisplay)
            : base(message)
        {
            if (guiDisplay)
            {
                HRLogger.GUIInfo(message,title);
                
            }
        }

        public HRException(string message, Exception inner, bool guiDisplay)
            : base(message, inner)
        {
            if (guiDisplay)
            {
                HRLogger.GUIInfo(message, "HRException");
               
            }
        }
    }
}
