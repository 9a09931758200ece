/*
 * Three property-grid converters that render a number as text with a unit suffix: seconds,
 * speed-style units, or millimetres. Each counts the digits after the decimal point in the value's
 * text. It rounds to two places only when there is more than one such digit. Values of other
 * types, or other target types, fall back to the base TypeConverter.
 */
using Jalvatia.Model.Base;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Jalvatia.Model.Base
{
    public class TimeStringConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Time values are accepted too and are handled through their ToString text.
                if ((value is Simulation.Engine.Time || value is double || value is uint))
                {
                    int point = 0;
                    // Counts fractional digits from the parsed double's text. Example: 3.14159 has
                    // five, so it is rounded to 3.14 and shown as "3.14 Sec". 2.5 has one and
                    // stays "2.5 Sec". A uint such as 7 has none and shows "7 Sec".
                    if (double.TryParse(value.ToString(), out var d))
                    {
                        var arr = d.ToString().Split('.');
                        if (arr.Length > 1)
                            point = arr[1].Length;
                    }
                    // Rounding replaces the original object with a double. Unrounded values keep
                    // their type and text as they are.
                    if (point > 1)
                        value = Math.Round(double.Parse(value.ToString()), 2);
                    return value + " Sec";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class SpeedStringConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if ((value is double || value is uint))
                {
                    int point = 0;
                    if (double.TryParse(value.ToString(), out var d))
                    {
                        var arr = d.ToString().Split('.');
                        if (arr.Length > 1)
                            point = arr[1].Length;
                    }
                    if (point > 1)
                        value = Math.Round(double.Parse(value.ToString()), 2);
                    // Picks the unit from the property name, ignoring case. Names containing "acc"
                    // or "dec" are checked first and get mm/s², "rotation" gives °/s, and
                    // everything else gives mm/s. This needs a context with a PropertyDescriptor.
                    if (context.PropertyDescriptor.Name.ToLower().Contains("acc") || context.PropertyDescriptor.Name.ToLower().Contains("dec"))
                        return value + " mm/s²";
                    if (context.PropertyDescriptor.Name.ToLower().Contains("rotation"))
                        return value + " °/s";

                    return value + " mm/s";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    public class LengthStringConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Same digit-count rounding as the other converters, followed by the mm suffix.
                if ((value is double || value is uint))
                {
                    int point = 0;
                    if (double.TryParse(value.ToString(), out var d))
                    {
                        var arr = d.ToString().Split('.');
                        if (arr.Length > 1)
                            point = arr[1].Length;
                    }
                    if (point > 1)
                        value = Math.Round(double.Parse(value.ToString()), 2);
                    return value + " mm";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
