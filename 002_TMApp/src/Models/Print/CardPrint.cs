/*
 * Prints one match card. The game is stored in the shared GameResultSync, then a ViewToPrint is
 * set up for landscape Japanese postcard paper, given the card view that matches the class
 * setting, and asked to preview or print. Any failure is logged and rethrown to the caller.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Ioc;
using System;
using TMApp.Models.Database;
using Unity;

namespace TMApp.Models.Print
{
	/// <summary>
	/// 対戦カード印刷クラス
	/// </summary>
	public class CardPrint : ICardPrint
	{
		/// <summary>
		/// インジェクション用コンテナ
		/// </summary>
		[Dependency]
		public IContainerProvider? Container { set; get; }
		/// <summary>
		/// ログ
		/// </summary>
		[Dependency]
		public log4net.ILog? Log { get; set; }
		/// <summary>
		/// DB接続
		/// </summary>
		[Dependency]
		public IDbConnection? DbConnection { set; get; }
		/// <summary>
		/// 基本設定
		/// </summary>
		[Dependency]
		public IBaseSetting? BaseSetting { set; get; }
		/// <summary>
		/// 試合結果連動クラス
		/// </summary>
		[Dependency]
		public IGameResultSync? GameResultSync { set; get; }

		public CardPrint() { }

		#region 開始処理
		/// <summary>
		/// 対戦カード印刷開始処理
		/// </summary>
		public void CardPrintStart(IGameResult gameResult)
		{
			try
			{
				Log.Info("対戦カード印刷処理　開始 ===>");
				// Set before PrintVsCard, which is where the card control is created.
				GameResultSync.GameResult = gameResult;
				IViewToPrint viewToPrint = Container.Resolve<IViewToPrint>();
				viewToPrint.PageMediaSizeName = System.Printing.PageMediaSizeName.JapanHagakiPostcard;
				viewToPrint.PageOrientation = System.Printing.PageOrientation.Landscape;
				// The name is later resolved with Type.GetType, so it must be the full
				// namespace-qualified name of a type in the application assembly.
				viewToPrint.PrintViewClassName = BaseSetting.UseClass == UseClassStatus.Use ? "TMApp.Views.UcVsCardUseClass" : "TMApp.Views.UcVsCard";
				viewToPrint.PrintVsCard();
				Log.Info("===> 対戦カード印刷処理　終了");
			}
			catch (Exception e)
			{
				Log.Error(e);
				Log.Error("対戦カード印刷処理　異常終了");
				throw;
			}
		}
		#endregion
	}
}
