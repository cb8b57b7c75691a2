/*
 * Edits one game result in a dialog. OnDialogOpened takes the IGameResult passed in and copies its
 * two monitored points into LeftPoint and RightPoint, whose setters write any later change back
 * onto that same object. Save and Torikeshi both close with OK plus a "MethodType" parameter, so
 * the caller tells them apart by that value, not by the button result. The referee command opens
 * UcPlayerSelect in One mode and copies the chosen player's name and home name into the result.
 * Save is enabled only for an unequal, error-free score; Torikeshi is decided by
 * GameResultMethod.TorikeshiCheck.
 */
using log4net;
using Prism.Commands;
using Prism.Common;
using Prism.Dialogs;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using TMApp.Extentions;
using TMApp.Models;
using static TMApp.Models.Consts;
using Unity;

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// ResultCardFormatItemDetailViewModel ViewModel
    /// </summary>
    public class UcResultCardFormatItemDetailViewModel : BindableBase, IDialogAware
    {
        #region Properties
        private string title;
        private string tablePrefix;
        private IGameResult gameResult;
        private int? leftPoint;
        private int? rightPoint;
        private bool isClassVisible;

        /// <summary>
        /// アプリケーションステータス
        /// </summary>
        [Dependency]
        public IAppStatus AppStatus { get; set; }

        /// <summary>
        /// 大会情報
        /// </summary>
        [Dependency]
        public IBaseSetting BaseSetting { get; set; }

        /// <summary>
        /// ログ
        /// </summary>
        public ILog Log { get; set; }

        /// <summary>
        /// 試合結果データ操作
        /// </summary>
        [Dependency]
        public IGameResultMethod GameResultMethod { get; set; }

        /// <summary>
        /// 選手データ操作
        /// </summary>
        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; }

        /// <summary>
        /// 選手ランク操作
        /// </summary>
        [Dependency]
        public IPlayerLankMethod PlayerLankMethod { get; set; }

        /// <summary>
        /// 大会組合せデータ操作
        /// </summary>
        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; }

        /// <summary>
        /// 選手データ連動
        /// </summary>
        [Dependency]
        public IPlayerDataSync PlayerDataSync { get; set; }

        /// <summary>
        /// 試合形式情報
        /// </summary>
        [Dependency]
        public GameInfoGameFormat GameInfoGameFormat { get; set; }

        /// <summary>
        /// 大会情報
        /// </summary>
        [Dependency]
        public TournamentInfo TournamentInfo { get; set; }

        /// <summary>
        /// DI コンテナ
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// タイトル表示文字列
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// テーブルプレフィックス
        /// </summary>
        public string TablePrefix
        {
            get { return tablePrefix; }
            set { SetProperty(ref tablePrefix, value); }
        }

        /// <summary>
        /// 試合結果データ
        /// </summary>
        public IGameResult GameResult
        {
            get { return gameResult; }
            set { SetProperty(ref gameResult, value); }
        }

        /// <summary>
        /// 左側ポイント
        /// </summary>
        public int? LeftPoint
        {
            get { return leftPoint; }
            set
            {
                SetProperty(ref leftPoint, value);
                // Writes straight into GameResult, so GameResult must already be set or this line
                // throws NullReferenceException. The SetProperty call before it raises
                // PropertyChanged, which makes SaveCommand re-query CanExecuteSaveCommand.
                GameResult.Point1Monitoring = value;
            }
        }

        /// <summary>
        /// 右側ポイント
        /// </summary>
        public int? RightPoint
        {
            get { return rightPoint; }
            set
            {
                SetProperty(ref rightPoint, value);
                // Same write-back as LeftPoint, for the second side's point.
                GameResult.Point2Monitoring = value;
            }
        }

        public DialogCloseListener RequestClose { get; }

        /// <summary>
        /// クラス表示
        /// </summary>
        public bool IsClassVisible
        {
            get { return isClassVisible; }
            set { SetProperty(ref isClassVisible, value); }
        }
        #endregion

        #region Command
        private DelegateCommand<string> closeCommand;
        private DelegateCommand saveCommand;
        private DelegateCommand torikeshiCommand;
        private DelegateCommand refreeSelectCommand;
        #endregion
        #region Method
        public UcResultCardFormatItemDetailViewModel()
        {
        }

        /// <summary>
        /// Unity builds the view model through this constructor, the only place Log is set.
        /// </summary>
        [InjectionConstructor]
        public UcResultCardFormatItemDetailViewModel(ILog log)
        {
            Log = log;
        }

        /// <summary>
        /// Unity calls an [InjectionMethod] after construction and after filling the [Dependency]
        /// properties, so BaseSetting is available here but not in the constructors.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            IsClassVisible = BaseSetting.UseClass == UseClassStatus.Use;
        }

        /// <summary>
        /// コマンド:閉じる
        /// </summary>
        public DelegateCommand<string> CloseCommand =>
            closeCommand ?? (closeCommand = new DelegateCommand<string>(ExecuteCloseCommand));

        /// <summary>
        /// コマンド:保存
        /// </summary>
        public DelegateCommand SaveCommand =>
            saveCommand ?? (saveCommand = new DelegateCommand(ExecuteSaveCommand, CanExecuteSaveCommand)
                .ObservesProperty(() => LeftPoint)
                .ObservesProperty(() => RightPoint)
            );

        /// <summary>
        /// コマンド:取消し
        /// </summary>
        public DelegateCommand TorikeshiCommand =>
            torikeshiCommand ?? (torikeshiCommand = new DelegateCommand(ExecuteTorikeshiCommand, CanExecuteTorikeshiCommand)
                .ObservesProperty(() => GameResult));

        /// <summary>
        /// コマンド:主審選択
        /// </summary>
        public DelegateCommand RefreeSelectCommand =>
            refreeSelectCommand ?? (refreeSelectCommand = new DelegateCommand(ExecuteRefreeSelectCommand));

        private void ExecuteCloseCommand(string btnName)
        {
            // 終了時処理
            Log4netExtentions.MethodStart(Log);

            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }
        /// <summary>
        /// Returns only the operation type. The edited points and referee are already on the
        /// GameResult object this dialog received.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            Log4netExtentions.MethodStart(Log);

            // 終了時処理
            var ret = new DialogParameters
            {
                { "MethodType", GameResultMethodType.Update},
            };
            RequestClose.Invoke(ret, ButtonResult.OK);
        }

        /// <summary>
        /// Example: LeftPoint 3 with RightPoint 1 passes, while 2 with 2 fails because equal points
        /// are rejected. A null point, any detail whose BoxData.FreeSpaceOrKiken is true, or
        /// GameResult.HasErrors also fails.
        /// </summary>
        private bool CanExecuteSaveCommand()
        {
            // The buttons ask before OnDialogOpened has set GameResult.
            if (GameResult == null || GameResult.GameResultDtls.Any(x => x.BoxData.FreeSpaceOrKiken))
            {
                return false;
            }

            if (LeftPoint == null || RightPoint == null)
            {
                return false;
            }

            if (LeftPoint == RightPoint)
            {
                return false;
            }

            if (GameResult.HasErrors)
            {
                return false;
            }

            return true;
        }

        private void ExecuteTorikeshiCommand()
        {
            Log4netExtentions.MethodStart(Log);

            // 終了時処理
            var ret = new DialogParameters
            {
                { "MethodType", GameResultMethodType.Torikeshi},
            };
            RequestClose.Invoke(ret, ButtonResult.OK);
        }

        private bool CanExecuteTorikeshiCommand()
        {
            // 次のゲームを参照して、予約結果（Running, PointEntered, Finished, FloorChange）でないこと
            if (GameResult == null) return false;
            // Only the first detail is used, so GameResultDtls must hold at least one entry. Its
            // NextWinGameNo and NextLoseGameNo name the games that TorikeshiCheck examines.
            var boxData = GameResult.GameResultDtls[0].BoxData;
            return GameResultMethod.TorikeshiCheck(GameResult.Kumi, boxData.NextWinGameNo, boxData.NextLoseGameNo);
        }

        private void ExecuteRefreeSelectCommand()
        {
            Log4netExtentions.MethodStart(Log);

            // 選手選択ダイアログを表示
            var parameters = new DialogParameters
            {
                { "Title", $"{AppStatus.AppName}" },
                { "SelectMode", PlayerSelectType.One },
            };

            IDialogResult? ret = null;
            // The dialog is shown modally, so the callback has set ret by the time ShowDialog
            // returns.
            DialogService.ShowDialog("UcPlayerSelect", parameters, r => ret = r);
            Log.Info($"Result : {ret?.Result}");
            // Cancel, or Abort after a load failure in UcPlayerSelect, leaves the referee fields
            // unchanged.
            if (ret == null || ret.Result != ButtonResult.OK)
            {
                return;
            }

            // In One mode, UcPlayerSelect's OK accepts exactly one pick (SelectMax is 1 and at
            // least one is required), so the list holds a single PlayerNo at [0].
            var selectList = ret.Parameters.GetValue<List<int>>("selectPlayers");

            try
            {
                var playerData = PlayerDataMethod.GetPlayerData(selectList[0]);
                // Stored as KanjiSei, a space, then KanjiMei; parts "A" and "B" give "A B".
                GameResult.RefereeName = playerData.KanjiSei + " " + playerData.KanjiMei;
                GameResult.RefereeHomeName = playerData.HomeName;
            }
            catch (Exception)
            {
                // Any failure in the player lookup shows ResultYotei_E001 and keeps this dialog
                // open.
                DialogService.ShowMessageErr(global::TMApp.Properties.Resources.ResultYotei_E001);
                return;
            }
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            // 処理なし
        }

        /// <summary>
        /// Each key is optional, but parameters itself is used without a null check, so it must not
        /// be null.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Log4netExtentions.MethodStart(Log);

            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
                Log.Info("Title : " + Title);
            }

            if (parameters.ContainsKey("TablePrefix"))
            {
                TablePrefix = parameters.GetValue<string>("TablePrefix");
                Log.Info("TablePrefix : " + TablePrefix);
            }

            if (parameters.ContainsKey("GameResult"))
            {
                // GameResult is assigned before the points because their setters write into it.
                // The points are then written back with the same values.
                GameResult = parameters.GetValue<IGameResult>("GameResult");
                LeftPoint = GameResult.Point1Monitoring;
                RightPoint = GameResult.Point2Monitoring;
                Log.Info($"LeftPoint : {LeftPoint}");
                Log.Info($"RightPoint : {RightPoint}");
            }
        }
        #endregion
    }
}
