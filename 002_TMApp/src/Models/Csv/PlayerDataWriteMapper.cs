/*
 * Writes players in the same seven-column layout as the read mapper, with the player class written
 * as its ClassName.
 */
using CsvHelper.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace TMApp.Models.Csv
{
	/// <summary>
	/// プレイヤーデータCSV書込みマッパー
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class PlayerDataWriteMapper : ClassMap<IPlayerData>
	{
		public PlayerDataWriteMapper()
		{
			Map(x => x.KanjiSei, true).Index(0).Name("漢字_姓");
			Map(x => x.KanjiMei, true).Index(1).Name("漢字_名");
			Map(x => x.KanaSei, true).Index(2).Name("カナ_姓");
			Map(x => x.KanaMei, true).Index(3).Name("カナ_名");
			Map(x => x.HomeName, true).Index(4).Name("所属名");
			Map(x => x.HomeNameKana, true).Index(5).Name("所属名カナ");
			// Only the class name text is written, which is what the read mapper's column 6 takes
			// in.
			Map(x => x.PlayerLank.ClassName, true).Index(6).Name("クラス");
		}
	}
}
