using System;
using Autodesk.iLogic.CommonUI.InventorUtils;
using Autodesk.iLogic.Common.Utility;
using Inventor;

namespace Autodesk.iLogic.UI.Logger
{

    /// <summary>
    /// Provide management for creation and setup of a dockable window that will 
    /// host the logger
    /// </summary>
    public static partial class LoggerDockableWindow
    {
        /// <summary>
        /// Paired with ClientId to recognize this window among events raised for every dockable
        /// window.
        /// </summary>
        private static readonly string InternalName = "iLogic.LogWindow";

        #region Event handlers
        private static void DockableWindowEventsOnShow(
            DockableWindow dockableWindow, 
            EventTimingEnum beforeOrAfter, 
            NameValueMap context, 
            out HandlingCodeEnum handlingCode)
        {
            // Left unhandled so Inventor continues normal processing, for this window too.
            handlingCode = HandlingCodeEnum.kEventNotHandled;
            // Acts only after the show completes. The content is created lazily on the first show.
            if (beforeOrAfter == EventTimingEnum.kAfter && IsOurWindow(dockableWindow))
            {
                EnsureContent();
                LogWindow.Instance?.SetContainerIsVisible(true);
            }
        }

        private static void DockableWindowEventsOnHide(
            DockableWindow dockableWindow, 
            EventTimingEnum beforeOrAfter, 
            NameValueMap context, 
            out HandlingCodeEnum handlingCode)
        {
            handlingCode = HandlingCodeEnum.kEventNotHandled;
            if (beforeOrAfter == EventTimingEnum.kAfter && IsOurWindow(dockableWindow))
            {
                LogWindow.Instance?.SetContainerIsVisible(false);
            }
        }

        internal static void DockableWindowEventsOnHelp(
            DockableWindow dockableWindow, 
            NameValueMap context,
            out HandlingCodeEnum handlingCode)
        {
            if (IsOurWindow(dockableWindow))
            {
                // Only this window's help is marked handled; help for other windows stays
                // unhandled.
                HelpUtility.ShowHelpTopic(((Inventor.Application)dockableWindow.Application).HelpManager, "Rule_Logger.htm");
                handlingCode = HandlingCodeEnum.kEventHandled;
            }
            else
            {
                handlingCode = HandlingCodeEnum.kEventNotHandled;
            }
        }

        /// <summary>
        /// Both IDs must match, compared case-insensitively; a match on only one does not count.
        /// </summary>
        private static bool IsOurWindow(DockableWindow dockableWindow) => string.Equals(dockableWindow.ClientId, ClientId, StringComparison.OrdinalIgnoreCase) &&
                                                                          string.Equals(dockableWindow.InternalName,
                                                                              InternalName,
                                                                              StringComparison.OrdinalIgnoreCase);
        #endregion Event handlers
        
        
        private static DockableWindowsEvents _dockableWindowEvents = null!;
        private static Inventor.Application _app = null!;
        private static DockableWindow? _dockableWindow;
        
        
        // Held as object so that this class loads where WPF is absent (the tests run under Mono);
        // a field of a window type would make the runtime load WPF with the class.
        private static object? _logWindowContent;
        private static LogWindow? _logWindow
        {
            get => (LogWindow?)_logWindowContent;
            set => _logWindowContent = value;
        }
            
        public delegate bool ShouldBeVisible(string internalName);
            
        /// <summary>
        /// Called with InternalName. When it is null, the window is treated as one that should be
        /// visible.
        /// </summary>
        public static ShouldBeVisible? ShouldBeVisibleFunc;
        
        /// <summary>
        /// Get or set the Dockable Window's application object.
        /// </summary>
        public static Inventor.Application Application { get; set; } = null!;

        /// <summary>
        /// Get or set the Dockable Window's clientId string.
        /// </summary>
        public static string ClientId { get; set; } = null!;
            
        /// <summary>
        /// Create the Logger Window, if it is not already created.  The <b>Visible</b> property
        /// of the dockable window is check to make sure it is visible if it should be visible
        /// </summary>
        /// <param name="visibilityFlag">
        /// pass <b>false</b> to avoid making the window visible, or pass <b>true</b> for
        /// normal operation that is consistent with <b>ShowVisible</b> criteria
        /// </param>
        public static void EnsureCreated(bool visibilityFlag)
        {
            // Both properties must be set before the first call; this method only reads them.
            if (Application == null)
            {
                throw new ArgumentNullException("Application", "LoggerDockableWindow.Application must not be null.");
            }
            if (ClientId == null)
            {
                throw new ArgumentNullException("ClientId", "LoggerDockableWindow.ClientId must not be null.");
            }
            _app = Application;
            if (_dockableWindow == null)
            {
                // A new window starts visible only if visibilityFlag is true and the predicate
                // agrees or is absent.
                CreateDockableWithForm(ClientId, visibilityFlag && (ShouldBeVisibleFunc?.Invoke(InternalName) ?? true));
            }
            else if (!_dockableWindow.Visible && !DockableWindowUtils.UserClosed(_dockableWindow) && visibilityFlag)
            {
                // A hidden window is shown again only if the user did not close it, visibilityFlag
                // is true and the predicate agrees.
                if (ShouldBeVisibleFunc?.Invoke(InternalName) ?? true)
                {
                    _dockableWindow.Visible = true;
                }
            }
        }

        public static void SetFont(string fontName, int fontSize)
        {
            _logWindow?.SetFont(fontName, fontSize);
        }


        public static void UpdateTheme()
        {
            _logWindow?.UpdateTheme();
        }


        private static void EnsureContent()
        {
            if (_logWindow == null)
            {
                // Requires the dockable window to exist already; this runs from its Show handler.
                var container = _dockableWindow!;
                _logWindow = new LogWindow(_app);
                // Shown first so it has a handle to embed. A zero handle leaves the container
                // without content.
                _logWindow.Show();
                var handleValue = _logWindow.WindowHandle;
                if (handleValue != IntPtr.Zero)
                {
                    container.AddChild(handleValue);
                }

                // Starts in step with the container; after that, the Show and Hide handlers keep
                // it updated.
                _logWindow.SetContainerIsVisible(isVisible: container.Visible);
            }
        }

        /// <summary>
        /// False until the dockable window has been created.
        /// </summary>
        public static bool Visible => _dockableWindow is { Visible: true };
    }
}
