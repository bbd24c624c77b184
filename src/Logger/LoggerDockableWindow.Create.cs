using Autodesk.iLogic.UI.Logger.Resources;

namespace Autodesk.iLogic.UI.Logger
{
    public static partial class LoggerDockableWindow
    {
        /// <summary>
        /// Adds the dockable window to the host and hooks its events; the show handler creates the
        /// content when the window first shows.
        /// </summary>
        private static void CreateDockableWithForm(string clientId, bool visible)
        {
            var dockableWindows = _app.UserInterfaceManager.DockableWindows;
            _dockableWindowEvents = dockableWindows.Events;
            _dockableWindowEvents.OnShow += DockableWindowEventsOnShow;
            _dockableWindowEvents.OnHide += DockableWindowEventsOnHide;
            _dockableWindowEvents.OnHelp += DockableWindowEventsOnHelp;
            _dockableWindow = dockableWindows.Add(clientId, InternalName, LoggerResources.LoggerWindowName);
            _dockableWindow.Visible = visible;
        }
    }
}
