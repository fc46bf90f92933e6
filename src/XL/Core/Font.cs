/*
 * Exposes the bold, italic and underline settings of an Excel Font as plain .NET values. With no
 * COM font held, each getter returns false or the default underline style, and each setter does
 * nothing. Each read passes the COM property through a short-lived XLGeneric that is disposed
 * before the getter returns. IsUnderlined and UnderlineStyle read the same Underline property: the
 * first reduces it to yes or no, and the second keeps the style number.
 */
using Microsoft.Office.Interop.Excel;
using System;
using XL.Core.Interfaces;

namespace XL.Core
{
    public class Font : XLBase<Microsoft.Office.Interop.Excel.Font>
    {
        public bool IsItalic
        {
            get
            {
                if (this.ComObject == null) return false;

                using (var behavior = new XLGeneric(this.ComObject.Italic, this))
                {
                    var value = behavior.AsTypeOf<object>();
                    // Only a value that is a boxed true passes; null, DBNull or any non-bool value
                    // reads as false.
                    return value != null && !DBNull.Value.Equals(value) && (value as bool?) == true;
                }
            }
            set { if (this.ComObject != null) this.ComObject.Italic = value; }
        }

        public bool IsBold
        {
            get
            {
                if (this.ComObject == null) return false;

                using (var behavior = new XLGeneric(this.ComObject.Bold, this))
                {
                    var value = behavior.AsTypeOf<object>();
                    return value != null && !DBNull.Value.Equals(value) && (value as bool?) == true;
                }
            }
            set { if (this.ComObject != null) this.ComObject.Bold = value; }
        }

        /// <summary>
        /// This property has no setter; underlining is written through UnderlineStyle.
        /// </summary>
        public bool IsUnderlined
        {
            get
            {
                if (this.ComObject == null) return false;

                using (var behavior = new XLGeneric(this.ComObject.Underline, this))
                {
                    var value = behavior.AsTypeOf<object>();
                    // Excel reports Underline as an XlUnderlineStyle number; any style but none
                    // counts.
                    return value != null && !DBNull.Value.Equals(value) && Convert.ToInt32(value) != (int)XlUnderlineStyle.xlUnderlineStyleNone;
                }
            }
        }

        public XlUnderlineStyle UnderlineStyle
        {
            get 
            {
                if (this.ComObject == null)
                {
                    return default(XlUnderlineStyle);
                }

                using (var behavior = new XLGeneric(this.ComObject.Underline, this))
                {
                    // An answer that is not an int, such as DBNull, falls back to the default
                    // style instead of failing on the cast.
                    return behavior.IsTypeOf<int>()
                        ? (XlUnderlineStyle)behavior.AsTypeOf<int>()
                        : default(XlUnderlineStyle);
                }
            }
            set { if (this.ComObject != null) this.ComObject.Underline = value; }
        }

        internal Font(object comExcelRef, IXLComObject parent) : base(comExcelRef, parent) { }
    }
}
