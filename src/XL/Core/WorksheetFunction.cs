/*
 * Wraps the interop WorksheetFunction object and exposes it unchanged through Functions, for
 * direct calls to worksheet functions.
 */
using Excel = Microsoft.Office.Interop.Excel;

namespace XL.Core
{
    public class WorksheetFunction : XLBase<Excel.WorksheetFunction>
    {
        public Excel.WorksheetFunction Functions => ComObject;

        internal WorksheetFunction(object comExcelRef, Interfaces.IXLComObject parent) : base(comExcelRef, parent) { }
    }
}
