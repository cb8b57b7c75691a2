/*
 * Backs the dialog that asks for a speech pattern name, either to add a pattern or to rename one.
 * The opener passes the current name under the key PatternName, and OnDialogOpened copies it into
 * the bound text box and chooses the heading. Both buttons share BtnClick: OK returns
 * ButtonResult.OK with the edited name, and any other parameter returns Cancel with no parameters.
 */
using log4net;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using System;
using Unity;

namespace SpeakCtrl.ViewModels
{
    /// <summary>
    /// UcSpeakPatternNameのViewModel
    /// </summary>
    public class UcSpeakPatternNameViewModel : BindableBase, IDialogAware, IDisposable
    {
        #region プロパティ
        //*---------------------------*
        //* log4net
        //*---------------------------*
        [Dependency]
        public ILog Log { get; set; }

        //*---------------------------*
        //* バインディング
        //*---------------------------*
        private string patternName;
        public string PatternName
        {
            get { return patternName; }
            set { SetProperty(ref patternName, value); }
        }
        private string textValue;
        public string TextValue
        {
            get { return textValue; }
            set { SetProperty(ref textValue, value); }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UcSpeakPatternNameViewModel()
        {
        }
        #endregion

        #region コマンド
        /// <summary>
        /// クリックイベント
        /// </summary>
        private DelegateCommand<string> btnClick;
        /// <summary>
        /// Created on first access and then reused; ObservesProperty re-queries CanExecuteBtnClick
        /// whenever PatternName changes, and because the text box updates its source on every
        /// keystroke, OK turns on or off while the user types.
        /// </summary>
        public DelegateCommand<string> BtnClick =>
            btnClick ?? (btnClick = new DelegateCommand<string>(ExecuteBtnClick, CanExecuteBtnClick).ObservesProperty(() => PatternName));

        void ExecuteBtnClick(string parameter)
        {
            if (parameter == "OK")
            {
                //OK返却
                var result = new DialogResult(ButtonResult.OK);
                // The caller reads the new name back under the same key it used to pass the old
                // one.
                result.Parameters.Add("PatternName", PatternName);
                RequestClose.Invoke(result);
            }
            else
            {
                //キャンセル返却
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            }
        }

        /// <summary>
        /// Cancel is always allowed, while OK needs a non-empty name, so a null or empty
        /// PatternName disables it.
        /// </summary>
        bool CanExecuteBtnClick(string parameter)
        {
            //親画面をOKでクローズするときは、有効にする
            return (parameter != "OK") || !String.IsNullOrEmpty(PatternName);
        }


        //画面クローズ
        public DelegateCommand WindowClose =>
            windowClose ?? (windowClose = new DelegateCommand(Dispose));
        private DelegateCommand windowClose;
        #endregion

        #region IDialogAware実装
        public DialogCloseListener RequestClose { get; }
        public static string Title
        {
            get { return ""; }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only writes a log entry, so Unity must have injected Log before this runs; the
        /// WindowClose command also ends up here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //後始末
                Log.Info("Ucxxx Dispose Called!");
            }
        }

        public bool CanCloseDialog()
        {
            //Viewを閉じる前に呼ばれるメソッド
            return true;
        }

        public void OnDialogClosed()
        {
        }
        #endregion

        #region IDialog見本



        public void OnDialogOpened(IDialogParameters parameters)
        {
            //*---------------------------*
            //* パターン名の取得
            //*---------------------------*
            if (parameters == null)
                return;

            if (parameters.ContainsKey("PatternName"))
            {
                PatternName = parameters.GetValue<string>("PatternName");
                // An empty incoming name means a new pattern is being added, and any other value
                // means a rename; if the key is absent, both properties stay null and OK stays
                // disabled.
                TextValue = (PatternName == "") ? "追加パターン名" : "パターン名更新";
            }
        }
        #endregion
    }
}
