/*
 * Holds an A1-style range text such as "A1:C3" and derives its cells, first and last cell, and row
 * and column spans from that text. GetCells splits the text into cell addresses. From is the first
 * address it yields and To the last, each cached after the first read unless the cell constructor
 * already set them. Both spans are computed lazily from those two cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace XL.Core
{
    public class CellAddressRange
    {
        private readonly string _addressRange;
        private readonly Lazy<int> _rowSpan;
        private readonly Lazy<int> _colSpan;

        private volatile CellAddress _firstCell;
        private volatile CellAddress _lastCell;

        public string Range => _addressRange;

        public int RowSpan => _rowSpan.Value;

        public int ColSpan => _colSpan.Value;

        public CellAddress From => _firstCell ?? (_firstCell = this.GetCells().First());

        public CellAddress To => _lastCell ?? (_lastCell = this.GetCells().Last());

        /// <summary>
        /// Every address in every comma-separated part must pass CellAddress.IsValid.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(_addressRange) && this.GetCells().All(it => it.IsValid);

        public CellAddressRange(CellAddress from, CellAddress to)
            : this()
        {
            _firstCell = from;
            _lastCell = to;
            _addressRange = $"{from.Address}:{to.Address}";
        }

        public CellAddressRange(string range) : this() => _addressRange = range;

        private CellAddressRange()
        {
            _rowSpan = new Lazy<int>(() => {
                var span = this.To.RowIndex - this.From.RowIndex;
                // Spans count both end cells and keep the direction: A1 to A3 gives 2 - 0 + 1 = 3,
                // and A3 to A1 gives 0 - 2 - 1 = -3.
                return span < 0 ? span - 1 : span + 1;
            });

            _colSpan = new Lazy<int>(() => {
                var span = this.To.ColumnIndex - this.From.ColumnIndex;
                return span < 0 ? span - 1 : span + 1;
            });
        }

        public IEnumerable<CellAddress> GetCells()
        {
            // "A1:B2, D4" yields A1, B2 and D4 in that order, and a single-cell text yields just
            // that cell.
            foreach (var range in _addressRange.Split(',').Select(it => it.Trim()))
            {
                foreach (var cell in range.Split(':').Select(address => new CellAddress(address)))
                {
                    yield return cell;
                }
            }
        }

        public static implicit operator CellAddressRange(string range)
            => range == null ? null : new CellAddressRange(range);
    }
}
