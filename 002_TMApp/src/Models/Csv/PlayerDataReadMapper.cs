/*
 * Describes the player CSV layout for reading with CsvHelper: seven columns, each given a position
 * and a Japanese header name.
 */
using CsvHelper.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace TMApp.Models.Csv
{
	/// <summary>
	/// プレイヤーデータCSV読み込みマッパー
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class PlayerDataReadMapper : ClassMap<PlayerDataReadCsv>
	{
		public PlayerDataReadMapper()
		{
			Map(x => x.KanjiSei, true).Index(0).Name("漢字_姓");
			Map(x => x.KanjiMei, true).Index(1).Name("漢字_名");
			Map(x => x.KanaSei, true).Index(2).Name("カナ_姓");
			Map(x => x.KanaMei, true).Index(3).Name("カナ_名");
			Map(x => x.HomeName, true).Index(4).Name("所属名");
			Map(x => x.HomeNameKana, true).Index(5).Name("所属名カナ");
			// The write mapper fills this column from the class name, so the files it writes use
			// the same layout.
			Map(x => x.PlayerLank, true).Index(6).Name("クラス");
		}
	}
}
