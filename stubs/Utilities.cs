// Stand-in for the maker's utility libraries: help, process start, the UI thread's
// synchronization context and the dockable-window helpers.
using System.Diagnostics;
using System.Threading;
using Inventor;

namespace Autodesk.iLogic.Common.Utility
{
    public static class HelpUtility
    {
        /// <summary>Asks the host's help manager for the topic, with an optional anchor in it.</summary>
        public static void ShowHelpTopic(HelpManager helpManager, string topic, string anchor = null)
        {
            helpManager.DisplayHelpTopic(string.IsNullOrEmpty(anchor) ? topic : topic + "#" + anchor);
        }
    }

    public static class ProcessUtility
    {
        /// <summary>Opens the file with the handler the system has for it.</summary>
        public static void StartProcess(string fileName)
        {
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }
    }

    public static class SynchronizationContextUtil
    {
        private static SynchronizationContext _uiContext;

        /// <summary>
        /// The UI thread's context: the current one when it is a UI context (not the plain default
        /// one), otherwise the last UI context seen; null when none has been seen.
        /// </summary>
        public static SynchronizationContext UsefulSynchronizationContext
        {
            get
            {
                var current = SynchronizationContext.Current;
                if (current != null && current.GetType() != typeof(SynchronizationContext))
                {
                    _uiContext = current;
                }
                return _uiContext;
            }
        }
    }
}

namespace Autodesk.iLogic.CommonUI.InventorUtils
{
    public static class DockableWindowUtils
    {
        public static bool UserClosed(DockableWindow dockableWindow) => dockableWindow.ClosedByUser;
    }
}
