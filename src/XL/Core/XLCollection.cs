/*
 * Base for wrappers of interop collections. It caches item wrappers in two thread-safe
 * dictionaries, one keyed by zero-based position and one by name. The indexers return a cached
 * wrapper unless it has been disposed. Otherwise they ask CreateItem for a new one and store it,
 * disposing any wrapper it replaces. Enumeration walks positions 0 to Count-1 through the integer
 * indexer, which fills the position cache. Dispose releases every cached wrapper in both
 * dictionaries before the base cleanup.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace XL.Core
{
    public abstract class XLCollection<TItem, TBase> : XLBase<TBase>
        where TItem : class, Interfaces.IXLComObject
        where TBase : class, IEnumerable
    {
        #region fields
        /// <summary>
        /// Keyed by the zero-based position callers pass, not by the one-based interop index.
        /// </summary>
        private readonly ConcurrentDictionary<int, TItem> _items = new ConcurrentDictionary<int, TItem>();
        /// <summary>
        /// Keyed by the name exactly as passed. An item reached both by position and by name gets
        /// two separate wrappers, one in each dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, TItem> _associativeItems = new ConcurrentDictionary<string, TItem>();
        #endregion

        #region properties

        public TItem this[int i]
        {
            get
            {
                // A cached wrapper that has been disposed counts as a miss, so a new one is built
                // and replaces it.
                if (_items.TryGetValue(i, out var item) && !item.IsDisposed)
                {
                    return item;
                }

                // Negative or out-of-range indexes give null; the interop item is fetched with
                // i + 1 because interop collections start at 1.
                if (ComObject is TBase xlCollection && i >= 0 && Count > i)
                {
                    // For example, position 0 asks the interop collection for item 1.
                    var newValue = CreateItem(xlCollection, i + 1);
                    // If the key already holds an entry, such as a disposed wrapper or one stored
                    // by another thread in the meantime, the update branch disposes it and keeps
                    // newValue.
                    return _items.AddOrUpdate
                    (
                        i,
                        index => newValue,
                        (_, oldValue) =>
                            {
                                                                        (oldValue as IDisposable)?.Dispose();
                                return newValue;
                            }
                    );
                }

                return null;
            }
        }

        public virtual TItem this[string name]
        {
            get
            {
                // A null or empty name returns null without touching the interop object.
                if (!String.IsNullOrEmpty(name))
                {
                    if (_associativeItems.TryGetValue(name, out var item) && !item.IsDisposed)
                    {
                        return item;
                    }

                if (ComObject is TBase xlCollection)
                {
                    var newValue = CreateItem(xlCollection, name);
                    return _associativeItems.AddOrUpdate
                    (
                        name,
                        key => newValue,
                        (_, oldValue) =>
                            {
                                                                                (oldValue as IDisposable)?.Dispose();
                                    return newValue;
                            }
                    );
                }
                }

                return null;
            }
        }

        /// <summary>
        /// By default, Count is read through dynamic late binding and cast to int. Subclasses may
        /// override it with typed access.
        /// </summary>
        public virtual int Count => ComObject is TBase xlCollection ? (int)((dynamic)xlCollection).Count : 0;

        /// <summary>
        /// A typed view over GetEnumerator that casts each element to TItem. Null elements from the
        /// indexer pass through as null.
        /// </summary>
        public IEnumerable<TItem> Items
        {
            get
            {
                foreach (TItem item in this)
                {
                    yield return item;
                }
            }
        }
#endregion

        #region constructors

        internal XLCollection(object comExcelRef, Interfaces.IXLComObject parent) : base(comExcelRef, parent) {}

        #endregion

        #region methods

        /// <summary>
        /// Builds TItem by reflection, calling a constructor that may be non-public and takes the
        /// interop item and this collection. The item is fetched by dynamic indexing. If TItem has
        /// no such constructor, Activator throws MissingMethodException.
        /// </summary>
        protected virtual TItem CreateItem(TBase comRef, int index) => (TItem)Activator.CreateInstance(typeof(TItem), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { ((dynamic)comRef)[index], this }, CultureInfo.InvariantCulture);

        protected virtual TItem CreateItem(TBase comRef, string name) => (TItem)Activator.CreateInstance(typeof(TItem), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { ((dynamic)comRef)[name], this }, CultureInfo.InvariantCulture);

        #endregion

        public IEnumerator GetEnumerator()
        {
            // Count is read once, so items added or removed during enumeration do not change the
            // loop bound.
            for (int n = Count, i = 0; i < n; i++)
            {
                yield return this[i];
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    foreach (TItem item in _items.Values)
                    {
                        (item as IDisposable)?.Dispose();
                    }

                    // Wrappers in the name cache are separate objects from those in the position
                    // cache, so both dictionaries must be walked.
                    foreach (TItem item in _associativeItems.Values)
                    {
                        (item as IDisposable)?.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }
    }
}
