/*
 * Lets a property grid show a list-valued property as text: string is reported as a supported
 * target, and any IList value is rendered through its own ToString, with other cases left to the
 * base TypeConverter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Jalvatia.Model.Base
{
    // 리스트를 Property창에서 쓰는 타입컨버터
    public class ListConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            // A value that is not an IList falls through to the base conversion even when a string
            // is requested.
            if (destinationType == typeof (string) && value is IList)
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
