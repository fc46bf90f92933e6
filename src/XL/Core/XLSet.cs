using System.Collections.Generic;

namespace XL.Core
{
    /// <summary>
    /// The wrappers that XLContext gathers, each held once.
    /// </summary>
    public class XLSet<T> : HashSet<T>
    {
        public XLSet(IEnumerable<T> items) : base(items) { }
    }
}
