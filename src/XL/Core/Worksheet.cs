/*
 * Wraps an interop worksheet. It reads and writes rectangular blocks of cell values as flat
 * row-major sequences, builds Range wrappers for cells, rows, columns and the used range,
 * evaluates names and searches the used range. Every Range property and method builds a new
 * wrapper on each call. The indexers, Search and GetMergedArea dispose the intermediate ranges
 * they open. When the wrapped object is not a worksheet, methods return null, false or -1.
 */
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace XL.Core
{
    public class Worksheet : XLBase<Excel.Worksheet>
    {
        #region Methods

        /// <summary>
        /// Builds a CellAddressRange from the two corner addresses and hands it to the range
        /// indexer.
        /// </summary>
        public IEnumerable<object> this[CellAddress from, CellAddress to]
        {
            get => this[new CellAddressRange(from, to)];
            set => this[new CellAddressRange(from, to)] = value;
        }

        public IEnumerable<object> this[CellAddressRange range]
        {
            // Values come out row by row, so a 2×3 block yields [0,0], [0,1], [0,2], [1,0] and so
            // on. Because this is an iterator, the range is opened only when enumeration starts
            // and is disposed when it ends or is abandoned.
            get
            {
                using (var xlRange = GetRange(range))
                {
                    if (xlRange != null && !xlRange.IsNull)
                    {
                        var matrix = xlRange.ReadValues();
                        if (matrix != null)
                        {
                            for (int row = 0, n = matrix.GetLength(0), m = matrix.GetLength(1); row < n; row++)
                            {
                                for (int col = 0; col < m; col++)
                                {
                                    yield return matrix[row, col];
                                }
                            }
                        }
                    }
                }
            }
            // The matrix size comes from the range's RowSpan and ColSpan, not from the sequence.
            // Extra values are ignored, and cells past the end of the sequence stay null. For
            // example, a 2×2 range given three values writes [v1, v2; v3, null]. A null value
            // writes a block of nulls.
            set
            {
                using (var xlRange = GetRange(range))
                {
                    if (xlRange != null && !xlRange.IsNull)
                    {
                        var v = (value ?? Enumerable.Empty<object>()).GetEnumerator();

                        int n = range.RowSpan;
                        int m = range.ColSpan;
                        var matrix = new object[n, m];
                        for (int row = 0; row < n; row++)
                        {
                            for (int col = 0; col < m; col++)
                            {
                                if (v.MoveNext())
                                {
                                    matrix[row, col] = v.Current;
                                }
                                else
                                {
                                    // Setting row to n ends the outer loop as well, since the
                                    // break only leaves the inner one.
                                    row = n;
                                    break;
                                }
                            }
                        }

                        xlRange.WriteValues(matrix);
                    }
                }
            }
        }

        public override string Name => ComObject?.Name;

        /// <summary>
        /// Interop sheet indexes start at 1, so the first sheet gives 0 here. The value -1 means
        /// there is no worksheet.
        /// </summary>
        public int Index => ComObject is Excel.Worksheet xlWs ? xlWs.Index - 1 : -1;

        public Range Columns => ComObject is Excel.Worksheet xlWs ? new Range(xlWs.Columns, this) : null;

        public Range Rows => ComObject is Excel.Worksheet xlWs ? new Range(xlWs.Rows, this) : null;

        public Range UsedRange => ComObject is Excel.Worksheet xlWs ? new Range(xlWs.UsedRange, this) : null;

        internal Worksheet(object comExcelRef, Interfaces.IXLComObject parent) : base(comExcelRef, parent) { }

        public bool Activate()
        {
            if (ComObject is Excel.Worksheet xlWs)
            {
                xlWs.Activate();
                return true;
            }
            return false;
        }

        public Range GetRange(CellAddress from, CellAddress to) => ComObject is Excel.Worksheet xlWs ? new Range(xlWs.Range[from.Address, to.Address], this) : null;

        public Range GetRange(CellAddressRange range) => ComObject is Excel.Worksheet xlWs ? new Range(xlWs.Range[range.Range], this) : null;

        public Range GetCell(CellAddress cell) => ComObject is Excel.Worksheet xlWs ? new Range(xlWs.Range[cell.Address], this) : null;

        public XLGeneric Evaluate(object name) => ComObject is Excel.Worksheet xlWs ? new XLGeneric(xlWs.Evaluate(name), this) : null;

        public bool Select()
        {
            if (ComObject is Excel.Worksheet xlWs)
            {
                xlWs.Select();
                return true;
            }
            return false;
        }

        public IEnumerable<Range> Search(string pattern)
        {
            var ranges = new List<Range>();
            using (var allRange = UsedRange)
            {
                if (allRange != null)
                {
                    // Searches the used range, looking in formulas for partial matches, going by
                    // columns and forward.
                    var firstFound = allRange.Find(pattern, null, Excel.XlFindLookIn.xlFormulas, Excel.XlLookAt.xlPart, Excel.XlSearchOrder.xlByColumns, Excel.XlSearchDirection.xlNext, false, false);
                    // FindNext wraps around to the first match, so the loop ends when an address
                    // already collected turns up again. Matches at A1 and B3 give A1, B3 and then
                    // A1 again, which stops the loop. The collected wrappers are returned
                    // undisposed.
                    while (firstFound != null && !firstFound.IsNull && !firstFound.IsDisposed)
                    {
                        if (ranges.Select(x => x.Address.Address).Contains(firstFound.Address.Address))
                        {
                            // The repeated match is not returned, so its wrapper is released here.
                            firstFound.Dispose();
                            break;
                        }
                        ranges.Add(firstFound);
                        firstFound = allRange.FindNext(firstFound);
                    }
                }
            }
            return ranges;
        }

        /// <summary>
        /// Returns the merge area that contains the cell, with its row and column counts through
        /// the out parameters. Without a worksheet, both counts are -1 and the result is null. If
        /// the merge area is null, both counts are 0.
        /// </summary>
        public Range GetMergedArea(CellAddress cell, out int rowCount, out int columnCount)
        {
            using (var cellRange = GetRange(cell, cell))
            {
                if (cellRange != null)
                {
                    var mergedArea = cellRange.MergeArea;
                    // The Rows and Columns wrappers are disposed as soon as they are counted. The
                    // merge area itself is handed back to the caller.
                    using (var rows = mergedArea?.Rows) rowCount = rows?.Count ?? 0;
                    using (var columns = mergedArea?.Columns) columnCount = columns?.Count ?? 0;
                    return mergedArea != null && !mergedArea.IsNull ? mergedArea : null;
                }
            }
            rowCount = columnCount = -1;
            return null;
        }
        #endregion Methods

        /// <summary>
        /// Nothing beyond the base cleanup is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing) { }
            }

            base.Dispose(disposing);
        }
    }
}
