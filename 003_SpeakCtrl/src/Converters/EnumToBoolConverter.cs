/*
 * Binds a pair of radio buttons to one enum property: a button is checked when the property holds
 * the button's ConverterParameter, and checking it sets that value. Unchecking sets nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SpeakCtrl.Converters
{
    /// <summary>
    /// 列挙値とラジオボタンのチェック状態を変換します。
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? parameter : Binding.DoNothing;
        }
    }
}
