/*
 * Wraps a single Excel COM reference together with the wrapper of its parent object, and releases
 * that reference at most once per wrapper, either through Dispose or the finalizer. Subclasses
 * reach the reference as a typed value through ComObject, and IsNull reports when no reference was
 * passed in.
 */
using XL.Core.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace XL.Core
{
	public abstract class XLBase<T> : IXLComObject, IDisposable where T : class
	{
		readonly object _comObject;
		readonly IXLComObject _parent;

		/// <summary>
		/// Yields null rather than throwing when the stored object is not a T.
		/// </summary>
		protected T ComObject => _comObject as T;
		protected virtual void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (_comObject != null)
				{
					Marshal.ReleaseComObject(_comObject);
				}
				_isDisposed = true;
			}
		}

		private volatile bool _isDisposed = false;
		public virtual string Name => null;
		public IXLComObject Parent => _parent;
		public bool IsDisposed => _isDisposed;
        public bool IsNull => _comObject == null;

        internal XLBase(object comExcelRef, IXLComObject parent)
		{
			_comObject = comExcelRef;
			_parent = parent;
		}

		~XLBase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
