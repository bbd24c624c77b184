/*
 * Hooks a WPF window's Win32 message handling so the window claims keyboard input from a host
 * dialog manager and, when asked, swallows the message named WM_KEYF1.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.iLogic.UI.Utility
{
    public class WpfWindowKeyboardHook
    {
        public WpfWindowKeyboardHook(Window window, bool consumeF1)
        {
            _consumeF1 = consumeF1;
            // Get the window source by its visual
            if (PresentationSource.FromVisual(window) is HwndSource source)
            {
                // Add the hook
                source.AddHook(WndProc);
                Handle = source.Handle;
            }
        }
            
        /// <summary>
        /// Get the handle of the hooked window
        /// </summary>
        public IntPtr Handle { get; }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETDLGCODE)
            {
                handled = true;
                // Answering WM_GETDLGCODE with these flags tells the dialog manager the window
                // wants arrow keys, characters and all other keys, so they reach the window
                // instead of driving dialog navigation.
                return new IntPtr(DLGC_HASSETSEL | DLGC_WANTCHARS | DLGC_WANTALLKEYS | DLGC_WANTARROWS);
            }
            if (msg == WM_KEYF1 && _consumeF1)
            {
                // Setting handled stops further processing of the message; when _consumeF1 is
                // false the message passes through.
                handled = true;
            }
            return IntPtr.Zero;
        }
            
        private bool _consumeF1;
            
        private const uint DLGC_WANTARROWS = 0x0001;
        private const uint DLGC_WANTTAB = 0x0002;
        private const uint DLGC_WANTALLKEYS = 0x0004;
        private const uint DLGC_HASSETSEL = 0x0008;
        private const uint DLGC_WANTCHARS = 0x0080;
        private const uint WM_GETDLGCODE = 0x0087;
        private const uint WM_KEYF1 = 0x004D;
    }


}
