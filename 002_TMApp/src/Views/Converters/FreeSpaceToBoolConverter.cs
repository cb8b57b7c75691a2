/*
 * Maps the FreeSpace value to a checkbox that is checked exactly for FreeSpace.FreeSpace.
 */
using System.Globalization;
using System.Windows.Data;
using TMApp.Models;

namespace TMApp.Views.Converters
{
    /// <summary>
    /// 不戦枠とチェックボックスの状態の変換。FreeSpace.FreeSpace が true。
    /// </summary>
    public class FreeSpaceToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is FreeSpace.FreeSpace;

        /// <summary>
        /// An unchecked box and a null (indeterminate) state both give NotFreeSpace.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? FreeSpace.FreeSpace : FreeSpace.NotFreeSpace;
    }
}
