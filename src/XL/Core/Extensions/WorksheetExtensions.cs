using System.Collections.Generic;
using XL.Core.Interfaces;
using XlCutCopyMode = Microsoft.Office.Interop.Excel.XlCutCopyMode;
using XlFindLookIn = Microsoft.Office.Interop.Excel.XlFindLookIn;
using XlHAlign = Microsoft.Office.Interop.Excel.XlHAlign;
using XlLookAt = Microsoft.Office.Interop.Excel.XlLookAt;
using XlSearchDirection = Microsoft.Office.Interop.Excel.XlSearchDirection;
using XlSearchOrder = Microsoft.Office.Interop.Excel.XlSearchOrder;
using XlUnderlineStyle = Microsoft.Office.Interop.Excel.XlUnderlineStyle;
using XlVAlign = Microsoft.Office.Interop.Excel.XlVAlign;

namespace XL.Core.Extensions
{
    /// <summary>
    ///     The class contains extension methods for worksheets.
    /// </summary>
    public static class WorksheetExtensions
    {
        /// <summary>
        ///     Gets a first column in a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static Range GetColumn(this Worksheet worksheet, CellAddress cell)
        {
            using (var columns = worksheet.Columns)
            {
                if (columns == null)
                    return null;
                using (var range = columns[cell.ToString()])
                {
                    // The item is viewed as a Range, whose Columns are indexed from 0 (Excel is
                    // handed 1), so item 0 is the first column. The same pattern appears in GetRow.
                    Range ret = range?.AsRange()?.Columns?[0]?.AsRange();
                    return ret != null && !ret.IsNull ? ret
                        : null;
                }
            }
        }

        /// <summary>
        ///     Gets a first row in a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static Range GetRow(this Worksheet worksheet, CellAddress cell)
        {
            using (var rows = worksheet.Rows)
            {
                if (rows == null)
                    return null;
                using (var range = rows[cell.ToString()])
                {
                    Range ret = range?.AsRange()?.Rows?[0]?.AsRange();
                    return ret != null && !ret.IsNull ? ret
                        : null;
                }
            }
        }

        /// <summary>
        ///     Either gets a named range value or evaluates a formula.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static dynamic Evaluate(this Worksheet worksheet, string name)
        {
            using (var ret = worksheet.Evaluate(name))
            {
                // A Range result, such as one from a name or a cell reference, is unwrapped to its
                // value. Any other result, such as a number, string or error code from a formula,
                // is returned as it is. A null wrapper gives null.
                return ret == null ? null
                    : ret.IsTypeOf<Microsoft.Office.Interop.Excel.Range>()
                        ? ret.AsTypeOf<Microsoft.Office.Interop.Excel.Range>()
                            .get_Value() : ret.AsTypeOf<dynamic>();
            }
        }

        /// <summary>
        ///     Gets a used range in a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        /// <returns></returns>
        public static Range GetUsedRange(this Worksheet worksheet,
            out int row, out int column,
            out int rowCount, out int columnCount)
        {
            // The used range is not wrapped in using, because on success it is returned and the
            // caller takes ownership. It is disposed here only on the failure path.
            var wsRange = worksheet.UsedRange;
            if (wsRange != null && !wsRange.IsNull)
            {
                column = wsRange.Column;
                row = wsRange.Row;
                using (var rows = wsRange.Rows)
                    rowCount = rows?.Count ?? 0;
                using (var columns = wsRange.Columns)
                    columnCount = columns?.Count ?? 0;
                return wsRange;
            }
            wsRange?.Dispose();
            // Minus one in all four out values marks a worksheet with no used range. A real used
            // range yields a row and column of at least one.
            row = column = rowCount = columnCount = -1;
            return null;
        }

        /// <summary>
        ///     Gets matrix with formulas associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static IMatrix<dynamic> ReadFormulas(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                return (range != null && !range.IsNull)
                    ? range.ReadFormulas() : null;
            }
        }

        /// <summary>
        ///     Gets matrix with values associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static IMatrix<dynamic> ReadValues(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                return (range != null && !range.IsNull)
                    ? range.ReadValues() : null;
            }
        }

        /// <summary>
        ///     Puts a matrix with formulas associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="formulas"></param>
        /// <returns></returns>
        public static bool WriteFormulas(this Worksheet worksheet,
            CellAddress from, CellAddress to,
            string[,] formulas)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                return (range != null && !range.IsNull)
                    ? range.WriteFormulas(formulas) : false;
            }
        }

        /// <summary>
        ///     Puts a matrix with values associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static bool WriteValues(this Worksheet worksheet,
            CellAddress from, CellAddress to,
            dynamic[,] values)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                return (range != null && !range.IsNull)
                    ? range.WriteValues(values) : false;
            }
        }

        /// <summary>
        ///     Gets an active range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static Range GetActiveCell(this Worksheet worksheet)
        {
            // The application is reached through worksheet, then workbook, then application. If
            // either Parent cast fails, the result is null instead of an exception.
            Range activeCell = ((worksheet.Parent
                as Workbook)?.Parent as Application)?.ActiveCell;
            // ActiveCell belongs to the application, not to this worksheet. It may sit on another
            // sheet when this worksheet is not active.
            return (activeCell == null || activeCell.IsNull)
                ? null : activeCell;
        }

        /// <summary>
        ///     Sets local number format for a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static bool SetNumberFormatLocal(this Worksheet worksheet,
            CellAddress from, CellAddress to, string format)
        {
            // A null, empty or whitespace format is rejected before the range is built. The range
            // is never touched and false is returned.
            if (!string.IsNullOrWhiteSpace(format))
            {
                using (var range = worksheet.GetRange(from, to))
                {
                    if (range != null && !range.IsNull)
                    {
                        // NumberFormatLocal uses the user's regional format codes and separators.
                        // SetNumberFormat below uses the invariant codes instead. The two are not
                        // interchangeable for the same string.
                        range.NumberFormatLocal = format;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     Sets number format for a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static bool SetNumberFormat(this Worksheet worksheet,
            CellAddress from, CellAddress to, string format)
        {
            if (!string.IsNullOrWhiteSpace(format))
            {
                using (var range = worksheet.GetRange(from, to))
                {
                    if (range != null && !range.IsNull)
                    {
                        range.NumberFormat = format;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets local number format for a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static dynamic GetNumberFormatLocal(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                // If the range spans cells with different formats, the host can return null rather
                // than a string. That is why the result is dynamic.
                return range?.NumberFormatLocal;
            }
        }

        /// <summary>
        ///     Gets number format for a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static dynamic GetNumberFormat(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                return range?.NumberFormat;
            }
        }

        /// <summary>
        ///     Sets number format for a column referenced by a cell.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="cell"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static bool SetColumnFormat(this Worksheet worksheet,
            CellAddress cell, string format)
        {
            if (!string.IsNullOrWhiteSpace(format))
            {
                // GetColumn works on the whole column that holds the cell, so the format applies
                // to every row in that column.
                using (var range = worksheet.GetColumn(cell))
                {
                    if (range != null && !range.IsNull)
                    {
                        range.NumberFormat = format;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     Clears formatting in a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool ClearFormats(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                {
                    using (var result = range.ClearFormats())
                        return result != null;
                }
            }
            return false;
        }

        /// <summary>
        ///     Clears content in a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool Clear(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                {
                    // Clear removes both contents and formats. ClearFormats above leaves contents
                    // untouched.
                    using (var result = range.Clear())
                        return result != null;
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets IsItalic font style associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool GetIsItalic(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                // Only null is checked here, not IsNull. An empty wrapper then reaches the Font
                // call.
                if (range != null)
                {
                    using (var font = range.Font)
                        return font?.IsItalic ?? false;
                }
            }
            return false;
        }

        /// <summary>
        ///     Sets IsItalic font style associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="isItalic"></param>
        public static void SetIsItalic(this Worksheet worksheet,
            CellAddress from, CellAddress to, bool isItalic)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                {
                    using (var font = range.Font)
                    {
                        if (font != null && !font.IsNull)
                            font.IsItalic = isItalic;
                    }
                }
            }
        }

        /// <summary>
        ///     Gets IsBold font style associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool GetIsBold(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null)
                {
                    using (var font = range.Font)
                        return font.IsBold;
                }
            }
            return false;
        }

        /// <summary>
        ///     Sets IsBold font style associated with a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="isBold"></param>
        public static void SetIsBold(this Worksheet worksheet,
            CellAddress from, CellAddress to, bool isBold)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                {
                    using (var font = range.Font)
                    {
                        if (font != null && !font.IsNull)
                            font.IsBold = isBold;
                    }
                }
            }
        }

        /// <summary>
        ///     Merges cells for given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool Merge(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            // Merge returns false only when GetRange yields null. Otherwise the result comes from
            // the wrapper's Merge.
            using (var range = worksheet.GetRange(from, to)) return range?.Merge() ?? false;
        }

        /// <summary>
        ///     Unmerges cells for given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool UnMerge(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to)) return range?.UnMerge() ?? false;
        }

        /// <summary>
        ///     Gets whether given range is merged or not.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool GetIsMerged(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
                return range?.IsMerged ?? false;
        }

        /// <summary>
        ///     Gets merged area for given cell.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="cell"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        /// <returns></returns>
        public static Range GetMergedArea(this Worksheet worksheet,
            CellAddress cell, out int rowCount, out int columnCount)
        {
            // A single-cell range is built from the cell itself. The counts below describe its
            // merged area.
            using (var range = worksheet.GetRange(cell, cell))
            {
                if (range != null)
                {
                    // MergeArea is returned undisposed while the source range is disposed, so the
                    // caller owns the result. For an unmerged cell it is the cell itself.
                    Range ret = range.MergeArea;
                    using (var rows = ret?.Rows)
                        rowCount = rows?.Count ?? 0;
                    using (var columns = ret?.Columns)
                        columnCount = columns?.Count ?? 0;
                    return ret != null && !ret.IsNull ? ret
                        : null;
                }
            }
            // Minus one in both counts marks a failure to resolve the cell. This matches
            // GetUsedRange.
            rowCount = columnCount = -1;
            return null;
        }

        /// <summary>
        ///     Sets given underline style for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="underlineStyle"></param>
        /// <returns></returns>
        public static bool SetUnderline(this Worksheet worksheet,
            CellAddress from, CellAddress to,
            XlUnderlineStyle underlineStyle)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                // Only null is checked here, not IsNull, even though the condition is written
                // twice.
                if (range != null && range != null)
                {
                    using (var font = range.Font)
                    {
                        if (font != null && !font.IsNull)
                        {
                            font.UnderlineStyle = underlineStyle;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets given underline style for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static XlUnderlineStyle GetUnderline(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && range != null)
                {
                    using (var font = range.Font)
                    {
                        if (font != null && !font.IsNull)
                            return font.UnderlineStyle;
                    }
                }
            }
            // The default enum value is returned when the range or font cannot be reached. It
            // cannot be told apart from a real style equal to that value.
            return default(XlUnderlineStyle);
        }

        /// <summary>
        ///     Sets a horizontal text alignement for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static bool SetHorizontalAlignement(this Worksheet worksheet,
            CellAddress from, CellAddress to, XlHAlign alignment)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                {
                    range.HorizontalAlignment = alignment;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Sets a horizontal text alignement for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static bool GetHorizontalAlignement(this Worksheet worksheet,
            CellAddress from, CellAddress to, XlHAlign alignment)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                // Despite the name, this overload writes the alignment.
                if (range != null && !range.IsNull)
                {
                    range.HorizontalAlignment = alignment;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets a horizontal text alignement for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static XlHAlign GetHorizontalAlignement(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                    return range.HorizontalAlignment;
            }
            // The default enum value stands for "not resolved". A range with mixed alignments may
            // not map cleanly to XlHAlign.
            return default(XlHAlign);
        }

        /// <summary>
        ///     Sets a vertical text alignement for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static bool GetVerticallAlignement(this Worksheet worksheet,
            CellAddress from, CellAddress to, XlVAlign alignment)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                // This writes the vertical alignment.
                if (range != null && !range.IsNull)
                {
                    range.VerticalAlignment = alignment;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets a vertical text alignement for a given range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static XlVAlign GetVerticalAlignement(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null && !range.IsNull)
                    return range.VerticalAlignment;
            }
            return default(XlVAlign);
        }

        /// <summary>
        ///     Copies a range to a clipboard.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool Copy(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                // Only null is checked before copying. The copied data stays in the host clipboard
                // mode until SetClipboardMode clears it.
                if (range != null)
                {
                    using (var result = range.Copy())
                        return result != null;
                }
            }
            return false;
        }

        /// <summary>
        ///     Selects a range.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static bool Select(this Worksheet worksheet,
            CellAddress from, CellAddress to)
        {
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null)
                {
                    // Selecting needs this sheet to be the active one in the host. The check
                    // passes only if a non-null result object comes back.
                    using (var result = range.Select())
                        return result != null;
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets a workbook name for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static string GetBookName(this Worksheet worksheet)
        {
            return (worksheet.Parent as Workbook)?.Name;
        }

        /// <summary>
        ///     Gets a workbook path for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="workbookName"></param>
        /// <returns></returns>
        public static string GetWorkbookPath(this Worksheet worksheet,
            string workbookName)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            // A workbook that is not open by that name makes the indexer fail in the host rather
            // than return null.
            return (app == null || app.IsNull) ? null
                : app.Workbooks[workbookName]?.Path;
        }

        /// <summary>
        ///     Sets a clipboard mode for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool SetClipboardMode(this Worksheet worksheet,
            XlCutCopyMode mode)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                // Setting CutCopyMode to false (0) clears the marching-ants copy marquee. The
                // setter takes the enum, so the caller supplies the matching value.
                app.CutCopyMode = mode;
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Sets a wait cursor for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static bool SetWaitCursor(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                // The cursor is application-wide and persists after this call. It must be reset
                // with SetDefaultCursor, including on error paths.
                app.Cursor = Microsoft.Office.Interop.Excel.
                    XlMousePointer.xlWait;
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Sets a default cursor for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static bool SetDefaultCursor(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                app.Cursor = Microsoft.Office.Interop.Excel.
                    XlMousePointer.xlDefault;
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Gets a clipboard mode for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static XlCutCopyMode GetClipboardMode(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            // With no application, the default enum value is returned. It reads the same as "no
            // cut or copy pending".
            return (app == null || app.IsNull) ? 
                default(XlCutCopyMode) : app.CutCopyMode;
        }

        /// <summary>
        ///     Gets a date format for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static string GetRegionalDateFormat(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            return (app == null || app.IsNull) ? null
                : app.GetRegionalDateFormat();
        }

        /// <summary>
        ///     Gets a time format for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static string GetRegionalTimeFormat(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            return (app == null || app.IsNull) ? null
                : app.GetRegionalTimeFormat();
        }

        /// <summary>
        ///     Converts points to Y pixels.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="pixelsInPoint"></param>
        /// <returns></returns>
        public static int PointsToTopScreenPixels(this Worksheet worksheet,
            double pixelsInPoint)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                using (var window = app.ActiveWindow)
                {
                    if (window != null)
                    {
                        using (var cell = app.ActiveCell)
                        {
                            // Top is in points relative to the sheet. The point value is
                            // multiplied by pixelsInPoint and truncated before the window maps it
                            // to screen Y. For example, a Top of 30 at a ratio of 1.3333 becomes
                            // 39 before mapping.
                            var top = cell?.Top?.AsTypeOf<dynamic>()
                                as double?;
                            if (top.HasValue)
                                return window.PointsToScreenPixelsY(
                                    (int)(top.Value * pixelsInPoint));
                        }
                    }
                }
            }
            // Minus one means that the application, window or active cell top could not be read.
            // Valid screen coordinates can also be negative on multi-monitor layouts.
            return -1;
        }

        /// <summary>
        ///     Converts points to X pixels.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="pixelsInPoint"></param>
        /// <returns></returns>
        public static int PointsToLeftScreenPixels(this Worksheet worksheet,
            double pixelsInPoint)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                using (var window = app.ActiveWindow)
                {
                    if (window != null)
                    {
                        using (var cell = app.ActiveCell)
                        {
                            // Left is converted in the same way as Top, but mapped through
                            // PointsToScreenPixelsX.
                            var left = cell?.Left?.AsTypeOf<dynamic>()
                                as double?;
                            if (left.HasValue)
                                return window.PointsToScreenPixelsX(
                                    (int)(left.Value * pixelsInPoint));
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        ///     Gets width of an active cell accounting for pixels in point ratio.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="pixelsInPoint"></param>
        /// <returns></returns>
        public static int GetWidth(this Worksheet worksheet,
            double pixelsInPoint)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                using (var cell = app.ActiveCell)
                {
                    // Width of the active cell in points times pixelsInPoint, truncated. For
                    // example, 48 points at 1.25 gives 60.
                    var width = cell?.Width?.AsTypeOf<dynamic>()
                        as double?;
                    // width is a double?. The product stays nullable until the cast, which is
                    // reached only when HasValue is true.
                    if (width.HasValue)
                        return (int)(width * pixelsInPoint);
                }
            }
            return -1;
        }

        /// <summary>
        ///     Gets height of an active cell accounting for pixels in point ratio.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="pixelsInPoint"></param>
        /// <returns></returns>
        public static int GetHeight(this Worksheet worksheet,
            double pixelsInPoint)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                using (var cell = app.ActiveCell)
                {
                    // Height follows the same conversion as width. For example, 15 points at
                    // 1.3333 gives 19 after truncation.
                    var height = cell?.Height?.AsTypeOf<dynamic>()
                        as double?;
                    if (height.HasValue)
                        return (int)(height * pixelsInPoint);
                }
            }
            return -1;
        }

        /// <summary>
        ///     Gets IsInteractive option for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static bool GetIsInteractive(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            // If the application cannot be reached, the result is false. It cannot be told apart
            // from a host that is really non-interactive.
            return (app != null && !app.IsNull)
                && app.Interactive;
        }

        /// <summary>
        ///     Sets IsInteractive option for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="value"></param>
        public static void SetIsInteractive(this Worksheet worksheet, bool value)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            // Only null is checked here, not IsNull, unlike the getter.
            if (app != null)
                app.Interactive = value;
        }

        /// <summary>
        ///     Gets a ScreenUpdating option for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static bool GetIsScreenUpdating(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            return (app != null && !app.IsNull)
                && app.ScreenUpdating;
        }

        /// <summary>
        ///     Sets a ScreenUpdating option for a worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="value"></param>
        public static void SetIsScreenUpdating(this Worksheet worksheet, bool value)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            // Only null is checked here, not IsNull, unlike the getter.
            if (app != null)
                app.ScreenUpdating = value;
        }

        /// <summary>
        ///     Gets addresses of selected cells.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static IList<string> GetSelectedAddress(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                // Selection may be a shape or chart rather than cells. AsRange then yields null
                // and the method returns null.
                using (var selection = app.Selection)
                    return selection?.AsRange()?.GetAddress()
                        ?.Split(';');
            }
            return null;
        }

        /// <summary>
        ///     Gets selected areas.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        public static Areas GetSelectedAreas(this Worksheet worksheet)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            if (app != null && !app.IsNull)
            {
                using (var selection = app.Selection)
                {
                    // Areas is returned past the using block, which disposes only the selection.
                    // The caller owns the Areas object.
                    var areas = selection?.AsRange()?.Areas;
                    if (areas != null && !areas.IsNull) return areas;
                }
            }
            return null;
        }

        /// <summary>
        ///     Shows an input box.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="prompt"></param>
        /// <param name="title"></param>
        /// <param name="default"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="helpFile"></param>
        /// <param name="helpContextID"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static XLGeneric ShowInputBox(this Worksheet worksheet, string prompt,
            object title, object @default, object left, object top,
            object helpFile, object helpContextID, object type)
        {
            Application app = (worksheet.Parent
                as Workbook)?.Parent as Application;
            // With no application, null is returned. The result otherwise comes from the
            // application's ShowInputBox, and its meaning depends on type.
            return app?.ShowInputBox(prompt, title, @default, left,
                top, helpFile, helpContextID, type);
        }

        /// <summary>
        ///     Gets a result of search for a given input.
        ///     https://docs.microsoft.com/en-us/office/vba/api/excel.range.find
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="What"></param>
        /// <param name="After"></param>
        /// <param name="LookIn"></param>
        /// <param name="LookAt"></param>
        /// <param name="SearchOrder"></param>
        /// <param name="SearchDirection"></param>
        /// <param name="MatchCase"></param>
        /// <param name="MatchByte"></param>
        /// <param name="SearchFormat"></param>
        /// <returns></returns>
        public static IList<CellAddress> Find(this Worksheet worksheet,
            CellAddress from, CellAddress to, object What,
            object After = null,
            XlFindLookIn LookIn = XlFindLookIn.xlValues,
            XlLookAt LookAt = XlLookAt.xlPart,
            XlSearchOrder SearchOrder = XlSearchOrder.xlByColumns,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext,
            bool MatchCase = false,
            bool MatchByte = false,
            object SearchFormat = null)
        {
            // An empty list, never null, is returned when the range cannot be resolved or nothing
            // matches. Callers test Count rather than null.
            IList<CellAddress> addresses =
                new List<CellAddress>();
            using (var range = worksheet.GetRange(from, to))
            {
                if (range != null)
                {
                    // Every search option is passed explicitly. The host remembers LookIn, LookAt,
                    // SearchOrder and MatchByte between searches, so leaving any of them out would
                    // let a prior search change this one.
                    using (var found = range.Find(What, After, LookIn, LookAt,
                        SearchOrder, SearchDirection, MatchCase, MatchByte, SearchFormat))
                    {
                        if (found != null)
                        {
                            addresses.Add(found.Address);
                            var current = found;
                            // FindNext wraps around to the first match once the range is
                            // exhausted, so the loop stops when the address equals the first hit's
                            // address. Without that check it would never end. A null result also
                            // ends it.
                            while (true)
                            {
                                // Each match is kept open until the following FindNext has
                                // searched on from it; the first match is held until the loop
                                // finishes.
                                var next = range.FindNext(current);
                                if (current != found) current.Dispose();
                                if (next == null || 
                                    next.Address.ToString() == 
                                        found.Address.ToString())
                                {
                                    next?.Dispose();
                                    break;
                                }
                                addresses.Add(next.Address);
                                current = next;
                            }
                        }
                    }
                }
            }
            return addresses;
        }
    }
}
