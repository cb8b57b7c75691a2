/*
 * Shows a call's status in the call list with the SpeakStatusType texts of the resources.
 */
using SpeakCtrl.Models;
using SpeakCtrl.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SpeakCtrl.Converters
{
    /// <summary>
    /// 発声ステータスを表示文字列に変換します。
    /// </summary>
    public class SpeakStatusTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value switch
            {
                SpeakStatusType.Run => Resources.SpeakStatusTypeRun,
                SpeakStatusType.Stop => Resources.SpeakStatusTypeStop,
                _ => Resources.SpeakStatusTypeWait,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
