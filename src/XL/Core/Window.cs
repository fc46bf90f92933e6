/*
 * Wraps an Excel window that has no parent, exposing its window state and point-to-pixel
 * conversions. Without a COM window, the state reads as the enum default, setting it does nothing,
 * and both conversions return -1.
 */
namespace XL.Core
{
    public class Window : XLBase<Microsoft.Office.Interop.Excel.Window>
    {
        /// <summary>
        /// The current window state of the specified object.
        /// </summary>
        public Microsoft.Office.Interop.Excel.XlWindowState WindowState
        {
            get {
                return this.ComObject?.WindowState ?? default(Microsoft.Office.Interop.Excel.XlWindowState); 
            }

            set { if (this.ComObject != null) this.ComObject.WindowState = value; }
        }

        internal Window(object comExcelRef) : base(comExcelRef, null) { }

        public int PointsToScreenPixelsY(int points) => this.ComObject?.PointsToScreenPixelsY(points) ?? -1;

        public int PointsToScreenPixelsX(int points) => this.ComObject?.PointsToScreenPixelsX(points) ?? -1;

        /// <summary>
        /// Holds nothing of its own to release, so only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
            }

            base.Dispose(disposing);
        }
    }
}
