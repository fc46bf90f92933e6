/*
 * Collection of worksheet wrappers over the interop Sheets object. Count reads the interop count
 * and is zero without an object. Items are fetched by one-based index or by name, and each is
 * wrapped in a new Worksheet with this collection's Parent.
 */
using Excel = Microsoft.Office.Interop.Excel;

namespace XL.Core
{
    public class Worksheets : XLCollection<Worksheet, Excel.Sheets>
    {
        public override int Count => ComObject?.Count ?? 0;

        internal Worksheets(object comExcelRef, Interfaces.IXLComObject parent) : base(comExcelRef, parent) { }

        protected override Worksheet CreateItem(Excel.Sheets comRef, int index) => new Worksheet(comRef[index], Parent);

        protected override Worksheet CreateItem(Excel.Sheets comRef, string name) => new Worksheet(comRef[name], Parent);
    }
}
