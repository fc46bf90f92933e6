using System;
using System.Runtime.InteropServices;

namespace XL.Core
{
    /// <summary>
    /// The Win32 calls behind ExtensionMethods; they run on Windows only.
    /// </summary>
    internal static class NativeMethods
    {
        private const uint OBJID_NATIVEOM = 0xFFFFFFF0;
        private static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("oleacc.dll")]
        private static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint objectId, ref Guid riid,
            [MarshalAs(UnmanagedType.IDispatch)] out object window);

        /// <summary>
        /// The workbook windows (class EXCEL7) sit in the desk area (XLDESK) of Excel's main
        /// window; the first one hands out its Window object. Null when there is none.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Window ExcelWindowFromMainWindowHandle(int mainWindowHandle)
        {
            IntPtr desk = FindWindowEx(new IntPtr(mainWindowHandle), IntPtr.Zero, "XLDESK", null);
            IntPtr workbookWindow = desk == IntPtr.Zero ? IntPtr.Zero : FindWindowEx(desk, IntPtr.Zero, "EXCEL7", null);
            if (workbookWindow == IntPtr.Zero) return null;

            Guid iid = IID_IDispatch;
            return AccessibleObjectFromWindow(workbookWindow, OBJID_NATIVEOM, ref iid, out object window) >= 0
                ? window as Microsoft.Office.Interop.Excel.Window
                : null;
        }

        /// <summary>
        /// The id of the process that owns the window, 0 when the handle is not a window.
        /// </summary>
        public static int ProcessIdFromWindowHandle(int? windowHandle)
        {
            GetWindowThreadProcessId(new IntPtr(windowHandle ?? 0), out uint processId);
            return (int)processId;
        }
    }
}
