/*
 * Lets a set of radio buttons bind to one enum property. Each button passes one member name as the
 * converter parameter, shows as checked when the bound value equals that member, and writes that
 * member back when it is checked.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LANROTEC.Install
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // A value that is not a defined member of its own enum type gives no check state
            // instead of false.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            // The name is parsed case-insensitively in the bound value's enum type, so "red" and
            // "Red" match the same member.
            object parameterValue = Enum.Parse(value.GetType(), parameterString, true);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // Only a checked button writes its member back; unchecking leaves the value alone.
            if ((bool)value == false)
                return Binding.DoNothing;

            return Enum.Parse(targetType, parameterString, true);
        }
    }
}
