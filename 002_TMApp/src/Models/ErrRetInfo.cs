namespace TMApp.Models
{
	/// <summary>
	/// 処理結果の戻り値情報
	/// </summary>
	public static class ErrRetInfo
	{
		/// <summary>
		/// 戻り値コード
		/// </summary>
		public enum RetCodeType
		{
			RetInfoIsNormal = 0, // 成功
		}
	}
}
