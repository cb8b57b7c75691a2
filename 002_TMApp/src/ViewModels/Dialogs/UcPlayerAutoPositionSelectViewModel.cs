/*
 * Lets the user pick an automatic position assignment type in a Prism dialog and returns the
 * choice to the caller. OnDialogOpened can set the Title from the parameters. OK packs AutoType
 * into the result and closes through RequestClose. Cancel closes with ButtonResult.Cancel.
 * AutoType starts at the enum's default value, so pressing OK without a change returns that
 * default.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using TMApp.Models;

namespace TMApp.ViewModels.Dialogs
{
    public class UcPlayerAutoPositionSelectViewModel : BindableBase, IDialogAware
    {
        #region プロパティ

        private AutoPositionType autoType;

        /// <summary>
        /// 自動割当タイプ
        /// </summary>
        public AutoPositionType AutoType
        {
            get { return this.autoType; }
            set { this.SetProperty(ref this.autoType, value); }
        }

        private string title;

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set { this.SetProperty(ref this.title, value); }
        }

        /// <summary>
        /// ダイアログCloseメソッドのデリゲート
        /// </summary>
        public DialogCloseListener RequestClose { get; }

        #endregion

        #region メソッド

        /// <summary>
        /// ダイアログを閉じる直前に呼び出し
        /// </summary>
        /// <returns></returns>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// ダイアログを閉じる際に呼び出し
        /// </summary>
        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// ダイアログを開く際に呼び出し
        /// 引数から必要情報を取得
        /// </summary>
        /// <param name="parameters">引数</param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // タイトルを取得
            if (parameters != null &&
                parameters.ContainsKey(nameof(this.Title)))
            {
                // Title is only replaced when the key is present, so without it the title keeps
                // its previous value.
                this.Title = parameters.GetValue<string>(nameof(this.Title));
            }
        }

        #endregion

        #region コマンド

        /// <summary>
        /// Created on the first read of CancelCommand and reused on every later read.
        /// </summary>
        private DelegateCommand cancelCommand;

        /// <summary>
        /// Cancel押下した場合のコマンド
        /// </summary>
        public DelegateCommand CancelCommand =>
            this.cancelCommand ?? (this.cancelCommand = new DelegateCommand(this.ExecuteCancelCommand));

        /// <summary>
        /// Cancel押下した場合の振る舞い
        /// </summary>
        private void ExecuteCancelCommand()
        {
            // This result carries no parameters, so callers must check the ButtonResult before
            // looking for a chosen type.
            this.RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        private DelegateCommand okCommand;

        /// <summary>
        /// Ok押下した場合のコマンド
        /// </summary>
        public DelegateCommand OkCommand =>
            this.okCommand ?? (this.okCommand = new DelegateCommand(this.ExecuteOkCommand, this.CanExecuteOkCommand));

        /// <summary>
        /// Ok押下した場合の振る舞い
        /// </summary>
        private void ExecuteOkCommand()
        {
            DialogResult result = new DialogResult(ButtonResult.OK);
            // The key is the type name "AutoPositionType", not the property name "AutoType", so
            // the caller must read the value under that key.
            result.Parameters.Add(nameof(AutoPositionType), AutoType);

            this.RequestClose.Invoke(result);
        }

        /// <summary>
        /// Okボタンが押下可能であれば、true
        /// </summary>
        private bool CanExecuteOkCommand()
        {
            // Always true, so OK is enabled from the start and never needs RaiseCanExecuteChanged.
            return true;
        }

        #endregion
    }
}
