/*
 * Pins down XL.Core's A1 cell-address parsing and arithmetic, its address ranges, how XLGeneric
 * reads single values and Excel's 1-based value arrays, and that XLContext finds nothing when no
 * Excel is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace XL.Core.Tests
{
    public class ExcelTests
    {
        [Fact]
        public void CellAddressParsesAndBuildsA1Addresses()
        {
            var anchored = new CellAddress("$C$12");
            // "$C$12" gives letter C, row text 12 and zero-based indices 2 and 11; the anchors
            // leave Column and Row but come back in ToString().
            Assert.Equal(("C", "12", 2, 11, true), (anchored.Column, anchored.Row, anchored.ColumnIndex, anchored.RowIndex, anchored.IsValid));
            Assert.Equal(("C12", "$C$12"), (anchored.ToString("{0}{1}"), anchored.ToString()));

            // Columns count in bijective base 26: 25 is Z, 26 is AA, 701 (26 + 676 - 1) is ZZ, and
            // 702 is AAA.
            Assert.Equal(new[] { "A1", "Z1", "AA1", "AB1", "ZZ1", "AAA1" },
                new[] { 0, 25, 26, 27, 701, 702 }.Select(column => new CellAddress(0, column).Address));
            Assert.Equal(new[] { 25, 26, 701, 702 }, new[] { "Z1", "AA1", "ZZ1", "AAA1" }.Select(a => new CellAddress(a).ColumnIndex));

            CellAddress b2 = "B2";
            Assert.Equal("C3", b2.Add(1, 1).Address);
            Assert.Equal("A1", b2.Add(-1, -1).Address);
            // Add returns null instead of a cell left of column A or above row 1.
            Assert.Null(b2.Add(0, -2));
            Assert.Null(b2.Add(-2, 0));

            // Lowercase letters, a missing part, a range, a sheet prefix, a trailing anchor and
            // whitespace each make the address invalid.
            Assert.All(new[] { "a1", "A", "12", "A1:B2", "Sheet1!A1", "A$", " " }, bad => Assert.False(new CellAddress(bad).IsValid));
        }

        [Fact]
        public void CellAddressRangeSpansAndCells()
        {
            var range = new CellAddressRange("A1:C4");
            Assert.Equal(("A1", "C4", 4, 3), (range.From.Address, range.To.Address, range.RowSpan, range.ColSpan));
            var backwards = new CellAddressRange("C4:A1");
            // Spans are signed and count both ends, so C4:A1 gives -4 and -3, and a single cell
            // gives 1 by 1.
            Assert.Equal((-4, -3), (backwards.RowSpan, backwards.ColSpan));
            var single = new CellAddressRange("B2:B2");
            Assert.Equal((1, 1), (single.RowSpan, single.ColSpan));

            CellAddressRange list = "A1:B2, D4";
            // GetCells lists each written address, not the cells between them: A1:B2 yields only
            // A1 and B2. From is the first address and To the last.
            Assert.Equal(new[] { "A1", "B2", "D4" }, list.GetCells().Select(c => c.Address));
            Assert.Equal(("A1", "D4", true), (list.From.Address, list.To.Address, list.IsValid));
            Assert.False(new CellAddressRange("A1:b2").IsValid);
            Assert.False(new CellAddressRange("").IsValid);

            Assert.Equal("$A$1:C3", new CellAddressRange("$A$1", "C3").Range);
        }

        [Fact]
        public void XLGenericReadsValuesAndMatrices()
        {
            // Excel hands back 1-based arrays; AsMatrixOf rebases them to 0-based, so [1,1]
            // becomes [0,0] and [2,3] becomes [1,2].
            var excel = (object[,])Array.CreateInstance(typeof(object), new[] { 2, 3 }, new[] { 1, 1 });
            excel[1, 1] = "a";
            excel[2, 3] = 4.0;
            var matrix = new XLGeneric(excel).AsMatrixOf<object>();
            Assert.Equal((2, 3), (matrix.GetLength(0), matrix.GetLength(1)));
            Assert.Equal(("a", 4.0), (matrix[0, 0], matrix[1, 2]));

            // A flat list becomes a one-row matrix.
            var row = new XLGeneric(new List<int> { 1, 2, 3 }).AsMatrixOf<int>();
            Assert.Equal((1, 3), (row.GetLength(0), row.GetLength(1)));
            Assert.Equal((1, 3), (row[0, 0], row[0, 2]));

            var number = new XLGeneric(5);
            Assert.True(number.IsTypeOf<int>());
            Assert.False(number.IsTypeOf<string>());
            Assert.Equal(5, number.AsTypeOf<int>());
            Assert.Throws<InvalidCastException>(() => number.AsTypeOf<string>());

            var nothing = new XLGeneric(null);
            // Null matches no type, not even object. AsTypeOf gives the type's default, and
            // AsMatrixOf gives null.
            Assert.False(nothing.IsTypeOf<object>());
            Assert.Equal((0, null), (nothing.AsTypeOf<int>(), nothing.AsTypeOf<string>()));
            Assert.Null(nothing.AsMatrixOf<object>());
        }

        [Fact]
        public void XLContextWithNoExcelRunningIsEmpty()
        {
            // Building and disposing a context first shows that neither step throws without Excel,
            // and that a later context still starts empty.
            using (new XLContext()) { }
            using var context = new XLContext();
            Assert.Empty(context.Applications);
            Assert.Empty(context.Workbooks);
            Assert.Empty(context.Worksheets);
        }
    }
}
