using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace XL.Core
{
    public class CellAddress
    {
        private readonly string _address;
        private readonly Lazy<string> _row;
        private readonly Lazy<string> _column;
        private readonly Lazy<int> _rowIndex;
        private readonly Lazy<int> _columnIndex;

        public string Address => _address;

        public string Row => _row.Value;

        public string Column => _column.Value;

        public int RowIndex => _rowIndex.Value;

        public int ColumnIndex => _columnIndex.Value;

        /// <summary>
        /// Accepts one A1 cell, optionally with $ anchors, such as "$B$7"; lowercase letters,
        /// ranges and sheet prefixes fail.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(_address) && Regex.IsMatch(_address, @"^\$?[A-Z]+\$?\d+$");

        /// <summary>
        /// The address is not validated here; parsing happens lazily on first access to Row, Column
        /// or their indices.
        /// </summary>
        public CellAddress(string address) : this() => _address = address;

        public CellAddress(int row, int column)
            : this()
            => _address = this.IndexToExcelColumn(column) + this.IndexToExcelRow(row);

        private CellAddress()
        {
            // Row is whatever follows the leading letters once $ signs are removed, so "$C$12"
            // gives "12".
            _row = new Lazy<string>(() => string.Concat(_address.Replace("$", "").SkipWhile(x => char.IsLetter(x))));
            _column = new Lazy<string>(() => string.Concat(_address.Replace("$", "").TakeWhile(x => char.IsLetter(x))));
            // RowIndex throws when Row is not an integer, for example on an empty or column-only
            // address.
            _rowIndex = new Lazy<int>(() => this.ExcelRowToIndex(this.Row));
            _columnIndex = new Lazy<int>(() => this.ExcelColumnToIndex(this.Column));
        }

        /// <summary>
        /// Offsets are zero-based deltas; "B2".Add(1, 1) gives "C3", and a result left of column A
        /// or above row 1 gives null.
        /// </summary>
        public CellAddress Add(int row, int column)
        {
            var rowIndex = this.ExcelRowToIndex(this.Row) + row;
            var columnIndex = this.ExcelColumnToIndex(this.Column) + column;

            return rowIndex < 0 || columnIndex < 0 ? null : new CellAddress(rowIndex, columnIndex);
        }

        public override string ToString() => _address;

        /// <summary>
        /// Placeholder {0} is the column letters and {1} the row number, so "{0}{1}" on "$C$12"
        /// gives "C12".
        /// </summary>
        public string ToString(string format) => string.Format(format, this.Column, this.Row);

        public static implicit operator CellAddress(string address) => address == null ? null : new CellAddress(address);

        //================================================
        // Helper Functions
        //================================================

        /// <summary>
        /// The row number has to be decremented by one because row indices are counted 
        /// from zero while the first Excel row has index 1.
        /// </summary>
        private int ExcelRowToIndex(string row) => int.Parse(row) - 1;

        private string IndexToExcelRow(int rowIndex) => (rowIndex + 1).ToString();

        /// <summary>
        /// Excel numbers columns with letters: A, B, C, etc.. 
        /// It starts with A-Z, then it continues with two-letter, three-letter 
        /// combination: AA-ZZ, AAA-ZZZ where AA follows Z, and AAA follows ZZ...
        /// With the following algorithm you get a zero-based column index 
        /// where the first column (A) has index 0:
        /// </summary>
        private int ExcelColumnToIndex(string letters)
        {
            // Empty input, more than four letters or any non-letter all give -1.
            if (string.IsNullOrWhiteSpace(letters) || letters.Length > 4 || letters.Any(x => !char.IsLetter(x)))
            {
                return -1;
            }

            var sum = 0;
            foreach (var c in letters)
            {
                // Letters act as base-26 digits with A=1, so "AB" gives 1*26 + 2 = 28, and 27
                // after the final minus one.
                sum *= 26;
                sum += char.ToUpperInvariant(c) - 'A' + 1;
            }

            return sum - 1;
        }

        private string IndexToExcelColumn(int colIndex)
        {
            return colIndex < 0
                ? null
                : colIndex < 26
                    ? this.IndexToOneLetterExcelColumn(colIndex)
                    : this.IndexToExcelColumn(Math.DivRem(colIndex, 26, out var remainder) - 1) + this.IndexToOneLetterExcelColumn(remainder);
        }

        private string IndexToOneLetterExcelColumn(int colIndex) => ((char)('A' + colIndex)).ToString();
    }
}
