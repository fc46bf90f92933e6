/*
 * Wraps an Excel Areas collection so that each numeric lookup returns a new Range. The name
 * indexer returns null, and Count is 0 when no COM object is held.
 */
using System;
using XL.Core.Interfaces;

namespace XL.Core
{
    public class Areas : XLCollection<Range, Microsoft.Office.Interop.Excel.Areas>
    {
        public override Range this[string name] => null;
        public override int Count => ComObject?.Count ?? 0;

        internal Areas(object comExcelRef, IXLComObject parent) : base(comExcelRef, parent) { }

        /// <summary>
        /// The new Range takes this collection's parent as its own parent, not the collection
        /// itself.
        /// </summary>
        protected override Range CreateItem(Microsoft.Office.Interop.Excel.Areas comRef, int index)
            => new Range(comRef[index], this.Parent);

        protected override Range CreateItem(Microsoft.Office.Interop.Excel.Areas comRef, string name)
            => throw new NotSupportedException("Areas do not support associative indexer.");
    }
}
