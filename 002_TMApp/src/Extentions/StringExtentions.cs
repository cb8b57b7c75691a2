/*
 * Adds string helpers for null-or-empty checks, lenient number parsing and culture-aware
 * formatting.
 */
using System.Globalization;

namespace TMApp.Extentions
{
	/// <summary>
	/// 文字列の拡張メソッド
	/// </summary>
	public static class StringExtentions
	{
		/// <summary>
		/// nullまたは空文字列か
		/// </summary>
		public static bool IsNullOrEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// 数値への変換（変換できない場合は0）
		/// </summary>
		public static double ToDouble(this string value)
		{
			// The invariant culture makes "2.5" give 2.5 in any locale; null, empty or unparsable
			// text such as "1,5" gives 0.
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0;
		}

		/// <summary>
		/// 書式文字列に値を埋め込む
		/// </summary>
		public static string Format(this string format, params object[] args)
		{
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}
