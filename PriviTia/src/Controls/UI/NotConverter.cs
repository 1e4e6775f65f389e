/*
 * A value converter that returns true unless the input is a boolean true, so null or a non-boolean
 * value becomes true; both directions negate.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriviTia.Controls.UI
{
    /// <summary>
    /// Negates a boolean binding.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
