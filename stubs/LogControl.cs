// Stand-in for the maker's log control: the switch for batch updates and the request to save the
// log to a file, which the log window's backing store answers.
using System;
using Autodesk.iLogic.Core.LogWrapper.LogControlImplementation;

namespace Autodesk.iLogic.Core.LogWrapper
{
    public static class LoggerFactory
    {
        public static LogControl LogControl { get; } = new LogControl();
    }
}

namespace Autodesk.iLogic.Core.LogWrapper.LogControlImplementation
{
    public class SaveLogAsEventArgs : EventArgs
    {
        public SaveLogAsEventArgs(string savePath)
        {
            SavePath = savePath;
        }

        public string SavePath { get; }
    }

    public class LogControl
    {
        /// <summary>True while messages are logged in a batch from the UI thread.</summary>
        public bool BatchUpdateMode { get; set; }

        public event EventHandler<SaveLogAsEventArgs> SaveLogAsEvent;

        /// <summary>Asks whoever holds the log to save it to the path.</summary>
        public void SaveLogAs(string savePath)
        {
            SaveLogAsEvent?.Invoke(this, new SaveLogAsEventArgs(savePath));
        }
    }
}
