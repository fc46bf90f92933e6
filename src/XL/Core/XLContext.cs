/*
 * Gives access to running Excel instances, either searched for on the machine or handed in by the
 * caller, and builds workbook and worksheet sets from them. The active application and the
 * application set are both created lazily and thread-safely on first use, so constructing a
 * context does not contact Excel. Dispose releases only what was actually created.
 */
using System;
using System.Linq;

using Marshal = System.Runtime.InteropServices.Marshal;
using Thread = System.Threading.Thread;

using XlApplication = Microsoft.Office.Interop.Excel.Application;

namespace XL.Core
{
	public class XLContext : IDisposable
	{
        public const int    RETRY_NUMBERS = 5;
        public const int    RETRY_TIMEOUT = 500;
        public const string ERROR_MESSAGE = "Excel application object can't be reached";

        readonly Lazy<Application> _activeApplication;
        readonly Lazy<XLSet<Application>> _applications;

        public Application ActiveApplication => _activeApplication.Value;
        public XLSet<Application> Applications => _applications.Value;
		/// <summary>
		/// Rebuilt on every access by flattening each application's workbooks; the result is not
		/// cached.
		/// </summary>
		public XLSet<Workbook> Workbooks =>
			new XLSet<Workbook>(Applications.SelectMany(app => app.Workbooks.Items));
		public XLSet<Worksheet> Worksheets =>
			new XLSet<Worksheet>(Applications.SelectMany(app => app.Workbooks.Items.SelectMany(wbk => wbk.Worksheets.Items)));

		public XLContext()
		{
            this._activeApplication = new Lazy<Application>(
				() =>
				{
					// The running instance may not be reachable at once, so the lookup is tried
					// five times with 500 ms pauses, about 2.5 seconds in total, before failing.
					for (Int32 i = 0; i < RETRY_NUMBERS; ++i)
					{
						try
						{
							return new Application(Marshal.GetActiveObject("Excel.Application"), null);
						}
						catch (Exception)
						{
							Thread.Sleep(RETRY_TIMEOUT);
						}
					}
					throw new Exception(ERROR_MESSAGE);
				}, true);

            // Each window the session reports becomes an Application whose parent is that window;
            // null entries are skipped.
            this._applications = new Lazy<XLSet<Application>>(
				() => new XLSet<Application>(
					from it in XLSession.NewInstance.XlWindows
					where it != null
					select new Application(it.Application, new Window(it))), true);
		}

		public XLContext(XlApplication activeApplication)
		{
			this._activeApplication = new Lazy<Application>(
				() => new Application.SharedApplication(activeApplication, null), true);

			// The set holds only the given application, so no search for other instances is made.
			this._applications = new Lazy<XLSet<Application>>(
				() => new XLSet<Application>(Enumerable.Repeat<Application>(ActiveApplication, 1)), true);
		}

		private volatile bool _disposedValue = false;
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposedValue)
			{
				// Checking IsValueCreated keeps disposal from starting the lookup just to release
				// it.
				if (this._activeApplication.IsValueCreated)
				{
					this._activeApplication.Value?.Dispose();
				}
				if (this._applications.IsValueCreated)
				{
					var appList = this._applications.Value;
					if (appList != null)
					{
						foreach (var xlApp in appList)
						{
							xlApp?.Dispose();
						}
					}
				}
				_disposedValue = true;
			}
		}

		~XLContext()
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
