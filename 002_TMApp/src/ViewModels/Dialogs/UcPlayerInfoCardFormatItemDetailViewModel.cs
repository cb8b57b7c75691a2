using log4net;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;
using Unity;

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// 出場選手情報カード設定：メニュー編集(詳細部)
    /// ※UcPlayerInfoCardFormatMenuViewModelが上部メニュー部
    /// </summary>
    internal class UcPlayerInfoCardFormatItemDetailViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// ログ
        /// </summary>
        private readonly ILog Log = default!;

        #region プロパティ(DependencyInjection)
        /// <summary>
        /// アプリのステータス
        /// </summary>
        [Dependency]
        public IAppStatus AppStatus { get; set; } = default!;

        /// <summary>
        /// 基本設定作業用(Clone)
        /// </summary>
        [Dependency]
        public IBaseSetting BaseSetting { get; set; } = default!;

        /// <summary>
        /// 選手クラスロジック用(Clone)
        /// </summary>
        [Dependency]
        public IPlayerLankMethod PlayerLankMethod { get; set; } = default!;

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        [Dependency]
        public Prism.Dialogs.IDialogService DialogService { get; set; } = default!;
        #endregion

        #region Constructor

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // PlayerLanks keeps its empty initial collection when classes are not used; if
            // GetPlayerLank is reached through a null PlayerLankMethod, the "?." makes the
            // property null instead.
            if (this.BaseSetting.UseClass == UseClassStatus.Use)
            {
                // クラス情報を取得
                this.PlayerLanks = PlayerLankMethod?.GetPlayerLank();
            }

            // The class selector is shown only under the same condition that loads the class list,
            // so it never shows an unloaded list.
            this.IsClassVisible = this.BaseSetting.UseClass == UseClassStatus.Use;


        }

        #endregion

        #region プロパティ(IParameter)

        private string title = default!;
        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set { this.SetProperty(ref this.title, value); }
        }

        private string tablePrefix = default!;
        /// <summary>
        /// テーブル接頭辞
        /// </summary>
        public string TablePrefix
        {
            get { return this.tablePrefix; }
            set { this.SetProperty(ref this.tablePrefix, value); }
        }

        private DisplayModeType modeType = default!;
        /// <summary>
        /// 画面の表示モード
        /// </summary>
        public DisplayModeType ModeType
        {
            get { return this.modeType; }
            set
            {
                this.SetProperty(ref this.modeType, value);
                // The view binds the Delete button before OnDialogOpened passes ModeType, so
                // IsDeleteButtonVisible, which follows ModeType, is announced too.
                this.SetProperty(ref this.isDeleteButtonVisible, value == DisplayModeType.Update, nameof(this.IsDeleteButtonVisible));
            }
        }

        private bool isDeleteButtonVisible;
        /// <summary>
        /// 削除ボタンの表示制御
        /// </summary>
        public bool IsDeleteButtonVisible
        {
            // Delete is offered only in Update mode; a new entry has nothing stored to delete yet.
            get { return this.isDeleteButtonVisible; }
        }

        private IPlayerData playerData = default!;
        /// <summary>
        /// 選手データ
        /// </summary>
        public IPlayerData PlayerData
        {
            get { return this.playerData; }
            set
            {
                if (this.SetProperty(ref this.playerData, value))
                {
                    // The handler is removed before it is added so that assigning the same object
                    // again never subscribes it twice. The previous PlayerData is not unsubscribed
                    // here; OnDialogClosed unsubscribes the last one.
                    if (this.playerData is INotifyPropertyChanged propertyChangedSource)
                    {
                        // 値の変更時のイベントをサブスクライブ
                        propertyChangedSource.PropertyChanged -= this.PlayerData_PropertyChanged;
                        propertyChangedSource.PropertyChanged += this.PlayerData_PropertyChanged;
                    }
                }
            }
        }
        #endregion

        #region プロパティ(Binding)

        private ObservableCollection<IPlayerLank> playerLanks = new();
        /// <summary>
        /// 選手クラス情報
        /// </summary>
        public ObservableCollection<IPlayerLank> PlayerLanks
        {
            get { return this.playerLanks; }
            private set { this.SetProperty(ref this.playerLanks, value); }
        }

        private bool isClassVisible;
        /// <summary>
        /// クラスの表示状態
        /// </summary>
        public bool IsClassVisible
        {
            get { return this.isClassVisible; }
            set { this.SetProperty(ref this.isClassVisible, value); }
        }

        /// <summary>
        /// ダイアログCloseメソッドのデリゲート
        /// </summary>
        public DialogCloseListener RequestClose { get; }
        #endregion

        #region コマンド(Binding)

        private DelegateCommand<string>? closeCommand;
        /// <summary>
        /// Close押下した場合のコマンド
        /// </summary>
        public DelegateCommand<string> CloseCommand =>
            this.closeCommand ?? (this.closeCommand = new DelegateCommand<string>(this.ExecuteCloseCommand));

        /// <summary>
        /// Close押下した場合の振る舞い
        /// </summary>
        private void ExecuteCloseCommand(string btnName)
        {
            // The button name passed by the view is not used; every close path returns Cancel.
            Log4netExtentions.MethodStart(Log, nameof(ExecuteCloseCommand));
            this.RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        private DelegateCommand? saveCommand;
        /// <summary>
        /// Save押下した場合のコマンド
        /// </summary>
        public DelegateCommand SaveCommand =>
            this.saveCommand ?? (this.saveCommand = new DelegateCommand(this.ExecuteSaveCommand, this.CanExecuteSaveCommand));

        /// <summary>
        /// Save押下した場合の振る舞い
        /// </summary>
        private void ExecuteSaveCommand()
        {
            Log4netExtentions.MethodStart(Log, nameof(ExecuteSaveCommand));

            // Save does not write anything itself; it returns OK with InputModeType.Update and the
            // caller stores the edited PlayerData.
            DialogParameters dialogParameters = new()
            {
                { nameof(InputModeType), InputModeType.Update }
            };

            this.RequestClose.Invoke(dialogParameters, ButtonResult.OK);
        }


        /// <summary>
        /// Saveボタンが押下可能であれば、true
        /// </summary>
        private bool CanExecuteSaveCommand()
        {
            // The button binds before OnDialogOpened passes PlayerData; until then Save is off.
            return this.PlayerData?.HasErrors == false;
        }


        private DelegateCommand? deleteCommand;
        /// <summary>
        /// Delete押下した場合のコマンド
        /// </summary>
        public DelegateCommand DeleteCommand =>
            this.deleteCommand ?? (this.deleteCommand = new DelegateCommand(this.ExecuteDeleteCommand, this.CanExecuteDeleteCommand));

        /// <summary>
        /// Delete押下した場合の振る舞い
        /// </summary>
        private void ExecuteDeleteCommand()
        {
            Log4netExtentions.MethodStart(Log, nameof(ExecuteDeleteCommand));

            // The question dialog is awaited by blocking on Result, which holds the UI thread
            // until the user answers.
            ButtonResult result = this.DialogService.ShowMessageQuestion(Resources.PlayerRegist_Q001, this.AppStatus.AppName).Result;

            // Any answer other than OK leaves the dialog open and nothing is deleted.
            if (result != ButtonResult.OK)
            {
                return;
            }

            // As with Save, the caller performs the deletion when it sees InputModeType.Delete.
            DialogParameters dialogParameters = new()
            {
                { nameof(InputModeType), InputModeType.Delete }
            };

            this.RequestClose.Invoke(dialogParameters, ButtonResult.OK);
        }

        /// <summary>
        /// 試技中でないときにボタンが押下可能であれば、true
        /// </summary>
        private bool CanExecuteDeleteCommand()
        {
            // Delete is allowed when play has not started, or when play has started but this
            // player's box is not yet set. The button is re-queried when PlayerData is passed or
            // changes.
            return (this.AppStatus.GameStart != Consts.GameStart) || (this.PlayerData?.BoxSetOK == false);
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ(UnityResolution用)
        /// </summary>
        public UcPlayerInfoCardFormatItemDetailViewModel()
        {

        }

        /// <summary>
        /// Unity用のコンストラクタ（ログ注入）
        /// </summary>
        /// <param name="log"></param>
        [InjectionConstructor]
        public UcPlayerInfoCardFormatItemDetailViewModel(ILog log)
        {
            this.Log = log;
        }

        #endregion

        #region メソッド(Binding)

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
            // The caller's player outlives the dialog, so it lets go of this view model.
            if (this.playerData is INotifyPropertyChanged propertyChangedSource)
            {
                propertyChangedSource.PropertyChanged -= this.PlayerData_PropertyChanged;
            }
        }

        /// <summary>
        /// ダイアログを開く際に呼び出し
        /// 引数から必要情報を取得
        /// </summary>
        /// <param name="parameters">引数</param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Log4netExtentions.MethodStart(this.Log);

            if (parameters.ContainsKey(nameof(this.Title)))
            {
                this.Title = parameters.GetValue<string>(nameof(this.Title));
                this.Log.Info("Title : " + this.Title);
            }
            if (parameters.ContainsKey(nameof(this.PlayerData)))
            {
                this.PlayerData = parameters.GetValue<IPlayerData>(nameof(this.PlayerData));
                // Validation runs right away so that HasErrors is already correct when Save first
                // checks whether it can run.
                this.PlayerData.ValidateProperties();
                // The buttons were queried before PlayerData was passed.
                this.SaveCommand.RaiseCanExecuteChanged();
                this.DeleteCommand.RaiseCanExecuteChanged();
                this.Log.Info($"{nameof(this.PlayerData)} : {this.PlayerData}");
            }
            if (parameters.ContainsKey(nameof(this.TablePrefix)))
            {
                this.TablePrefix = parameters.GetValue<string>(nameof(this.TablePrefix));
                this.Log.Info("TablePrefix : " + this.TablePrefix);
            }
            if (parameters.ContainsKey(nameof(this.ModeType)))
            {
                this.ModeType = parameters.GetValue<DisplayModeType>(nameof(this.ModeType));
                this.Log.Info($"{nameof(this.ModeType)} : {this.ModeType}");
            }
        }
        #endregion


        #region イベント

        /// <summary>
        /// 値を変更した際に呼ばれるメソッド
        /// </summary>
        private void PlayerData_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Log4netExtentions.MethodStart(this.Log, nameof(PlayerData_PropertyChanged));
            // Save depends on PlayerData errors and Delete on its box state, so both are
            // re-evaluated. A setter raises PropertyChanged before it validates, so the errors are
            // brought up to date first.
            this.PlayerData.ValidateProperties();
            this.SaveCommand.RaiseCanExecuteChanged();
            this.DeleteCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
