/*
 * Fills the bracket's display collections for the selected kumi from game results, box data and
 * player data. Each collection is indexed by box number or game number and must already be long
 * enough for every number it receives. For each game of that kumi, box lines, names and club names
 * come from its details. The boxes the game leads to get their names from the box and player
 * lists, and the game's line, number and points are set. With InitDisp on, names are blanked and
 * lines reset, and the wait cursor shows for the whole run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TMApp.Models
{
	/// <summary>
	/// トーナメント出力データ設定クラス
	/// </summary>
	public class TmPrintMethod : ITmPrintMethod
	{
		public TmPrintMethod() { }

		#region 出力処理
		/// <summary>
		/// 出力処理
		/// </summary>
		public void SetOutputData(
			ITmSelect? tmSelect,
			IBaseSetting? baseSetting,
			ObservableCollection<IGameResult> GameResult,
			ObservableCollection<string> PlayerName,
			ObservableCollection<string> HomeName,
			ObservableCollection<KikenFlag> Kiken,
			ObservableCollection<Result> LineBoxResult,
			ObservableCollection<Result> LineBoxNext,
			ObservableCollection<FreeSpace> LineFreeSpace,
			ObservableCollection<Result> LineGameResult,
			ObservableCollection<int> GameNoDisp,
			ObservableCollection<int?> Point,
			List<IBoxData> boxDatas,
			List<IPlayerData> playerDatas)
		{
			// The loop below uses tmSelect.Kumi directly, so tmSelect must not be null when
			// GameResult has items.
			// Highest box number that shows a club name, looked up by the current game format; 0
			// when no settings are given, which leaves every club name untouched.
			int boxMax = baseSetting == null ? 0 : baseSetting.GameFormatNum[baseSetting.GameFormat];

			var nextBox = new int[2];
			Consts.CursorsWait(true);
			try
			{
				// These checks run inside the try, so the wait cursor is still reset if one fails.
				ArgumentNullException.ThrowIfNull(PlayerName);
				ArgumentNullException.ThrowIfNull(HomeName);
				ArgumentNullException.ThrowIfNull(Kiken);
				ArgumentNullException.ThrowIfNull(LineBoxResult);
				ArgumentNullException.ThrowIfNull(LineBoxNext);
				ArgumentNullException.ThrowIfNull(LineFreeSpace);
				ArgumentNullException.ThrowIfNull(LineGameResult);
				ArgumentNullException.ThrowIfNull(GameNoDisp);
				ArgumentNullException.ThrowIfNull(Point);
				foreach (IGameResult gameResult in GameResult.Where(x => x.Kumi == tmSelect.Kumi))
				{
					foreach (IGameResultDtl resultDtl in gameResult.GameResultDtls)
					{
						// プレイヤー名
						PlayerName[resultDtl.BoxData.BoxNo] = tmSelect.InitDisp switch
						{
							true => "",
							false => resultDtl.PlayerNameKanji,
						};
						// 所属名
						if (resultDtl.BoxData.BoxNo <= boxMax)
						{
							HomeName[resultDtl.BoxData.BoxNo] = tmSelect.InitDisp switch
							{
								true => "",
								false => resultDtl.PlayerData?.HomeName ?? string.Empty,
							};
						}
						if (tmSelect.InitDisp)
						{
							LineBoxResult[resultDtl.BoxData.BoxNo] = Result.NotStart;
							LineBoxNext[resultDtl.BoxData.BoxNo] = Result.NotStart;
						}
						else
						{
							LineBoxResult[resultDtl.BoxData.BoxNo] = resultDtl.BoxData.Result;
							// A box with any result other than NotStart draws its onward line as
							// Win, unless FreeSpaceOrKiken is true, which leaves it NotStart.
							if (resultDtl.BoxData.Result == Result.NotStart)
							{
								LineBoxNext[resultDtl.BoxData.BoxNo] = Result.NotStart;
							}
							else
							{
								LineBoxNext[resultDtl.BoxData.BoxNo] = resultDtl.BoxData.FreeSpaceOrKiken ? Result.NotStart : Result.Win;
							}
						}
						LineFreeSpace[resultDtl.BoxData.BoxNo] = resultDtl.BoxData.FreeSpace;
						Kiken[resultDtl.BoxData.BoxNo] = resultDtl.BoxData.KikenFlag;
						// Overwritten for each detail, so after the loop these hold the next boxes
						// of the game's last detail.
						nextBox[0] = resultDtl.BoxData.NextWinBoxNo;
						nextBox[1] = resultDtl.BoxData.NextLoseBoxNo;
					}
					foreach (int boxNo in nextBox)
					{
						// Consts.NextBoxNothing marks a missing next box, which is skipped.
						if (boxNo != Consts.NextBoxNothing)
						{
							IBoxData? boxData = boxDatas.FirstOrDefault(x => x.Kumi == tmSelect.Kumi && x.BoxNo == boxNo);
							LineFreeSpace[boxNo] = boxData.FreeSpace;
							// When no player number matches, the name stays empty; otherwise it is
							// the family and given names joined by a space.
							IPlayerData? playerData = playerDatas.FirstOrDefault(x => x.PlayerNo == boxData.PlayerNo);
							PlayerName[boxNo] = playerData == null ? ""
								: tmSelect.InitDisp ? ""
								: playerData.KanjiSei + " " + playerData.KanjiMei;
						}
					}
					//LineGameResult設定
					if (tmSelect.InitDisp)
					{
						LineGameResult[gameResult.GameNo] = Result.NotStart;
					}
					else if (gameResult.Status == GameStatus.GameEnd)
					{
						// An ended game is drawn as won only when one of its boxes has Result.Win.
						if (gameResult.GameResultDtls.Any(x => x.BoxData.Result == Result.Win))
						{
							LineGameResult[gameResult.GameNo] = Result.Win;
						}
						else
						{
							LineGameResult[gameResult.GameNo] = Result.NotStart;
						}
					}
					else
					{
						LineGameResult[gameResult.GameNo] = Result.NotStart;
					}
					//試合番号
					GameNoDisp[gameResult.GameNo] = gameResult.GameNoDisp;
					//試合結果
					if (tmSelect.PointDisp && tmSelect.InitDisp == false)
					{
						//1、2番の得点を設定
						if (gameResult.GameResultDtls.Any(x => x.BoxData.KikenFlag == KikenFlag.Kiken) ||
							gameResult.GameResultDtls.Any(x => x.BoxData.FreeSpace == FreeSpace.FreeSpace))
						{
							//棄権かフリースペースの選手がいた場合は初期化値で出力
							Point[gameResult.Box1] = null;
							Point[gameResult.Box2] = null;
						}
						else
						{
							// Scores appear only with PointDisp on, InitDisp off, and neither box
							// a forfeit nor a free space.
							Point[gameResult.Box1] = gameResult.Box1Point;
							Point[gameResult.Box2] = gameResult.Box2Point;
						}
					}
					else
					{
						//初期化値で出力
						Point[gameResult.Box1] = null;
						Point[gameResult.Box2] = null;
					}
				}
			}
			finally
			{
				Consts.CursorsWait(false);
			}
		}
		#endregion
	}
}
