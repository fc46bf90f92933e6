/*
 * Wraps a result of unknown type, such as the value Worksheet.Evaluate returns, and offers typed
 * views of it. The constructor passes the value to the base only if it is a COM object. When the
 * value is an interop Range, it keeps the range and reads its Value once; any other value is
 * stored as it is. The type checks, casts and ToString all use that stored value, while IsRange
 * and AsRange use the range.
 */
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace XL.Core
{
    public class XLGeneric : XLBase<object>
    {
        #region properties

        private Excel.Range _refRange;
        private readonly object _refValue;

        #endregion

        #region constructors

        /// <summary>
        /// Create an instance for testing outside of excel/vsto.
        /// </summary>
        public XLGeneric(object value) : this(value, null) { }

        internal XLGeneric(object refValue, Interfaces.IXLComObject parent)
            : base(refValue != null && Marshal.IsComObject(refValue) ? refValue : null, parent)
        {
            _refRange = refValue as Excel.Range;
            bool isRange = _refRange != null;

            // The range's Value is read only here, so later changes in the sheet are not
            // reflected.
            _refValue = isRange ? _refRange.Value : refValue;
        }
#endregion

        public bool IsTypeOf<T>() => _refValue != null && _refValue is T;

        /// <summary>
        /// A direct cast: a stored value of another type throws InvalidCastException, and null
        /// gives default(T).
        /// </summary>
        public T AsTypeOf<T>() => _refValue != null ? (T)_refValue : default(T);

        public Interfaces.IMatrix<T> AsMatrixOf<T>()
        {
            if (_refValue != null)
            {
                // A T[,] is also IEnumerable, so it must be checked first to keep its
                // two-dimensional shape.
                if (_refValue is T[,])
                {
                    return new DNMatrix<T>((T[,])_refValue);
                }

                // Any other sequence becomes a single row: three items give a 1×3 matrix. The
                // sequence is enumerated twice, once to count it and once to copy it. An item that
                // is not a T throws on the cast.
                if (_refValue is IEnumerable enumerable)
                {
                        int i = 0;
                        var matrix = new T[1, enumerable.OfType<object>().Count()];
                        foreach (var cell in enumerable)
                        {
                            matrix[0, i++] = (T)cell;
                        }
                    return new Matrix<T>(matrix);
                }
            }
            return null;
        }

        public bool IsRange => _refRange != null;

        /// <summary>
        /// Each call builds a new SharedRange around the stored range with this object's Parent.
        /// </summary>
        public Range AsRange() => IsRange ? new Range.SharedRange(_refRange, Parent) : null;

        /// <summary>
        /// A null value gives an empty string.
        /// </summary>
        public override string ToString() => _refValue is null ? string.Empty : _refValue.ToString();
    }
}
