using System;
using System.Windows;
using System.Windows.Interop;

namespace AccdbMerge
{
    /// <summary>
    /// Dialogs answered only by their own links lose the system menu and its close box.
    /// </summary>
    static class SystemMenu
    {
        const int GWL_STYLE = -16, WS_SYSMENU = 0x80000;

        public static void Remove(Window window, Func<IntPtr, int, int> getWindowLong, Func<IntPtr, int, int, int> setWindowLong)
        {
            window.SourceInitialized += (s, e) =>
            {
                var handle = new WindowInteropHelper(window).Handle;
                setWindowLong(handle, GWL_STYLE, getWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
            };
        }
    }
}
