// Stand-in for the CAD host program's object model: only the members this library calls, so that
// its code runs outside the host. It is not the host: a dockable window here only records its
// state and raises the show and hide events around a change of visibility, as the host does.
using System;
using System.Collections.Generic;

namespace Inventor
{
    public enum EventTimingEnum
    {
        kBefore,
        kAfter
    }

    public enum HandlingCodeEnum
    {
        kEventNotHandled,
        kEventHandled
    }

    /// <summary>Context handed to event handlers; the stand-in passes an empty one.</summary>
    public class NameValueMap : Dictionary<string, object>
    {
    }

    public delegate void DockableWindowEventHandler(DockableWindow dockableWindow, EventTimingEnum beforeOrAfter,
        NameValueMap context, out HandlingCodeEnum handlingCode);

    public delegate void DockableWindowHelpEventHandler(DockableWindow dockableWindow, NameValueMap context,
        out HandlingCodeEnum handlingCode);

    public class Application
    {
        public HelpManager HelpManager { get; } = new HelpManager();
        public GeneralOptions GeneralOptions { get; } = new GeneralOptions();
        public UserInterfaceManager UserInterfaceManager { get; }

        public Application()
        {
            UserInterfaceManager = new UserInterfaceManager(this);
        }
    }

    public class GeneralOptions
    {
        public string TextAppearance { get; set; } = "Segoe UI";
        public int TextSize { get; set; } = 9;
    }

    public class HelpManager
    {
        /// <summary>The topic last asked for; the host would show it in its help viewer.</summary>
        public string DisplayedTopic { get; private set; }

        public void DisplayHelpTopic(string topic)
        {
            DisplayedTopic = topic;
        }
    }

    public class UserInterfaceManager
    {
        internal UserInterfaceManager(Application application)
        {
            DockableWindows = new DockableWindows(application);
        }

        public DockableWindows DockableWindows { get; }
    }

    public class DockableWindows : List<DockableWindow>
    {
        private readonly Application _application;

        internal DockableWindows(Application application)
        {
            _application = application;
        }

        public DockableWindowsEvents Events { get; } = new DockableWindowsEvents();

        /// <summary>Adds a new, hidden dockable window.</summary>
        public DockableWindow Add(string clientId, string internalName, string title)
        {
            var window = new DockableWindow(_application, Events, clientId, internalName, title);
            Add(window);
            return window;
        }
    }

    public class DockableWindowsEvents
    {
        public event DockableWindowEventHandler OnShow;
        public event DockableWindowEventHandler OnHide;
        public event DockableWindowHelpEventHandler OnHelp;

        internal void Raise(DockableWindow window, bool show, EventTimingEnum timing)
        {
            var handler = show ? OnShow : OnHide;
            handler?.Invoke(window, timing, new NameValueMap(), out _);
        }
    }

    public class DockableWindow
    {
        private readonly DockableWindowsEvents _events;
        private bool _visible;

        internal DockableWindow(Application application, DockableWindowsEvents events, string clientId,
            string internalName, string title)
        {
            Application = application;
            _events = events;
            ClientId = clientId;
            InternalName = internalName;
            Title = title;
        }

        public object Application { get; }
        public string ClientId { get; }
        public string InternalName { get; }
        public string Title { get; }

        /// <summary>The native window that the host shows inside this dockable window.</summary>
        public IntPtr Child { get; private set; }

        /// <summary>Set when the user closed the window with its close button.</summary>
        public bool ClosedByUser { get; private set; }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (value == _visible)
                {
                    return;
                }
                if (value)
                {
                    ClosedByUser = false;
                }
                _events.Raise(this, value, EventTimingEnum.kBefore);
                _visible = value;
                _events.Raise(this, value, EventTimingEnum.kAfter);
            }
        }

        public void AddChild(IntPtr handle)
        {
            Child = handle;
        }

        /// <summary>What the host does when the user clicks the window's close button.</summary>
        public void Close()
        {
            Visible = false;
            ClosedByUser = true;
        }
    }
}
