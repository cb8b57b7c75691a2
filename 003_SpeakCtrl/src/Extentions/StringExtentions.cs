namespace SpeakCtrl.Extentions
{
    /// <summary>
    /// 文字列の拡張メソッド
    /// </summary>
    public static class StringExtentions
    {
        /// <summary>
        /// 文字列が null または空かどうかを返します。
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
