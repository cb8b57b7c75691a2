/*
 * Builds new instances of the tournament models through the DI container and fills them field by
 * field from a source instance. Each overload returns null when the source reference is null,
 * which can happen because an extension method can be called on a null reference. The player copy
 * calls the player class copy for its PlayerLank, so that nested object becomes a new instance.
 * The game result copy makes a new detail list that holds the same detail objects as the source.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using Prism.Ioc;
using TMApp.Models;
using Unity;

namespace TMApp.Extentions
{
	/// <summary>
	/// データコピーメソッド
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class CopyDataExtension
	{
		/// <summary>
		/// 試合結果のコピー
		/// </summary>
		/// <param name="from">コピー元</param>
		/// <param name="container">コンテナ</param>
		/// <returns>コピー先</returns>
		public static IGameResult? CopyData(this IGameResult from, IContainerProvider container)
		{
			if (from == null) return null;
			IGameResult to = container.Resolve<IGameResult>();
			to.Bracket = from.Bracket;
			to.EndDateTime = from.EndDateTime;
			to.GameNo = from.GameNo;
			to.GameNoDisp = from.GameNoDisp;
			// Clearing first makes the resulting list hold exactly the source's entries, in order,
			// whatever the resolved instance started with.
			to.GameResultDtls.Clear();
			// Only the list is new: the detail objects are shared with the source, so a change to
			// a detail made through one game result shows in the other.
			to.GameResultDtls.AddRange(
				new ObservableCollection<IGameResultDtl>(from.GameResultDtls)
				);
			to.Kumi = from.Kumi;
			to.RefereeName = from.RefereeName;
			to.RefereeHomeName = from.RefereeHomeName;
			to.StartDateTime = from.StartDateTime;
			to.Status = from.Status;
			to.TableNo = from.TableNo;
			to.Point1Monitoring = from.Point1Monitoring;
			to.Point2Monitoring = from.Point2Monitoring;

			return to;
		}
		/// <summary>
		/// BOXデータのコピー
		/// </summary>
		/// <param name="from">コピー元</param>
		/// <param name="container">コンテナ</param>
		/// <returns>コピー先</returns>
		public static IBoxData? CopyData(this IBoxData from, IUnityContainer container)
		{
			if (from == null) return null;
			// Unlike the game result copy, this overload and the ones below take the Unity
			// container itself.
			IBoxData to = container.Resolve<IBoxData>();
			to.BoxNo = from.BoxNo;
			to.HomeName = from.HomeName;
			to.Kumi = from.Kumi;
			to.FreeSpace = from.FreeSpace;
			to.PlayerClass = from.PlayerClass;
			to.PlayerName = from.PlayerName;
			to.PlayerNo = from.PlayerNo;
			to.Result = from.Result;
			to.KikenFlag = from.KikenFlag;
			to.NextWinBoxNo = from.NextWinBoxNo;
			to.NextWinGameNo = from.NextWinGameNo;
			to.NextLoseBoxNo = from.NextLoseBoxNo;
			to.NextLoseGameNo = from.NextLoseGameNo;
			to.RowNum = from.RowNum;
			to.MaxRowNum = from.MaxRowNum;
			return to;
		}
		/// <summary>
		/// プレイヤーデータコピー
		/// </summary>
		/// <param name="from">コピー元</param>
		/// <param name="container">コンテナ</param>
		/// <returns>コピー先</returns>
		public static IPlayerData? CopyData(this IPlayerData from, IUnityContainer container)
		{
			if (from == null) return null;
			IPlayerData to = container.Resolve<IPlayerData>();
			to.KanjiSei = from.KanjiSei;
			to.KanjiMei = from.KanjiMei;
			to.KanaSei = from.KanaSei;
			to.KanaMei = from.KanaMei;
			to.HomeName = from.HomeName;
			to.HomeNameKana = from.HomeNameKana;
			to.Kumi = from.Kumi;
			to.KumiOfNumber = from.KumiOfNumber;
			to.LoseCount = from.LoseCount;
			to.PlayerClass = from.PlayerClass;
			// Calls the IPlayerLank overload below, so a null PlayerLank stays null instead of
			// throwing.
			to.PlayerLank = from.PlayerLank.CopyData(container);
			to.PlayerNo = from.PlayerNo;
			to.WinFlag = from.WinFlag;
			to.Playoff = from.Playoff;
			to.BoxSetOK = from.BoxSetOK;
			to.PlayerSelect = from.PlayerSelect;
			to.MaxKumiNumber = from.MaxKumiNumber;
			to.MaxKumiOfNumber = from.MaxKumiOfNumber;
			to.UseClass = from.UseClass;
			return to;
		}
		/// <summary>
		/// プレイヤークラスのコピー
		/// </summary>
		/// <param name="from">コピー元</param>
		/// <param name="container">コンテナ</param>
		/// <returns>コピー先</returns>
		public static IPlayerLank? CopyData(this IPlayerLank from, IUnityContainer container)
		{
			if (from == null) return null;
			IPlayerLank to = container.Resolve<IPlayerLank>();
			to.ID = from.ID;
			to.ClassName = from.ClassName;
			to.Point = from.Point;
			// The check delegates are assigned by reference, so both copies call the same
			// functions.
			to.LankCheckFunc = from.LankCheckFunc;
			to.PointCheckFunc = from.PointCheckFunc;
			return to;
		}
	}
}
