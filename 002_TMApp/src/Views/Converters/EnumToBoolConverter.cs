/*
 * Binds a radio button to an enum property by comparing the enum value's name with
 * ConverterParameter; a null value matches only a null parameter.
 */
using System.Globalization;
using System.Windows.Data;

namespace TMApp.Views.Converters
{
    /// <summary>
    /// 列挙値とラジオボタンの選択状態の変換。ConverterParameter は列挙値の名前。
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value?.ToString() == parameter?.ToString();

        /// <summary>
        /// Checking parses the parameter name into the enum, using the underlying enum for a
        /// nullable target. Unchecking returns DoNothing, so the property keeps its value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Enum.Parse(Nullable.GetUnderlyingType(targetType) ?? targetType, parameter.ToString()) : Binding.DoNothing;
    }
}
