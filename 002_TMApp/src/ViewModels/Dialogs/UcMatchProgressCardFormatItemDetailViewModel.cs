/*
 * Drives a dialog showing one game result of the match card, letting the user toggle a player's
 * withdrawal flag and pick one of the result's actions. When the "GameResult" parameter arrives,
 * the six action delegates on that result are swapped for wrappers. Calling any wrapper restores
 * all six originals and closes the dialog with OK, the speech and referee settings, and the chosen
 * original action under "SelectAction", so the caller runs it after the dialog is gone. The close
 * command and OnDialogClosed also put the originals back, and the withdrawal toggle saves the
 * changed box at once through BoxDataMethod.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Windows;
using log4net;
using TMApp.ViewModels.Dialogs;
using TMApp.Models;
using Unity;
using TMApp.Extentions;
using TMApp.Properties;

#pragma warning disable CS8618
#pragma warning disable CS8625

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// 対戦表詳細制御用ダイアログ
    /// </summary>
    /// <remarks>
    /// IDialogAwareを実装している事で
    /// Prism.Dialogサービスから呼び出し可能なダイアログのViewModelになります
    /// </remarks>
    internal class UcMatchProgressCardFormatItemDetailViewModel : BindableBase, IDialogAware
    {


        #region Constracter


        /// <summary>
        /// Log, DialogService, AppStatus and BoxDataMethod are filled by Unity property injection
        /// after construction, so they are not available to a constructor.
        /// </summary>
        [Dependency]
        public ILog Log { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public IAppStatus AppStatus { get; set; }

        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; }


        #endregion

        #region Properties

        private string title;
        public string Title
        {
            get { return title; }
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// The result being shown; OnDialogOpened sets it, and RestoreAction, the wrappers and both
        /// withdrawal methods read it, so it must be set before any of them run.
        /// </summary>
        private IGameResult selectGameResult;
        public IGameResult SelectGameResult
        {
            get { return selectGameResult; }
            set => SetProperty(ref selectGameResult, value);
        }

        private string tablePrefix;
        public string TablePrefix
        {
            get { return tablePrefix; }
            set => SetProperty(ref tablePrefix, value);
        }

        private GetGameType gameType;
        public GetGameType GameType
        {
            get { return gameType; }
            set => SetProperty(ref gameType, value);
        }

        private bool speakOnFlag;
        public bool SpeakOnFlag
        {
            get { return speakOnFlag; }
            set => SetProperty(ref speakOnFlag, value);
        }

        private ObservableCollection<string> speakPatternNames;
        public ObservableCollection<string> SpeakPatternNames
        {
            get { return speakPatternNames; }
            set => SetProperty(ref speakPatternNames, value);
        }


        /// <summary>
        /// Read from the parameters on open and returned on close, so a change made through binding
        /// while the dialog is open reaches the caller.
        /// </summary>
        private int speakPatternNamesIndex;
        public int SpeakPatternNamesIndex
        {
            get { return speakPatternNamesIndex; }
            set => SetProperty(ref speakPatternNamesIndex, value);
        }

        /// <summary>
        /// AutoSetReferee is returned only by the action wrappers, through DefaultReturnParameters.
        /// </summary>
        private bool autoSetReferee;
        public bool AutoSetReferee
        {
            get { return autoSetReferee; }
            set => SetProperty(ref autoSetReferee, value);
        }

        #endregion

        #region Commands

        public DialogCloseListener RequestClose { get; }


        #region CloseCommand 設定ダイアログを閉じるコマンド
        DelegateCommand<string> closeCommand;

        /// <summary>
        /// この設定ダイアログを閉じるコマンドを取得します。
        /// </summary>
        public DelegateCommand<string> CloseCommand =>
            closeCommand ?? (closeCommand = new DelegateCommand<string>(ExecuteCloseCommand));

        /// <summary>
        /// 設定ダイアログを閉じ、設定値を戻します。
        /// </summary>
        /// <param name="btnName">各ボタン名</param>
        void ExecuteCloseCommand(string btnName)
        {

            Log.MethodStart();

            // The originals go back before closing so the result no longer routes its actions into
            // this dialog.
            RestoreAction();

            // Unlike the action wrappers, this return holds no AutoSetReferee and no SelectAction,
            // so the caller gets only the two speech values; the button name passed in is not
            // read.
            DialogParameters dialogReturn = new()
            {
                { "SpeakOnFlag", SpeakOnFlag },
                { "SpeakPatternNamesIndex", SpeakPatternNamesIndex }
            };

            RequestClose.Invoke(dialogReturn, ButtonResult.OK);
        }
        #endregion

        #region PlayerKikenCommand 棄権処理ワークフラグを切り替えるコマンド
        DelegateCommand<int?> playerKikenCommand;

        public DelegateCommand<int?> PlayerKikenCommand =>
            playerKikenCommand ?? (playerKikenCommand = new DelegateCommand<int?>(ExecutePlayerKikenCommand, CanExecutePlayerKikenCommand));

        /// <summary>
        /// Toggles the withdrawal flag of the box at index idx in the result's details: Normal
        /// becomes Kiken and also clears StandbyCall, while any other flag becomes Normal; the box
        /// is then saved.
        /// </summary>
        void ExecutePlayerKikenCommand(int? idx)
        {           

            try
            {
                this.Log.Info("棄権コマンド　実行");

                var boxData = SelectGameResult.GameResultDtls[idx.Value].BoxData;
                if (boxData.KikenFlag == KikenFlag.Normal)
                {
                    boxData.KikenFlag = KikenFlag.Kiken;
                    SelectGameResult.StandbyCall = false;
                }
                else
                {
                    boxData.KikenFlag = KikenFlag.Normal;
                }
                // Saving happens right after each toggle; if it throws SQLiteException, the catch
                // below logs it and shows an error message with AppStatus.AppName, and the flag
                // changed above stays changed in memory.
                BoxDataMethod.SaveValue(boxData);
            }
            catch (SQLiteException)
            {
                // SQLite関係のエラー
                Log.Error(Properties.Resources.ResultYotei_E002);
                DialogService.ShowMessageErr(Properties.Resources.ResultYotei_E002, AppStatus.AppName);
            }

        }

        /// <summary>
        /// Enabled only for a box that is not a free space and has a player assigned; a free-space
        /// box, or one whose PlayerNo equals Consts.PlayerNotSet, disables the button.
        /// </summary>
        bool CanExecutePlayerKikenCommand(int? idx)
        {
            return SelectGameResult.GameResultDtls[idx.Value].BoxData.FreeSpace != FreeSpace.FreeSpace &&
                   SelectGameResult.GameResultDtls[idx.Value].BoxData.PlayerNo != Consts.PlayerNotSet;
        }
        #endregion

        #endregion

        public bool CanCloseDialog() => true;

        /// <summary>
        /// If a wrapper or the close command has already restored, restoring again writes the same
        /// saved delegates, so this second restore leaves the originals in place.
        /// </summary>
        public void OnDialogClosed()
        {
            // A close by the window's close button runs no wrapper, so the originals go back here.
            RestoreAction();
        }

        /// <summary>
        /// Each key is optional; a missing key leaves the matching property at its previous or
        /// default value.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {

            Log.MethodStart();


            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
            };

            // The actions are wrapped as soon as the result arrives, so every action call while
            // the dialog is open routes through this dialog.
            if (parameters.ContainsKey("GameResult"))
            {
                SelectGameResult = parameters.GetValue<IGameResult>("GameResult");
                ChangeAction();
            };

            if (parameters.ContainsKey("TablePrefix"))
            {
                TablePrefix = parameters.GetValue<string>("TablePrefix");
                Log.Info("TablePrefix : " + TablePrefix);
            }

            if (parameters.ContainsKey("GameType"))
            {
                GameType = parameters.GetValue<GetGameType>("GameType");
                Log.Info($"GameType : {GameType}");
            }

            if (parameters.ContainsKey("SpeakOnFlag"))
            {
                SpeakOnFlag = parameters.GetValue<bool>("SpeakOnFlag");
                Log.Info($"SpeakOnFlag : {SpeakOnFlag}");
            }

            if (parameters.ContainsKey("SpeakPatternNames"))
            {
                SpeakPatternNames = parameters.GetValue<ObservableCollection<string>>("SpeakPatternNames");
                Log.Info($"SpeakPatternNames : {SpeakPatternNames}");
            }

            if (parameters.ContainsKey("SpeakPatternNamesIndex"))
            {
                SpeakPatternNamesIndex = parameters.GetValue<int>("SpeakPatternNamesIndex");
                Log.Info($"SpeakPatternNamesIndex : {SpeakPatternNamesIndex}");
            }

            if (parameters.ContainsKey("AutoSetReferee"))
            {
                AutoSetReferee = parameters.GetValue<bool>("AutoSetReferee");
                Log.Info($"AutoSetReferee : {AutoSetReferee}");
            }
        }

        /// <summary>
        /// Hold the original delegates from ChangeAction until RestoreAction writes them back; they
        /// stay null if no game result was ever passed in.
        /// </summary>
        System.Action savePrintAction;
        System.Action saveGameStartAction;
        System.Action saveGameEndAction;
        System.Action saveGameStopAction;
        System.Action saveGameTorikeshiAction;
        System.Action saveAutoSpeakAction;

        /// <summary>
        /// Each block first saves the current delegate and then installs a wrapper; the save must
        /// come first, or the wrapper itself would be saved and later restored.
        /// </summary>
        private void ChangeAction()
        {


            savePrintAction = SelectGameResult.PrintAction;
            SelectGameResult.PrintAction = () =>
            {
                // Restore runs before PrintAction is read, so the delegate added under
                // "SelectAction" is the saved original and not this wrapper; printing from the
                // dialog therefore hands back the original print action for the caller to invoke.
                RestoreAction();
                DialogParameters dialogReturn = DefaultReturnParameters();
                dialogReturn.Add("SelectAction", SelectGameResult.PrintAction);
                RequestClose.Invoke(dialogReturn, ButtonResult.OK);
            };

            saveGameStartAction = SelectGameResult.GameStartAction;
            SelectGameResult.GameStartAction = () =>
            {
                // Same pattern as the print wrapper: the restore makes the returned delegate the
                // original start action.
                RestoreAction();
                DialogParameters dialogReturn = DefaultReturnParameters();
                dialogReturn.Add("SelectAction", SelectGameResult.GameStartAction);
                RequestClose.Invoke(dialogReturn, ButtonResult.OK);
            };

            saveGameEndAction = SelectGameResult.GameEndAction;
            SelectGameResult.GameEndAction = () =>
            {
                RestoreAction();
                DialogParameters dialogReturn = DefaultReturnParameters();
                dialogReturn.Add("SelectAction", SelectGameResult.GameEndAction);
                RequestClose.Invoke(dialogReturn, ButtonResult.OK);
            };

            
            saveGameStopAction = SelectGameResult.GameStopAction;
            SelectGameResult.GameStopAction = () =>
            {
                RestoreAction();
                DialogParameters dialogReturn = DefaultReturnParameters();
                dialogReturn.Add("SelectAction", SelectGameResult.GameStopAction);
                RequestClose.Invoke(dialogReturn, ButtonResult.OK);
            };

            saveGameTorikeshiAction = SelectGameResult.GameTorikeshiAction;
            SelectGameResult.GameTorikeshiAction = () =>
            {
                RestoreAction();
                DialogParameters dialogReturn = DefaultReturnParameters();
                dialogReturn.Add("SelectAction", SelectGameResult.GameTorikeshiAction);
                RequestClose.Invoke(dialogReturn, ButtonResult.OK);
            };

            saveAutoSpeakAction = SelectGameResult.AutoSpeakAction;
            // The automatic speech action is wrapped too, so choosing it also closes the dialog
            // and hands back the original.
            SelectGameResult.AutoSpeakAction = () =>
            {
                RestoreAction();
                DialogParameters dialogReturn = DefaultReturnParameters();
                dialogReturn.Add("SelectAction", SelectGameResult.AutoSpeakAction);
                RequestClose.Invoke(dialogReturn, ButtonResult.OK);
            };
        }

        /// <summary>
        /// Writes back all six saved delegates together; it needs ChangeAction to have run for the
        /// same SelectGameResult, since it uses whatever the save fields hold.
        /// </summary>
        private void RestoreAction()
        {
            SelectGameResult.PrintAction = savePrintAction;
            SelectGameResult.GameStartAction = saveGameStartAction;
            SelectGameResult.GameEndAction = saveGameEndAction;
            SelectGameResult.GameStopAction = saveGameStopAction;
            SelectGameResult.GameTorikeshiAction = saveGameTorikeshiAction;
            SelectGameResult.AutoSpeakAction = saveAutoSpeakAction;

        }

        /// <summary>
        /// Shared base of every wrapper's return: both speech values plus AutoSetReferee, each read
        /// at the moment the action is chosen.
        /// </summary>
        private DialogParameters DefaultReturnParameters()
        {
           
            return new()
            {
                { "SpeakOnFlag", SpeakOnFlag },
                { "AutoSetReferee", AutoSetReferee },
                { "SpeakPatternNamesIndex", SpeakPatternNamesIndex }
            };
        }
    }
}
