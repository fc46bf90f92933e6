/*
 * Wraps an Excel interop workbook and exposes its name, path, activation, active sheet and sheet
 * collection. Each read of ActiveWorksheet disposes the wrapper returned by the previous read and
 * builds a new one, so an earlier result must not be kept and used. Dispose releases the sheet
 * collection only if it was ever built, then the last active-sheet wrapper, and then runs the base
 * cleanup.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace XL.Core
{
    public class Workbook : XLBase<Excel.Workbook>
    {
        /// <summary>
        /// Holds the latest ActiveWorksheet result so that the next read, or Dispose, can release
        /// it.
        /// </summary>
        private volatile Worksheet _activeWorksheet;
        private readonly Lazy<Worksheets> _worksheets;

        public override string Name => ComObject?.Name;

        public string Path => ComObject?.Path;

        public Worksheet ActiveWorksheet
        {
            get
            {
                if (ComObject is Excel.Workbook xlWb)
                {
                    _activeWorksheet?.Dispose();
                    return _activeWorksheet = new Worksheet(xlWb.ActiveSheet, this);
                }
                return null;
            }
        }

        public Worksheets Worksheets => _worksheets.Value;

        internal Workbook(object comExcelRef, Interfaces.IXLComObject parent) : base(comExcelRef, parent)
        {
            // The true argument makes creation thread-safe. A wrapped object that is not a
            // workbook yields null, and the Lazy caches that null for good.
            _worksheets = new Lazy<Worksheets>
            (
                () =>
                    {
                        return ComObject is Excel.Workbook xlWb ? new Worksheets(xlWb.Sheets, this) : null;
                    },
                    true
            );
        }

        public bool Activate()
        {
            if (ComObject is Excel.Workbook xlWb)
            {
                xlWb.Activate();
                return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Checking IsValueCreated keeps Dispose from building the sheet collection
                    // only to release it.
                    if (_worksheets.IsValueCreated)
                    {
                        _worksheets.Value?.Dispose();
                    }
                    _activeWorksheet?.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
