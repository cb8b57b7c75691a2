/*
 * Backs a general message dialog. On opening it reads an optional title, text, icon type and
 * button type from the parameters, turns the icon type into one true flag in
 * MsgiconVisibleProperty for the view, and turns the button type into OK and Cancel visibility.
 * The single button command closes the dialog with OK when its parameter is "OK" and with Cancel
 * otherwise.
 */
using log4net;
using log4net.Plugin;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Dialogs;

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// One bindable flag per icon kind, all false at first, for the view to show the matching icon.
    /// </summary>
    public class MsgiconVisibleProperty : BindableBase
    {
        // メッセージアイコン（エラー用）
        private bool error = false;
        public bool Error
        {
            get { return error; }
            set => SetProperty(ref error, value);
        }

        // メッセージアイコン（情報用）
        private bool information = false;
        public bool Information
        {
            get { return information; }
            set => SetProperty(ref information, value);
        }

        // メッセージアイコン（質問用）
        private bool question = false;
        public bool Question
        {
            get { return question; }
            set => SetProperty(ref question, value);
        }

        // メッセージアイコン（警告用）
        private bool exclamation = false;
        public bool Exclamation
        {
            get { return exclamation; }
            set => SetProperty(ref exclamation, value);
        }
    }

    public class UcMessageViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Injected logger; the constructor writes an open entry to it each time a message view
        /// model is created.
        /// </summary>
        private readonly ILog log;

        private string title = "";
        public string Title
        {
            get { return title; }
            set => SetProperty(ref title, value);
        }

        private MsgiconVisibleProperty msgIconVisibility = new MsgiconVisibleProperty();
        public MsgiconVisibleProperty MsgIconVisibility
        {
            get { return msgIconVisibility; }
            set => SetProperty(ref msgIconVisibility, value);
        }

        /// <summary>
        /// Defaults to Information, so a dialog opened without "IconType" still shows the
        /// information icon; ButtonType has no initializer and starts at its enum's default value.
        /// </summary>
        private MsgIconType IconType { get; set; } = MsgIconType.Information;
        private MsgButtonType ButtonType { get; set; }

        private string messageText = "";
        public string MessageText
        {
            get { return messageText; }
            set => SetProperty(ref messageText, value);
        }

        public UcMessageViewModel(ILog log)
        {
            this.log = log;
            this.log.Info("MessageWindow Open.");
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

            // Every key is optional and null parameters are accepted; a missing key keeps the
            // current value.
            if ((parameters != null) && parameters.ContainsKey("Title"))
            {
                this.Title = parameters.GetValue<string>("Title");
            };

            if ((parameters != null) && parameters.ContainsKey("Text"))
            {
                this.MessageText = parameters.GetValue<string>("Text");
            };

            if ((parameters != null) && parameters.ContainsKey("IconType"))
            {
                IconType = parameters.GetValue<MsgIconType>("IconType");
            };

            // Placed after the icon type is read, so the flag set matches the requested type;
            // likewise the button visibilities are computed only after ButtonType is read.
            SetIconVisibility();

            if ((parameters != null) && parameters.ContainsKey("ButtonType"))
            {
                ButtonType = parameters.GetValue<MsgButtonType>("ButtonType");
            }

            OkButtonVisible = GetOkButtonVisible();
            CancelButtonVisible = GetCancelButtonVisible();
        }

        #region 表示非表示切り替え処理
        /// <summary>
        /// Only ever sets one flag to true and never clears the others, so the result relies on
        /// MsgIconVisibility starting with all flags false; a value outside the four cases leaves
        /// every icon hidden.
        /// </summary>
        private void SetIconVisibility()
        {

            switch (this.IconType)
            {
                case MsgIconType.Error:
                    this.MsgIconVisibility.Error = true;
                    break;

                case MsgIconType.Information:
                    this.MsgIconVisibility.Information = true;
                    break;

                case MsgIconType.Question:
                    this.MsgIconVisibility.Question = true;
                    break;

                case MsgIconType.Exclamation:
                    this.MsgIconVisibility.Exclamation = true;
                    break;

                default:
                    break;

            }

        }

        /// <summary>
        /// OK shows for OK and OKCancel; YesNo, YesNoCancel and any other value hide it.
        /// </summary>
        private bool GetOkButtonVisible()
        {
            bool visible = false;
            switch (this.ButtonType)
            {
                case MsgButtonType.OK:
                    visible = true;
                    break;
                case MsgButtonType.OKCancel:
                    visible = true;
                    break;
                case MsgButtonType.YesNoCancel:
                    break;
                case MsgButtonType.YesNo:
                    break;
                default:
                    break;
            }
            return visible;

        }
        /// <summary>
        /// Cancel shows only for OKCancel; for example, OK gives OK visible and Cancel hidden,
        /// while YesNo gives both hidden.
        /// </summary>
        private bool GetCancelButtonVisible()
        {
            bool visible = false;
            switch (this.ButtonType)
            {
                case MsgButtonType.OKCancel:
                    visible = true;
                    break;
                case MsgButtonType.OK:
                    break;
                case MsgButtonType.YesNoCancel:
                    break;
                case MsgButtonType.YesNo:
                    break;
                default:
                    break;
            }
            return visible;

        }
        #endregion

        #region ボタン用プロパティ

        // okボタン
        private bool okButtonVisible = false;
        public bool OkButtonVisible
        {
            get { return okButtonVisible; }
            set { SetProperty(ref okButtonVisible, value); }
        }

        private bool cancelButtonVisible = false;
        public bool CancelButtonVisible
        {
            get { return cancelButtonVisible; }
            set { SetProperty(ref cancelButtonVisible, value); }
        }

        #endregion

        public DialogCloseListener RequestClose { get; }

        #region ボタンイベント
        DelegateCommand<string> btnClick = null!;
        public DelegateCommand<string> BtnClick =>
            btnClick ??= new DelegateCommand<string>(ExecuteBtnClick, CanExecuteBtnClick);

        /// <summary>
        /// The comparison is exact and case-sensitive, so any other parameter, including null or
        /// "ok", closes with Cancel.
        /// </summary>
        void ExecuteBtnClick(string parameter)
        {
            // OK
            if (parameter == "OK")
            {
                RequestClose.Invoke(new DialogResult(ButtonResult.OK));
            }
            else
            {
                // Cancel
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            }
        }

        /// <summary>
        /// Always enabled, so the command never greys out the buttons.
        /// </summary>
        bool CanExecuteBtnClick(string parameter)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Closing is never refused, and nothing needs cleaning up when it happens.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }
    }

}
