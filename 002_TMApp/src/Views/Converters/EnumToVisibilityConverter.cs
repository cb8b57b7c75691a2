/*
 * Shows an element only while the bound enum value's name equals ConverterParameter, comparing the
 * two ToString results. Otherwise the element is collapsed and takes no space.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TMApp.Views.Converters
{
    /// <summary>
    /// 列挙値が ConverterParameter の名前と一致するときだけ表示する。
    /// </summary>
    public class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value?.ToString() == parameter?.ToString() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// One-way only: a value coming back from the view leaves the source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;
    }
}
