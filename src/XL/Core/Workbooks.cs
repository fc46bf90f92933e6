/*
 * Collection of workbook wrappers. Count comes from the interop object and is zero without one.
 * Items are fetched by one-based index or by name, and each is wrapped in a new Workbook with this
 * collection's Parent.
 */
using Excel = Microsoft.Office.Interop.Excel;

namespace XL.Core
{
    public class Workbooks : XLCollection<Workbook, Excel.Workbooks>
    {
        public override int Count => ComObject?.Count ?? 0;

        internal Workbooks(object comExcelRef, Interfaces.IXLComObject parent) : base(comExcelRef, parent) { }

        protected override Workbook CreateItem(Excel.Workbooks comRef, int index) => new Workbook(comRef[index], Parent);

        protected override Workbook CreateItem(Excel.Workbooks comRef, string name) => new Workbook(comRef[name], Parent);
    }
}
