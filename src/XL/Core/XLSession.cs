/*
 * Finds the EXCEL processes running in one Windows session and collects the Excel windows of those
 * that have a main window. Processes is queried again on every property read, so each result
 * reflects the moment of the call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace XL.Core
{
    internal class XLSession
    {
        public static XLSession NewInstance => new XLSession(Process.GetCurrentProcess().SessionId);

        public XLSession(int sessionId)
        {
            SessionId = sessionId;
        }

        public int SessionId { get; }

        private IEnumerable<Process> Processes => Process.GetProcessesByName("EXCEL").Where(p => p.SessionId == SessionId);
        public IEnumerable<int> ProcessIds => Processes.Select(p => p.Id).ToArray();

        /// <summary>
        /// Any exception from the window lookup becomes null, which XlWindows filters out, so one
        /// failing process does not abort the enumeration.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Window TryGetExcelWindow(Process process)
        {
            try
            {
                return process.AsExcelWindow();
            }
            catch {
                return null;
            }
        }

        public Microsoft.Office.Interop.Excel.Window[] XlWindows => Processes
            .Where(it => it.IsVisible())
            .Select(TryGetExcelWindow)
            .Where(it => it != null)
            .ToArray();
    }
}
