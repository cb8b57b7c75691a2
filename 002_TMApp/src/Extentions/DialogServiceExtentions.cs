/*
 * Wraps Prism's dialog service so callers can show the shared message dialog, the processing
 * dialog or the speech settings dialog with one call. ShowMessage packs title, text, icon and
 * button kind into parameters for the dialog registered as UcMessage and returns the result
 * captured by the close callback. The error, warning, info and question helpers only fix the icon
 * and buttons. ShowDialogRunning hands the action to UcRunning and turns its close result into a
 * bool. A null title becomes the application name, and the speech dialog always uses that name.
 */
using Prism.Dialogs;
using SpeakCtrl.Models;
using TMApp.Models;
using TMApp.ViewModels.Dialogs;

namespace TMApp.Extentions
{
	/// <summary>
	/// メッセージダイアログ表示の拡張メソッド
	/// </summary>
	public static class DialogServiceExtentions
	{
		/// <summary>
		/// メッセージの表示（UcMessage）
		/// </summary>
		/// <param name="dialogService">ダイアログサービス</param>
		/// <param name="text">メッセージ</param>
		/// <param name="title">タイトル（省略時はアプリ名）</param>
		/// <param name="icon">アイコン</param>
		/// <param name="button">ボタン</param>
		/// <returns>押されたボタンの結果</returns>
		public static IDialogResult ShowMessage(this IDialogService dialogService, string text, string title, MsgIconType icon, MsgButtonType button)
		{
			// The dialog receives these values by key name; a null title is replaced with the
			// application name before it is passed.
			var parameters = new DialogParameters
			{
				{ "Title", title ?? Consts.AppName },
				{ "Text", text },
				{ "IconType", icon },
				{ "ButtonType", button },
			};
			// Cancel is the fallback if the close callback never sets a result, so such a close
			// reads as cancelled.
			IDialogResult result = new DialogResult(ButtonResult.Cancel);
			// ShowDialog is modal, so the callback has already run when result is returned.
			dialogService.ShowDialog("UcMessage", parameters, r => result = r);
			return result;
		}

		/// <summary>
		/// エラーメッセージの表示
		/// </summary>
		public static void ShowMessageErr(this IDialogService dialogService, string message, string title = null)
			=> dialogService.ShowMessage(message, title, MsgIconType.Error, MsgButtonType.OK);

		/// <summary>
		/// 警告メッセージの表示
		/// </summary>
		public static void ShowMessageExclamation(this IDialogService dialogService, string message, string title = null)
			=> dialogService.ShowMessage(message, title, MsgIconType.Exclamation, MsgButtonType.OK);

		/// <summary>
		/// 情報メッセージの表示
		/// </summary>
		public static void ShowMessageInfo(this IDialogService dialogService, string message, string title = null)
			=> dialogService.ShowMessage(message, title, MsgIconType.Information, MsgButtonType.OK);

		/// <summary>
		/// 確認メッセージの表示（OK／キャンセル）
		/// </summary>
		/// <returns>押されたボタンの結果（Result が OK か Cancel）</returns>
		public static IDialogResult ShowMessageQuestion(this IDialogService dialogService, string message, string title = null)
			=> dialogService.ShowMessage(message, title, MsgIconType.Question, MsgButtonType.OKCancel);

		/// <summary>
		/// 処理中ダイアログ（UcRunning）で処理を実行する
		/// </summary>
		/// <param name="dialogService">ダイアログサービス</param>
		/// <param name="action">実行する処理</param>
		/// <param name="title">タイトル（省略時はアプリ名）</param>
		/// <returns>処理が例外なく終わったとき true</returns>
		public static bool ShowDialogRunning(this IDialogService dialogService, Action action, string title = null)
		{
			// None stays unless the close callback sets a result; only OK counts as success, so
			// None, Cancel or any other result gives false.
			var result = ButtonResult.None;
			dialogService.ShowDialog("UcRunning", new DialogParameters
			{
				{ "Title", title ?? Consts.AppName },
				{ "Action", action },
			}, r => result = r.Result);
			return result == ButtonResult.OK;
		}

		/// <summary>
		/// 音声設定画面（SpeakCtrl の UcSpeakSetting）の表示
		/// </summary>
		public static void ShowSpeakInfo(this IDialogService dialogService, ISpeakCtrlInfo info)
			=> dialogService.ShowDialog("UcSpeakSetting", new DialogParameters
			{
				{ "Title", Consts.AppName },
				{ "Info", info },
			}, _ => { });
	}
}
