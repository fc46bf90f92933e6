using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using XL.Core.Interfaces;

namespace XL.Core
{
    /// <summary>
    /// Wraps a COM Range; the child objects it creates keep it as parent and are released in
    /// Dispose.
    /// </summary>
    public class Range : XLCollection<XLGeneric, Microsoft.Office.Interop.Excel.Range>
    {
        private readonly Lazy<Range> _columns;
        private readonly Lazy<Range> _rows;
        private readonly Lazy<Areas> _areas;

        private volatile Font _font;
        private volatile Range _mergeArea;
        private volatile XLGeneric _mergeCells;

        /// <summary>
        /// A single cell gives a scalar and a multi-cell range gives a one-based object[,].
        /// </summary>
        public object Value => this.ComObject?.get_Value(Missing.Value);
        public object Formula => this.ComObject?.Formula;
        public CellAddress Address
        {
            get
            {
                var address = this.ComObject?.get_Address(Missing.Value, Missing.Value, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
                return string.IsNullOrWhiteSpace(address) ? null : new CellAddress(address);
            }
        }

        public override int Count => this.ComObject?.Count ?? 0;

        /// <summary>
        /// Returns zero based column index of the first cell.
        /// </summary>
        public int Column => (this.ComObject?.Column - 1) ?? -1;

        /// <summary>
        /// Gets the columns in the specified procedure
        /// with first column being index at index zero.
        /// </summary>
        public Range Columns => _columns.Value;

        /// <summary>
        /// Returns zero based row index of the first cell.
        /// </summary>
        public int Row => (this.ComObject?.Row - 1) ?? -1;

        /// <summary>
        /// Gets the rows in the specified procedure
        /// with first row being index at index zero.
        /// </summary>
        public Range Rows => _rows.Value;

        /// <summary>
        /// Returns collection of non-contiguous areas in a selection, represented by a collection of Range objects.
        /// </summary>
        public Areas Areas => _areas.Value;

        public object NumberFormat { get => this.ComObject?.NumberFormat; set { if (this.ComObject != null) this.ComObject.NumberFormat = value; } }
        public object NumberFormatLocal { get => this.ComObject?.NumberFormatLocal; set { if (this.ComObject != null) this.ComObject.NumberFormatLocal = value; } }

        /// <summary>
        /// Returns a Font object that represents the font of the specified object.
        /// </summary>
        public Font Font => _font ?? (_font = (this.ComObject != null ? new Font(this.ComObject.Font, this) : null));

        /// <summary>
        /// Returns 'this' if no merge and range address if otherwise.
        /// </summary>
        public Range MergeArea
        {
            get
            {
                if (this.ComObject == null) return null;

                // Each access releases the previous MergeArea wrapper, so a reference kept from an
                // earlier call is disposed.
                _mergeArea?.Dispose();
                return (_mergeArea = new Range(this.ComObject.MergeArea, this));
            }
        }

        public XLGeneric MergeCells
        {
            get
            {
                if (this.ComObject == null) return null;

                // Same rule as MergeArea: the earlier MergeCells wrapper is released on every
                // access.
                _mergeCells?.Dispose();
                return (_mergeCells = new XLGeneric(this.ComObject.MergeCells, this));
            }
        }

        public bool IsMerged
        {
            get
            {
                if (this.ComObject == null) return false;

                using (var behavior = new XLGeneric(this.ComObject.MergeCells, this))
                {
                    // DBNull marks a range that is partly merged, and false one that is not merged.
                    return behavior.IsTypeOf<bool>() && behavior.AsTypeOf<bool>();
                }
            }
        }

        public XLGeneric Top => this.ComObject == null ? null : new XLGeneric(this.ComObject.Top, this);

        public XLGeneric Left => this.ComObject == null ? null : new XLGeneric(this.ComObject.Left, this);

        public XLGeneric Width => this.ComObject == null ? null : new XLGeneric(this.ComObject.Width, this);

        public XLGeneric Height => this.ComObject == null ? null : new XLGeneric(this.ComObject.Height, this);

        public Microsoft.Office.Interop.Excel.XlHAlign HorizontalAlignment
        {
            get
            {
                if (this.ComObject == null) return default(Microsoft.Office.Interop.Excel.XlHAlign);

                using (var behavior = new XLGeneric(this.ComObject.HorizontalAlignment, this))
                {
                    // Excel answers a number; mixed alignments across the range give Null, so they
                    // read as the default value.
                    return behavior.IsTypeOf<int>()
                        ? (Microsoft.Office.Interop.Excel.XlHAlign)behavior.AsTypeOf<int>()
                        : default(Microsoft.Office.Interop.Excel.XlHAlign);
                }
            }

            set { if (this.ComObject != null) this.ComObject.HorizontalAlignment = value; }
        }

        public Microsoft.Office.Interop.Excel.XlVAlign VerticalAlignment
        {
            get
            {
                if (this.ComObject == null) return default(Microsoft.Office.Interop.Excel.XlVAlign);

                using (var behavior = new XLGeneric(this.ComObject.VerticalAlignment, this))
                {
                    return behavior.IsTypeOf<int>()
                        ? (Microsoft.Office.Interop.Excel.XlVAlign)behavior.AsTypeOf<int>()
                        : default(Microsoft.Office.Interop.Excel.XlVAlign);
                }
            }

            set { if (this.ComObject != null) this.ComObject.VerticalAlignment = value; }
        }

        internal Range(object comExcelRef, IXLComObject parent) : base(comExcelRef, parent)
        {
            _columns = new Lazy<Range>(() => {
                return this.ComObject != null ? new Range(this.ComObject.Columns, this) : null;
            }, true);

            _rows = new Lazy<Range>(() => {
                return this.ComObject != null ? new Range(this.ComObject.Rows, this) : null;
            }, true);

            _areas = new Lazy<Areas>(() => {
                return this.ComObject != null ? new Areas(this.ComObject.Areas, this) : null;
            }, true);
        }

        /// <summary>
        /// Items get this range's parent, not this range, so they stay alive after this wrapper is
        /// disposed.
        /// </summary>
        protected override XLGeneric CreateItem(Microsoft.Office.Interop.Excel.Range comRef, int index) => new XLGeneric(comRef[index, Missing.Value], this.Parent);
        protected override XLGeneric CreateItem(Microsoft.Office.Interop.Excel.Range comRef, string name) => new XLGeneric(comRef[name, Missing.Value], this.Parent);

        public bool Activate()
        {
            if (this.ComObject != null)
            {
                this.ComObject.Activate();
                return true;
            }

            return false;
        }

        public IMatrix<object> ReadFormulas()
        {
            var formulas = this.Formula;
            if (formulas != null)
            {
                var behavior = new XLGeneric(formulas, this);

                // A single-cell formula is a string, which is itself IEnumerable, so strings are
                // excluded first to keep them scalar.
                if (!behavior.IsTypeOf<string>())
                {
                    if (behavior.IsTypeOf<IEnumerable>() || behavior.IsTypeOf<object[]>())
                    {
                        return behavior.AsMatrixOf<object>();
                    }
                }

                // Scalars are wrapped in a 1x1 matrix so callers always index from [0, 0].
                return new Matrix<object>(1, 1) { [0, 0] = behavior.AsTypeOf<object>() };
            }

            // Null means no COM object, not an empty cell.
            return null;
        }

        public IMatrix<object> ReadValues()
        {
            var values = this.Value;
            if (values != null)
            {
                var behavior = new XLGeneric(values, this);

                if (!behavior.IsTypeOf<string>())
                {
                    if (behavior.IsTypeOf<IEnumerable>() || behavior.IsTypeOf<object[]>())
                    {
                        return behavior.AsMatrixOf<object>();
                    }
                }

                return new Matrix<object>(1, 1) { [0, 0] = behavior.AsTypeOf<object>() };
            }

            return null;
        }

        public IEnumerable<T> ReadValues<T>()
        {
            if (!this.IsNull)
            {
                var matrix = this.ReadValues();
                if (matrix != null)
                {
                    var rows = matrix.GetLength(0);
                    var cols = matrix.GetLength(1);

                    for (var i = 0; i < rows; i++)
                    {
                        for (var j = 0; j < cols; j++)
                        {
                            // The cast throws when a cell holds a different type, including null
                            // for a value type, and it happens lazily while enumerating.
                            yield return (T)matrix[i, j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The function writes formulas to the Excel cells.
        /// It also evaluates the formulas so Excel can see their effect on the worksheet.
        /// </summary>
        /// <param name="formulas">The matrix with Excel formulas. Cell index [0, 0] must be the first cell in the range.</param>
        public bool WriteFormulas(object[,] formulas)
        {
            if (this.ComObject != null)
            {
                // Writing through Formula makes Excel parse the text entries as formulas and keep
                // them, where Value2 would hold their results.
                this.ComObject.Formula = formulas;
                return true;
            }

            return false;
        }

        public bool WriteValues(object[,] values)
        {
            if (this.ComObject != null)
            {
                this.ComObject.Value = values;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The method clears all properties include format and even comments.
        /// To clear just the values and formulas, set the Value and Formula 
        /// properties to a blank String (para = “”)...
        /// </summary>
        public XLGeneric Clear() => this.ComObject != null ? new XLGeneric(this.ComObject.Clear(), this) : null;

        /// <summary>
        /// Clears the format of the Range...
        /// </summary>
        public XLGeneric ClearFormats() => this.ComObject != null ? new XLGeneric(this.ComObject.ClearFormats(), this) : null;

        public bool Merge()
        {
            if (this.ComObject != null)
            {
                this.ComObject.Merge();
                return true;
            }

            return false;
        }

        public bool UnMerge()
        {
            if (this.ComObject != null)
            {
                this.ComObject.UnMerge();
                return true;
            }

            return false;
        }

        public XLGeneric Copy() => this.ComObject != null ? new XLGeneric(this.ComObject.Copy(), this) : null;

        public XLGeneric Select() => (this.ComObject != null ? new XLGeneric(this.ComObject.Select(), this) : null);

        /// <summary>
        /// Returns the range reference for the specified range
        /// </summary>
        public string GetAddress() => this.ComObject?.get_Address(ReferenceStyle: Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1);

        /// <summary>
        /// Finds specific information in a range. 
        /// </summary>
        /// <param name="what">The data to search for</param>
        /// <param name="after">The range on which you want the search to start</param>
        /// <param name="lookIn">The type of information to search for</param>
        /// <param name="lookAt">The type of match</param>
        /// <param name="searchOrder">The search order</param>
        /// <param name="searchDirection">The search direction</param>
        /// <param name="matchCase">True to make the search case-sensitive</param>
        /// <param name="matchByte">True to have double-byte characters match only double-byte characters</param>
        /// <param name="searchFormat">The search format for the find operation</param>
        public Range Find(
                    object what,
                    object after = null,
                    Microsoft.Office.Interop.Excel.XlFindLookIn lookIn = Microsoft.Office.Interop.Excel.XlFindLookIn.xlValues,
                    Microsoft.Office.Interop.Excel.XlLookAt lookAt = Microsoft.Office.Interop.Excel.XlLookAt.xlPart,
                    Microsoft.Office.Interop.Excel.XlSearchOrder searchOrder = Microsoft.Office.Interop.Excel.XlSearchOrder.xlByColumns,
                    Microsoft.Office.Interop.Excel.XlSearchDirection searchDirection = Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
                    bool matchCase = false,
                    bool matchByte = false,
                    object searchFormat = null)
        {
            if (this.ComObject != null)
            {
                // Options not given go to Excel as Missing, so Excel uses its own defaults for
                // them.
                var cell = this.ComObject.Find(
                    what,
                    after ?? Missing.Value,
                    lookIn,
                    lookAt,
                    searchOrder,
                    searchDirection,
                    matchCase,
                    matchByte,
                    searchFormat ?? Missing.Value);

                if (cell != null)
                {
                    return new Range(cell, this);
                }
            }

            return null;
        }

        public Range FindNext(Range after)
        {
            // A missing or empty 'after' range ends the search with null instead of calling Excel.
            if (after == null || after.IsNull) return null;

            if (this.ComObject != null)
            {
                // FindNext continues from the settings of the last Find call on this range.
                var cell = this.ComObject.FindNext(after.ComObject);
                if (cell != null)
                {
                    return new Range(cell, this);
                }
            }

            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Only lazies that were already created are disposed, so disposal never builds
                    // new COM wrappers.
                    if (_columns.IsValueCreated)
                    {
                        _columns.Value?.Dispose();
                    }

                    if (_rows.IsValueCreated)
                    {
                        _rows.Value?.Dispose();
                    }

                    if (_areas.IsValueCreated)
                    {
                        _areas.Value?.Dispose();
                    }

                    // MergeArea and MergeCells wrappers are not released here.
                    _font?.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared range within a pool implementation...
        /// </summary>
        internal sealed class SharedRange : Range
        {
            internal SharedRange(object comExcelRef, IXLComObject parent) : base(comExcelRef, parent) { }

            /// <summary>
            /// Dispose does nothing, so the pooled COM reference stays alive for the other users of
            /// the pool.
            /// </summary>
            protected override void Dispose(bool disposing) { }
        }
    }
}
