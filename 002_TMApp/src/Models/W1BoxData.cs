namespace TMApp.Models
{
	/// <summary>
	/// BOX情報
	/// 勝者側
	/// </summary>
	public class W1BoxData : IW1BoxData
	{
		/// <summary>
		/// 組
		/// </summary>
		public int Kumi { get; set; }
		/// <summary>
		/// BOX番号
		/// </summary>
		public int BoxNo { get; set; }
		/// <summary>
		/// プレイヤーNo
		/// </summary>
		public int PlayerNo { get; set; }
		/// <summary>
		/// 不戦勝
		/// </summary>
		public FreeSpace FreeSpace { get; set; }
		/// <summary>
		/// 棄権
		/// </summary>
		public KikenFlag KikenFlag { get; set; }
		/// <summary>
		/// 勝者側次Box
		/// </summary>
		public int NextWinBoxNo { get; set; }
		/// <summary>
		/// 敗者側次Box
		/// </summary>
		public int NextLoseBoxNo { get; set; }
		/// <summary>
		/// 勝者側次試合番号
		/// </summary>
		public int NextWinGameNo { get; set; }
		/// <summary>
		/// 敗者側次試合番号
		/// </summary>
		public int NextLoseGameNo { get; set; }
		/// <summary>
		/// 漢字_姓
		/// </summary>
		public string KanjiSei { get; set; }
		/// <summary>
		/// 漢字_名
		/// </summary>
		public string KanjiMei { get; set; }
		/// <summary>
		/// 所属名
		/// </summary>
		public string HomeName { get; set; }
		/// <summary>
		/// 所属名カナ
		/// </summary>
		public string HomeNameKana { get; set; }
		/// <summary>
		/// クラス
		/// </summary>
		public string ClassName { get; set; }
	}
}
