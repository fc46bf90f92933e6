/*
 * Wraps an Excel application COM object so callers reach its workbooks, active window, workbook,
 * sheet, cell and worksheet functions through disposable wrapper objects. Each property first
 * checks whether the COM reference is present and, if not, falls back to null, false or an enum's
 * default. The outer class keeps one wrapper per active object until that wrapper is disposed.
 * Dispose releases those wrappers, the lazily built workbook collection and the parent. The nested
 * SharedApplication instead builds a fresh wrapper on every read and disposes the one it returned
 * before.
 */
using System;
using System.Threading;
using XL.Core.Interfaces;

namespace XL.Core
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// The generic argument types ComObject as the Excel interop application, so members below call
    /// its properties directly without casts.
    /// </summary>
    public class Application : XLBase<Excel.Application>
    {
        // Full references that need to be kept track of for proper disposal
        private readonly Lazy<Workbooks> _workbooks;

        // Props
        #region Public Data Members

        public override string Name => ComObject?.Name;
        /// <summary>
        /// The internal constructor builds this Lazy in thread-safe mode, so one Workbooks wrapper
        /// is created on first read. If ComObject is null at that moment, the null result is cached
        /// and later reads also return null. SharedApplication overrides this property because it
        /// passes no Lazy.
        /// </summary>
        public virtual Workbooks Workbooks => _workbooks.Value;
        public Excel.XlWindowState WindowState
        {
            // With no COM object the getter yields the enum's zero value and the setter does
            // nothing. Interactive, ScreenUpdating, CutCopyMode and Cursor follow the same
            // pattern, with the bool properties returning false.
            get => ComObject?.WindowState ?? default(Excel.XlWindowState);
            set
            {
                if (ComObject == null) return;
                ComObject.WindowState = value;
            }
        }

        /// <summary>
        /// Nullable, so a missing COM object gives null rather than a handle of zero.
        /// </summary>
        public int? Hwnd => ComObject?.Hwnd;

        #endregion

        #region Singleton References

        // Active window
        private volatile Window _activeWindow;
        /// <summary>
        /// A new wrapper is made only when none is cached or the cached one was disposed. Otherwise
        /// the same wrapper comes back, even if Excel has since activated a different window. With
        /// no COM object the field is returned as it is, which may be null. The four properties
        /// below keep the same rule.
        /// </summary>
        public virtual Window ActiveWindow
            => (_activeWindow == null || _activeWindow.IsDisposed) && ComObject != null
            ? (_activeWindow = new Window(ComObject.ActiveWindow))
            : _activeWindow;


        // Active Workbook
        private volatile Workbook _activeWorkbook;
        public virtual Workbook ActiveWorkbook =>
            (_activeWorkbook == null || _activeWorkbook.IsDisposed) && ComObject != null
                ? (_activeWorkbook = new Workbook(ComObject.ActiveWorkbook, this))
                : _activeWorkbook;

        // Active Worksheet
        private volatile Worksheet _activeWorksheet;
        public virtual Worksheet ActiveWorksheet =>
            (_activeWorksheet == null || _activeWorksheet.IsDisposed) && ComObject != null
                ? (_activeWorksheet = new Worksheet((object)ComObject.ActiveSheet, this))
                : _activeWorksheet;

        // Active Cell
        private volatile Range _activeCell;
        public virtual Range ActiveCell =>
            (_activeCell == null || _activeCell.IsDisposed) && ComObject != null
                ? (_activeCell = new Range(ComObject.ActiveCell, this))
                : _activeCell;

        // Worksheet function reference
        private volatile WorksheetFunction _worksheetFunction;
        public virtual WorksheetFunction WorksheetFunction =>
            (_worksheetFunction == null || _worksheetFunction.IsDisposed) && ComObject != null
                ? (_worksheetFunction = new WorksheetFunction(ComObject.WorksheetFunction, this))
                : _worksheetFunction;

        public bool Interactive
        {
            get => ComObject?.Interactive ?? false;
            set
            {
                if (ComObject == null) return;
                ComObject.Interactive = value;
            }
        }

        public XLGeneric Selection
        {
            get
            {
                // Not cached: each read wraps the current selection in a new XLGeneric that this
                // class does not track, so disposing it is up to the caller.
                return ComObject == null
                    ? null
                    : new XLGeneric(ComObject.Selection, this);
            }
        }

        public XLGeneric International
        {
            get
            {
                // Also untracked, so the format methods below wrap each use in a using block.
                return ComObject == null
                    ? null
                    : new XLGeneric(ComObject?.get_International(), this);
            }
        }

        public bool ScreenUpdating
        {
            get => ComObject?.ScreenUpdating ?? false;
            set
            {
                if (ComObject == null) return;
                ComObject.ScreenUpdating = value;
            }
        }

        public Excel.XlCutCopyMode CutCopyMode
        {
            get => ComObject?.CutCopyMode ?? default(Excel.XlCutCopyMode);
            set
            {
                if (ComObject == null) return;
                ComObject.CutCopyMode = value;
            }
        }

        public Excel.XlMousePointer Cursor
        {
            get => ComObject?.Cursor ?? default(Excel.XlMousePointer);
            set
            {
                if (ComObject == null) return;
                ComObject.Cursor = value;
            }
        }
        #endregion

        internal Application(object comExcelRef, IXLComObject parent) : base(comExcelRef, parent)
        {
            _workbooks = new Lazy<Workbooks>(() => ComObject != null ? new Workbooks(ComObject.Workbooks, this) : null, true);
        }

        protected Application(object comExcelRef, IXLComObject parent, Lazy<Workbooks> workbooks) : base(comExcelRef, parent)
        {
            _workbooks = workbooks;
        }



        /// <summary>
        /// Reads four entries of the international settings array through a late-bound dynamic
        /// value. The result is the month code twice, the separator, the day code twice, the
        /// separator, then the year code four times. For example, codes m, d, y with separator /
        /// give mm/dd/yyyy.
        /// </summary>
        public string GetRegionalDateFormat()
        {
            // The using disposes the XLGeneric wrapper after the values are read. When
            // International is null, the null-conditional yields null and the method returns null.
            using(var xlbuiltins = International)
            {
                dynamic xlinternational = xlbuiltins?.AsTypeOf<dynamic>();
                if (xlinternational == null) { return null; }

                string dateSeparator = xlinternational[17];
                string dayCode = xlinternational[21];
                string monthCode = xlinternational[20];
                string yearCode = xlinternational[19];

                return (
                    monthCode + monthCode + dateSeparator + dayCode +
                    dayCode + dateSeparator + yearCode + yearCode +
                    yearCode + yearCode
                );
            }
        }

        /// <summary>
        /// Built the same way as the date format: hour, minute and second codes are each doubled
        /// and joined by the time separator, so codes h, m, s with : give hh:mm:ss.
        /// </summary>
        public string GetRegionalTimeFormat()
        {
            using (var xlbuiltins = International)
            {
                dynamic xlinternational = xlbuiltins?.AsTypeOf<dynamic>();
                if (xlinternational == null) { return null; }

                string timeSeparator = xlinternational[18];
                string hourCode = xlinternational[22];
                string minuteCode = xlinternational[23];
                string secondCode = xlinternational[24];

                return (
                            hourCode + hourCode + timeSeparator + minuteCode +
                            minuteCode + timeSeparator + secondCode + secondCode
                        );
            }
        }

        /// <summary>
        /// Passes every argument straight to Excel's InputBox and wraps whatever it returns in a
        /// new untracked XLGeneric. Returns null when there is no COM object.
        /// </summary>
        public XLGeneric ShowInputBox(
            string prompt,
            object title,
            object @default,
            object left,
            object top,
            object helpFile,
            object helpContextID,
            object type)
        {
            return ComObject == null
                ? null
                : new XLGeneric(ComObject.InputBox(prompt, title, @default, left, top, helpFile, helpContextID, type), this);
        }

        /// <summary>
        /// Releases the wrappers this object holds before base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {

                // Checking IsValueCreated avoids building a Workbooks wrapper only to dispose it.
                // The null check covers SharedApplication, which passes no Lazy.
                if (_workbooks != null && _workbooks.IsValueCreated)
                    _workbooks.Value?.Dispose();

                // Interlocked.Exchange takes each cached wrapper and leaves null in one step, so a
                // SharedApplication getter swapping the same field at the same moment cannot
                // dispose that wrapper a second time.
                Window activeWindow = Interlocked.Exchange(ref _activeWindow, null);
                activeWindow?.Dispose();

                Workbook activeWorkbook = Interlocked.Exchange(ref _activeWorkbook, null);
                activeWorkbook?.Dispose();

                Worksheet activeWorksheet = Interlocked.Exchange(ref _activeWorksheet, null);
                activeWorksheet?.Dispose();

                Range activeCell = Interlocked.Exchange(ref _activeCell, null);
                activeCell?.Dispose();

                WorksheetFunction worksheetFunction = Interlocked.Exchange(ref _worksheetFunction, null);
                worksheetFunction?.Dispose();

                // Disposing the application also disposes the object passed in as its parent.
                Parent?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns a fresh wrapper on every read of the active objects and Workbooks, so results
        /// follow Excel's current state. It passes null for the Lazy, which is why Workbooks is
        /// overridden rather than left to the base getter.
        /// </summary>
        internal sealed class SharedApplication : Application
        {
            /// <summary>
            /// Holds the last Workbooks wrapper handed out, so the next read or Dispose can release
            /// it.
            /// </summary>
            private volatile Workbooks _workbookCollection;
            internal SharedApplication(object comExcelRef, IXLComObject parent) : base(comExcelRef, parent, null)
            {
            }

            public override Window ActiveWindow
            {
                get
                {
                    if (ComObject == null) return null;
                    // Every access fetches a fresh wrapper and disposes the one returned by the
                    // previous access; the exchange lets each wrapper be disposed once when two
                    // threads read at once. A caller must not hold on to an earlier result once
                    // the property has been read again.
                    Window value = new Window(ComObject.ActiveWindow);
                    Interlocked.Exchange(ref _activeWindow, value)?.Dispose();
                    return value;
                }
            }

            public override Workbook ActiveWorkbook
            {
                get
                {
                    if (ComObject == null) return null;
                    // Same swap-and-dispose as ActiveWindow: the workbook returned by the previous
                    // read is disposed by this one.
                    Workbook value = new Workbook(ComObject.ActiveWorkbook, this);
                    Interlocked.Exchange(ref _activeWorkbook, value)?.Dispose();
                    return value;
                }
            }

            public override Worksheet ActiveWorksheet
            {
                get
                {
                    if (ComObject == null) return null;
                    Worksheet value = new Worksheet((object)ComObject.ActiveSheet, this);
                    Interlocked.Exchange(ref _activeWorksheet, value)?.Dispose();
                    return value;
                }
            }

            public override Range ActiveCell
            {
                get
                {
                    if (ComObject == null) return null;
                    Range value = new Range(ComObject.ActiveCell, this);
                    Interlocked.Exchange(ref _activeCell, value)?.Dispose();
                    return value;
                }
            }

            public override Workbooks Workbooks
            {
                get
                {
                    if (ComObject == null) return null;
                    // A new collection wrapper is made per read, and the previous one is disposed
                    // through the exchange.
                    Workbooks value = new Workbooks(ComObject.Workbooks, this);
                    Interlocked.Exchange(ref _workbookCollection, value)?.Dispose();
                    return value;
                }
            }

            /// <summary>
            /// Disposes the collection and active wrappers first. The base then finds those fields
            /// null, so none of them is disposed twice.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!IsDisposed)
                {
                    Workbooks workbookCollection = Interlocked.Exchange(ref _workbookCollection, null);
                    workbookCollection?.Dispose();

                    Window activeWindow = Interlocked.Exchange(ref _activeWindow, null);
                    activeWindow?.Dispose();

                    Workbook activeWorkbook = Interlocked.Exchange(ref _activeWorkbook, null);
                    activeWorkbook?.Dispose();

                    Worksheet activeWorksheet = Interlocked.Exchange(ref _activeWorksheet, null);
                    activeWorksheet?.Dispose();

                    Range activeCell = Interlocked.Exchange(ref _activeCell, null);
                    activeCell?.Dispose();
                }
                // The base releases the worksheet function wrapper, the parent and the COM
                // reference, and marks this application disposed.
                base.Dispose(disposing);
            }
        }
    }
}
