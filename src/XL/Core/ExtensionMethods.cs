/*
 * Extension methods that map a Process to its Excel window and an Application back to its Process,
 * each throwing ArgumentNullException on a null receiver.
 */
using System;
using System.Diagnostics;

namespace XL.Core
{
    internal static class ExtensionMethods
    {
        public static Microsoft.Office.Interop.Excel.Window AsExcelWindow(this Process process)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            // A zero handle means the process has no main window, so the Excel window lookup is
            // skipped and null is returned.
            var mainWindowHandle = process.MainWindowHandle.ToInt32();
            if (mainWindowHandle == 0)
            {
                return null;
            }

            return NativeMethods.ExcelWindowFromMainWindowHandle(mainWindowHandle);
        }

        public static bool IsVisible(this Process process)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            return process.MainWindowHandle.ToInt32() != 0;
        }

        public static Process AsProcess(this Application app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            // GetProcessById throws ArgumentException when no running process has the returned id.
            return Process.GetProcessById(NativeMethods.ProcessIdFromWindowHandle(app.Hwnd));
        }
    }
}
