// Stand-in for Excel's interop assembly, which the NuGet feed here does not serve. It declares only
// the interfaces, enums and members that XL.Core calls, with Excel's enum values; nothing here
// implements them (Excel itself does, through COM, on Windows). Excel exposes Worksheet.Range as an
// indexed property, which C# cannot declare: here it is a property whose type has the indexer.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Unlike Excel's own interop interfaces, these carry no ComImport or Guid attribute, so a live
    /// Excel COM object does not cast to them: the `as Window` cast in NativeMethods gives null
    /// here where Excel's assembly would bind the object.
    /// </summary>
    public interface Application
    {
        string Name { get; }
        XlWindowState WindowState { get; set; }
        int Hwnd { get; }
        Window ActiveWindow { get; }
        Workbook ActiveWorkbook { get; }
        object ActiveSheet { get; }
        Range ActiveCell { get; }
        WorksheetFunction WorksheetFunction { get; }
        Workbooks Workbooks { get; }
        bool Interactive { get; set; }
        bool ScreenUpdating { get; set; }
        XlCutCopyMode CutCopyMode { get; set; }
        XlMousePointer Cursor { get; set; }
        object Selection { get; }
        object get_International([Optional] object Index);
        object InputBox(string Prompt, [Optional] object Title, [Optional] object Default, [Optional] object Left,
            [Optional] object Top, [Optional] object HelpFile, [Optional] object HelpContextID, [Optional] object Type);
    }

    public interface Window
    {
        Application Application { get; }
        XlWindowState WindowState { get; set; }
        int PointsToScreenPixelsX(int Points);
        int PointsToScreenPixelsY(int Points);
    }

    public interface Workbooks : IEnumerable
    {
        int Count { get; }
        Workbook this[object Index] { get; }
    }

    public interface Workbook
    {
        string Name { get; }
        string Path { get; }
        object ActiveSheet { get; }
        Sheets Sheets { get; }
        void Activate();
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        string Name { get; }
        int Index { get; }
        Range Columns { get; }
        Range Rows { get; }
        Range UsedRange { get; }
        RangeIndexer Range { get; }
        void Activate();
        void Select([Optional] object Replace);
        object Evaluate(object Name);
    }

    /// <summary>
    /// Worksheet.Range[Cell1] and Worksheet.Range[Cell1, Cell2].
    /// </summary>
    public interface RangeIndexer
    {
        Range this[object Cell1, [Optional] object Cell2] { get; }
    }

    public interface Range : IEnumerable
    {
        object this[object RowIndex, [Optional] object ColumnIndex] { get; }
        object Value { get; set; }
        object get_Value([Optional] object RangeValueDataType);
        object Value2 { get; set; }
        object Formula { get; set; }
        int Count { get; }
        int Column { get; }
        int Row { get; }
        Range Columns { get; }
        Range Rows { get; }
        Areas Areas { get; }
        object NumberFormat { get; set; }
        object NumberFormatLocal { get; set; }
        Font Font { get; }
        Range MergeArea { get; }
        object MergeCells { get; set; }
        object Top { get; }
        object Left { get; }
        object Width { get; }
        object Height { get; }
        object HorizontalAlignment { get; set; }
        object VerticalAlignment { get; set; }
        object Activate();
        object Clear();
        object ClearFormats();
        void Merge([Optional] object Across);
        void UnMerge();
        object Copy([Optional] object Destination);
        object Select();
        string get_Address([Optional] object RowAbsolute, [Optional] object ColumnAbsolute,
            [Optional] object ReferenceStyle, [Optional] object External, [Optional] object RelativeTo);
        Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt,
            [Optional] object SearchOrder, [Optional] object SearchDirection,
            [Optional] object MatchCase, [Optional] object MatchByte, [Optional] object SearchFormat);
        Range FindNext([Optional] object After);
    }

    public interface Areas : IEnumerable
    {
        int Count { get; }
        Range this[int Index] { get; }
    }

    public interface Font
    {
        object Bold { get; set; }
        object Italic { get; set; }
        object Underline { get; set; }
    }

    /// <summary>
    /// Declares no members, unlike Excel's WorksheetFunction, which exposes the worksheet functions
    /// such as Sum and VLookup.
    /// </summary>
    public interface WorksheetFunction
    {
    }

    public enum XlWindowState
    {
        xlMaximized = -4137,
        xlMinimized = -4140,
        xlNormal = -4143
    }

    public enum XlCutCopyMode
    {
        xlCopy = 1,
        xlCut = 2
    }

    public enum XlMousePointer
    {
        xlDefault = -4143,
        xlIBeam = 3,
        xlNorthwestArrow = 1,
        xlWait = 2
    }

    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150
    }

    public enum XlFindLookIn
    {
        xlComments = -4144,
        xlFormulas = -4123,
        xlValues = -4163
    }

    public enum XlLookAt
    {
        xlPart = 2,
        xlWhole = 1
    }

    public enum XlSearchOrder
    {
        xlByColumns = 2,
        xlByRows = 1
    }

    public enum XlSearchDirection
    {
        xlNext = 1,
        xlPrevious = 2
    }

    public enum XlUnderlineStyle
    {
        xlUnderlineStyleDouble = -4119,
        xlUnderlineStyleDoubleAccounting = 5,
        xlUnderlineStyleNone = -4142,
        xlUnderlineStyleSingle = 2,
        xlUnderlineStyleSingleAccounting = 4
    }

    public enum XlHAlign
    {
        xlHAlignCenter = -4108,
        xlHAlignCenterAcrossSelection = 7,
        xlHAlignDistributed = -4117,
        xlHAlignFill = 5,
        xlHAlignGeneral = 1,
        xlHAlignJustify = -4130,
        xlHAlignLeft = -4131,
        xlHAlignRight = -4152
    }

    public enum XlVAlign
    {
        xlVAlignBottom = -4107,
        xlVAlignCenter = -4108,
        xlVAlignDistributed = -4117,
        xlVAlignJustify = -4130,
        xlVAlignTop = -4160
    }
}
