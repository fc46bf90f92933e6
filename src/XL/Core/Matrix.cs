/*
 * Provides two IMatrix views over a T[,]. Matrix maps indices one to one. DNMatrix adds one to
 * both indices in its two-index indexer, so M[0, 0] reads array element [1, 1], which suits arrays
 * whose bounds start at 1. DNMatrix also acts as a list of rows. Count and IsReadOnly come from
 * the array, and rows can be read or written, but its other list members throw
 * NotSupportedException.
 */
using System.Collections;
using System.Collections.Generic;
using XL.Core.Interfaces;

namespace XL.Core
{
    internal class Matrix<T> : IMatrix<T>
    {
        public readonly T[,] _matrix;
        public T this[int i, int j] { get => _matrix[i, j]; set => _matrix[i, j] = value; }

        /// <summary>
        /// Allocates a zero-based array; Range.ReadValues uses a 1 x 1 matrix to hold a single cell
        /// value.
        /// </summary>
        public Matrix(int rows, int cols)
            : this(new T[rows, cols])
        { }

        public Matrix(T[,] matrix) => _matrix = matrix;

        public int GetLength(int dimension) => _matrix.GetLength(dimension);
    }

    /// <summary>
    /// Optimized DNMatrix using T[,] type to avoid allocations at creation.
    /// It shifts both indices by one, i.e. M[1, 2] == _matrix[2, 3];
    /// </summary>
    internal class DNMatrix<T> : IMatrix<T>, IList<IList<T>>
    {
        private readonly T[,] _matrix;
        public T this[int i, int j] { get => _matrix[i + 1, j + 1]; set => _matrix[i + 1, j + 1] = value; }

        public IEnumerable<T> this[int i]
        {
            get
            {
                // Columns run from 1 through GetLength(1) inclusive, so the array's column indices
                // must span 1 to its length. The row i is used unshifted, so row list index 1
                // covers the same cells as M[0, j].
                for (int cols = _matrix.GetLength(1), j = 1; j <= cols; j++)
                {
                    yield return _matrix[i, j];
                }
            }

            set
            {
                var j = 1;
                // Values fill columns from 1 upward in sequence order; a sequence longer than the
                // row makes the array throw IndexOutOfRangeException.
                foreach (var e in value)
                {
                    _matrix[i, j++] = e;
                }
            }
        }

        public DNMatrix(T[,] matrix) => _matrix = matrix;

        public int GetLength(int dimension) => _matrix.GetLength(dimension);


        int ICollection<IList<T>>.Count => _matrix.GetLength(0);

        /// <summary>
        /// Arrays report false here, so the row list looks writable.
        /// </summary>
        bool ICollection<IList<T>>.IsReadOnly => _matrix.IsReadOnly;

        IList<T> IList<IList<T>>.this[int index] 
        { 
            // Each read copies the row into a new List, so edits to the returned list do not reach
            // the matrix until assigned back through this setter.
            get => System.Linq.Enumerable.ToList(this[index]); 
            set => this[index] = value; 
        }

        int IList<IList<T>>.IndexOf(IList<T> item) => throw new System.NotSupportedException("DNMatrix does not support IndexOf method call.");

        void IList<IList<T>>.Insert(int index, IList<T> item) => throw new System.NotSupportedException("DNMatrix does not support Insert method call.");

        void IList<IList<T>>.RemoveAt(int index) => throw new System.NotSupportedException("DNMatrix does not support RemoveAt method call.");

        void ICollection<IList<T>>.Add(IList<T> item) => throw new System.NotSupportedException("DNMatrix does not support Add method call.");

        void ICollection<IList<T>>.Clear() => throw new System.NotSupportedException("DNMatrix does not support Clear method call.");

        bool ICollection<IList<T>>.Contains(IList<T> item) => throw new System.NotSupportedException("DNMatrix does not support Contains method call.");

        void ICollection<IList<T>>.CopyTo(IList<T>[] array, int arrayIndex) => throw new System.NotSupportedException("DNMatrix does not support CopyTo method call.");

        bool ICollection<IList<T>>.Remove(IList<T> item) => throw new System.NotSupportedException("DNMatrix does not support CopyTo method call.");

        IEnumerator<IList<T>> IEnumerable<IList<T>>.GetEnumerator() => throw new System.NotSupportedException("DNMatrix does not support GetEnumerator method call.");

        IEnumerator IEnumerable.GetEnumerator() => throw new System.NotSupportedException("DNMatrix does not support GetEnumerator method call.");
    }
}
