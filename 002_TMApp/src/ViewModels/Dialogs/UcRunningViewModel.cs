/*
 * Shows a busy dialog while a caller-supplied Action runs. OnDialogOpened sets the optional title
 * and, if an "Action" is given, starts it on a pool thread without awaiting it, so the dialog
 * stays up meanwhile. When the action finishes, the dialog waits half a second and closes with OK;
 * if it throws, the dialog closes with Abort.
 */
using log4net;
using Prism.Dialogs;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// 実行中 ViewModel
    /// </summary>
    public class UcRunningViewModel : BindableBase, IDialogAware
    {
        private readonly ILog log;

        #region Properties
        private string title;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="log"></param>
        public UcRunningViewModel(ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// タイトル表示文字列
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// ダイアログオープン時処理
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            log.Info("UcRunning Opened.");

            if (parameters?.ContainsKey("Title") == true)
            {
                Title = parameters.GetValue<string>("Title");
            }
            if (parameters?.ContainsKey("Action") == true)
            {
                var action = parameters.GetValue<Action>("Action");
                // Not awaited: OnDialogOpened returns at RunAction's first await, and RunAction
                // closes the dialog later. Without an "Action" key, the dialog never closes
                // itself.
                RunAction(action);
            }
        }

        private async Task RunAction(Action action)
        {
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so RequestClose is invoked
                // back on the UI thread.
                await Task.Run(() =>
                {
                    action();
                }).ConfigureAwait(true);
                await Task.Delay(500).ConfigureAwait(true);
                RequestClose.Invoke(new DialogResult(ButtonResult.OK));
            }
            catch (Exception)
            {
                // The exception itself is dropped; the caller sees only the Abort result.
                RequestClose.Invoke(new DialogResult(ButtonResult.Abort));
            }
        }

        public DialogCloseListener RequestClose { get; }

        /// <summary>
        /// ダイアログ開放時判定
        /// </summary>
        /// <returns></returns>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// ダイアログ開放時処理
        /// </summary>
        public void OnDialogClosed()
        {
            // 処理なし
        }
        #endregion
    }
}
