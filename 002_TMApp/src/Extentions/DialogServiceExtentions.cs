using Prism.Dialogs;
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
		/// エラーメッセージの表示
		/// </summary>
		/// <param name="dialogService">ダイアログサービス</param>
		/// <param name="message">メッセージ</param>
		/// <param name="title">タイトル（省略時はアプリ名）</param>
		public static void ShowMessageErr(this IDialogService dialogService, string message, string title = null)
		{
			var parameters = new DialogParameters
			{
				{ "Title", title ?? Consts.AppName },
				{ "Text", message },
				{ "IconType", MsgIconType.Error },
				{ "ButtonType", MsgButtonType.OK },
			};
			dialogService.ShowDialog("UcMessage", parameters, _ => { });
		}
	}
}
