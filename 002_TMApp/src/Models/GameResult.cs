/*
 * Models one match between two boxes on the game-result screen. It holds the match data, two
 * detail rows resolved from the container, score entry, and Prism commands whose buttons enable or
 * disable from the details' state. Point1Monitoring and Point2Monitoring clamp a typed score,
 * write it into detail 0 or 1, and then check it in PointValidation against that player's rank
 * point or WinPoint; GameEndBtnCommand re-queries after each change. The commands only decide
 * availability: each execution calls an Action property that the owner must assign first.
 * DeepCloneResult builds a copy with freshly resolved details, box data and player data.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using TMApp.Behaviors;
using TMApp.Extentions;

namespace TMApp.Models
{
    public class GameResult : ValidateableBase, IGameResult
    {

        /// <summary>
        /// Kept after construction for DeepCloneResult and its helpers, which resolve new result,
        /// detail, box and player objects from it.
        /// </summary>
        private readonly IContainerProvider container;

        /// <summary>
        /// Exactly two details are added here. Point1Monitoring, Point2Monitoring, Dtl1, Dtl2,
        /// PointValidation, CanExecuteGameEndBtnCommand and PlayerKikenCommand read slots 0 and 1
        /// by index without a bounds check, so the collection must keep at least two entries.
        /// </summary>
        public GameResult(IContainerProvider container)
        {
            this.container = container;
            GameResultDtls.Add(container.Resolve<IGameResultDtl>());
            GameResultDtls.Add(container.Resolve<IGameResultDtl>());
        }

        #region プロパティ
        private int kumi;

        /// <summary>
        /// 組
        /// </summary>
        public int Kumi
        {
            get { return kumi; }
            set { SetProperty(ref kumi, value); }
        }

        private int gameNo;

        /// <summary>
        /// GameNo クラス
        /// </summary>
        public int GameNo
        {
            get { return gameNo; }
            set { SetProperty(ref gameNo, value); }
        }
        private int gameNoDisp;

        /// <summary>
        /// GameNoの入替後の値
        /// </summary>
        public int GameNoDisp
        {
            get { return gameNoDisp; }
            set { SetProperty(ref gameNoDisp, value); }
        }

        private string bracket;

        /// <summary>
        /// Bracket クラス
        /// </summary>
        public string Bracket
        {
            get { return bracket; }
            set { SetProperty(ref bracket, value); }
        }
        private string tableNo;

        /// <summary>
        /// TableNo クラス
        /// </summary>
        public string TableNo
        {
            get { return tableNo; }
            set { SetProperty(ref tableNo, value); }
        }
        private string refereeName;

        /// <summary>
        /// ReferreName クラス
        /// </summary>
        public string RefereeName
        {
            // A null, empty or blank name reads back as null; any other value comes back
            // untrimmed. The setter stores the raw text, so for "  " the field keeps the spaces
            // while this getter, and so DeepCloneResult, sees null.
            get { return (refereeName?.Trim().IsNullOrEmpty() ?? true) == false ? refereeName : null; }
            set { SetProperty(ref refereeName, value); }
        }
        private string refereeHomeName;

        /// <summary>
        /// HomeName クラス
        /// </summary>
        public string RefereeHomeName
        {
            get { return (refereeHomeName?.Trim().IsNullOrEmpty() ?? true) == false ? refereeHomeName : null; }
            set { SetProperty(ref refereeHomeName, value); }
        }

        /// <summary>
        /// The home-name test reads RefereeHomeName, so a whitespace-only home name appends no
        /// brackets.
        /// </summary>
        public string DispRefereeName
        {
            get
            {
                // Concatenating onto a null RefereeName treats it as empty. With no referee name
                // and home name X the result is " 【 X 】"; with neither set the result stays null.
                string ret = RefereeName;
                if (!string.IsNullOrEmpty(RefereeHomeName))
                {
                    ret += " 【 " + RefereeHomeName + " 】";
                }
                return ret;
            }
        }


        private bool standbyCall;

        /// <summary>
        /// StandbyCall クラス
        /// </summary>
        public bool StandbyCall
        {
            get { return standbyCall; }
            set { SetProperty(ref standbyCall, value); }
        }

        private ObservableCollection<IGameResultDtl> gameResultDtls = new ObservableCollection<IGameResultDtl>();
        public ObservableCollection<IGameResultDtl> GameResultDtls
        {
            get { return gameResultDtls; }
            private set { SetProperty(ref gameResultDtls, value); }
        }
        
        /// <summary>
        /// PointEnabled and PointReadOnly are exact complements, computed on each read from both
        /// details' BoxData.FreeSpaceOrKiken. They have no backing field and raise no change
        /// notification of their own.
        /// </summary>
        public bool PointEnabled => GameResultDtls.Any(x => x.BoxData.FreeSpaceOrKiken) == false;

        public bool PointReadOnly => GameResultDtls.Any(x => x.BoxData.FreeSpaceOrKiken);

        private string startDateTime;

        /// <summary>
        /// StartDateTime クラス
        /// </summary>
        public string StartDateTime
        {
            get { return startDateTime; }
            set { SetProperty(ref startDateTime, value); }
        }
        private string endDateTime;

        /// <summary>
        /// EndDateTime クラス
        /// </summary>
        public string EndDateTime
        {
            get { return endDateTime; }
            set { SetProperty(ref endDateTime, value); }
        }
        private GameStatus status;

        /// <summary>
        /// Status クラス
        /// </summary>
        public GameStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }
        private bool classVisibility;

        public bool ClassVisibility
        {
            get { return classVisibility; }
            set { SetProperty(ref classVisibility, value); }
        }

        private int? point1Monitoring;

        [CustomValidation(typeof(GameResult), nameof(PointValidation))]
        public int? Point1Monitoring
        {
            // Reads the detail rather than point1Monitoring, so a point written directly to detail
            // 0, as DeepCloneResult does, shows here without going through the clamp or
            // validation.
            get { return gameResultDtls[0].Point; }
            set {
                // Negative input becomes 0 before it is stored or validated, so PointValidation
                // only sees values of 0 or more; for example, -3 is saved and checked as 0.
                if (value != null && value < 0)
                    value = 0;
                // The detail's point and the validation are set before the backing field, so the
                // change notice lets GameEndBtnCommand, which observes this property, and the getter
                // see the new score.
                gameResultDtls[0].Point = value;
                ValidateProperty(value);
                // SetProperty compares against point1Monitoring, which only this setter writes. A
                // notification fires only when the value differs from the last one entered here,
                // even if the detail changed elsewhere in between.
                SetProperty(ref point1Monitoring, value);
            }
        }
        private int? point2Monitoring;

        [CustomValidation(typeof(GameResult), nameof(PointValidation))]
        public int? Point2Monitoring
        {
            get { return gameResultDtls[1].Point; }
            // Same sequence as Point1Monitoring, but targeting detail 1 and point2Monitoring.
            set {
                if (value != null && value < 0)
                    value = 0;
                gameResultDtls[1].Point = value;
                ValidateProperty(value);
                SetProperty(ref point2Monitoring, value);
            }
        }


        /// <summary>
        /// The box numbers and their points are plain auto-properties with no change notification;
        /// DeepCloneResult copies them as they are.
        /// </summary>
        public int Box1 { get; set; } = 0;

        public int Box2 { get; set; } = 0;

        public int? Box1Point { get; set; } = null;

        public int? Box2Point { get; set; } = null;
        /// <summary>
        /// Shorthands for slots 0 and 1, used in ObservesProperty expressions so that commands
        /// re-query when KikenFlag is reported changed on that detail's BoxData.
        /// </summary>
        private IGameResultDtl Dtl1
        {
            get { return GameResultDtls[0]; }
        }
        private IGameResultDtl Dtl2
        {
            get { return GameResultDtls[1]; }
        }

        /// <summary>
        /// Fallback upper limit in PointValidation when the player's rank point is 0 or missing; a
        /// WinPoint of 0 means no limit at all.
        /// </summary>
        public int WinPoint { get; set; } = 0;
        #endregion

        #region 検証エラー定義
        public ErrorsContainer<string> Errors { get => ErrorsContainer; }
        #endregion

        /// <summary>
        /// 検証処理
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static System.ComponentModel.DataAnnotations.ValidationResult PointValidation(int? value, ValidationContext context)
        {
            // An empty score always passes; CanExecuteGameEndBtnCommand is what keeps the end
            // button off until both scores exist.
            if (value == null)
                return System.ComponentModel.DataAnnotations.ValidationResult.Success;

            // The object being validated supplies the rank points; without an IGameResult instance
            // the check falls through to success at the end.
            var result = context?.ObjectInstance as IGameResult;

            if (result != null)
            {

                // The limit is detail 0's rank point when the validated name is Point1Monitoring,
                // and detail 1's for any other name; a missing rank gives 0.
                int? max = context.DisplayName == nameof(Point1Monitoring) ?
                result.GameResultDtls[0].PlayerData.PlayerLank?.Point ?? 0 :
                result.GameResultDtls[1].PlayerData.PlayerLank?.Point ?? 0;

                // A limit of 0 falls back to WinPoint. With WinPoint 3, a score of 3 passes and 4
                // fails with the 0-to-3 message; with WinPoint also 0, any score passes.
                if (max == 0)
                {
                    if (result.WinPoint != 0)
                    {
                        if (value <= result.WinPoint)
                            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
                        else
                            return new System.ComponentModel.DataAnnotations.ValidationResult($"0から{result.WinPoint}までの数値を入力してください。");
                    }
                    else
                        return System.ComponentModel.DataAnnotations.ValidationResult.Success;

                }
                // With a rank point of 5, scores 0 to 5 pass and 6 fails. The lower bound is not
                // checked here because the setters already clamp negatives to 0.
                if (value <= max)
                    return System.ComponentModel.DataAnnotations.ValidationResult.Success;
                else
                    return new System.ComponentModel.DataAnnotations.ValidationResult($"0から{max}までの数値を入力してください。");
            }
            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }


        #region commands
        /// <summary>
        /// Handlers assigned by the owner. Each Execute method below invokes its Action directly,
        /// so the Action must be set before the matching command runs; PlayerKikenAction receives
        /// the detail slot.
        /// </summary>
        public Action PrintAction { get; set; }
        public Action GameStartAction { get; set; }
        public Action GameStopAction { get; set; }
        public Action GameEndAction { get; set; }
        public Action GameTorikeshiAction { get; set; }
        public Action AutoSpeakAction { get; set; }
        public Action<int> PlayerKikenAction { get; set; }
        public Action RefreeSelectAction { get; set; }
        private DelegateCommand printBtnCommand;
        /// <summary>
        /// Created on first access. Availability follows BtnEnabled and is re-queried when either
        /// detail's KikenFlag changes.
        /// </summary>
        public DelegateCommand PrintBtnCommand =>
            printBtnCommand ?? (printBtnCommand = new DelegateCommand(ExecutePrintBtnCommand, CanPrintBtnCommand)
                .ObservesProperty(() => Dtl1.BoxData.KikenFlag)
                .ObservesProperty(() => Dtl2.BoxData.KikenFlag)
                );
        private void ExecutePrintBtnCommand()
        {
            PrintAction();
        }
        /// <summary>
        /// BtnEnabled returns false while any detail is a regular box that is not withdrawn and
        /// whose PlayerData.PlayerNo equals Consts.PlayerNotSet. For example, a bye in slot 1 with
        /// no player does not block, but an empty regular slot does.
        /// </summary>
        private bool CanPrintBtnCommand()
        {
            return BtnEnabled();
        }
        private DelegateCommand gameStartBtnCommand;
        /// <summary>
        /// Observes only the GameResultDtls property itself. Adding items to the collection or
        /// changing a detail's fields does not re-query it, although CanExecute still follows
        /// BtnEnabled.
        /// </summary>
        public DelegateCommand GameStartBtnCommand =>
            gameStartBtnCommand ?? (gameStartBtnCommand = new DelegateCommand(ExecuteGameStartBtnCommand, CanGameStartBtnCommand)
                .ObservesProperty(() => GameResultDtls)
                );

        private async void ExecuteGameStartBtnCommand()
        {
            GameStartAction();
        }

        private bool CanGameStartBtnCommand()
        {
            return BtnEnabled();
        }

        //種別が個人（登録済み）の場合
        //属性が不戦枠ではない、棄権でもない、選手番号が0でもない
        //この３つが１つでも満たしていない場合はボタンを有効にしない
        private bool BtnEnabled() =>
            GameResultDtls.Any(p => p.BoxData.FreeSpace == FreeSpace.NotFreeSpace && p.BoxData.KikenFlag == default(KikenFlag) && p.PlayerData.PlayerNo == Consts.PlayerNotSet) == false;

        private DelegateCommand gameEndBtnCommand;
        /// <summary>
        /// Re-queried whenever either monitored score raises a change, which the setters do only
        /// after writing the detail and validating.
        /// </summary>
        public DelegateCommand GameEndBtnCommand =>
            gameEndBtnCommand ?? (gameEndBtnCommand = new DelegateCommand(ExecuteGameEndBtnCommand, CanExecuteGameEndBtnCommand)
                .ObservesProperty(() => Point1Monitoring)
                .ObservesProperty(() => Point2Monitoring)
                );

        private async void ExecuteGameEndBtnCommand()
        {
            GameEndAction();
        }

        private bool CanExecuteGameEndBtnCommand()
        {
            // Both scores must be present and different, so 3-3, or 3 against an empty score,
            // keeps the button off. After that, any validation error on either detail or on this
            // object blocks it, such as 6 entered against a rank point of 5.
            if (GameResultDtls[0].Point == null)
                return false;

            if (GameResultDtls[1].Point == null)
                return false;

            if (GameResultDtls[0].Point == GameResultDtls[1].Point)
                return false;

            if (GameResultDtls[0].HasErrors)
                return false;

            if (GameResultDtls[1].HasErrors)
                return false;

            if (HasErrors) 
                return false;

            return true;
        }

        private DelegateCommand gameStopBtnCommand;
        public DelegateCommand GameStopBtnCommand =>
            gameStopBtnCommand ?? (gameStopBtnCommand = new DelegateCommand(ExecuteGameStopBtnCommand, CanExecuteGameStopBtnCommand));

        private void ExecuteGameStopBtnCommand()
        {
            GameStopAction();
        }

        /// <summary>
        /// Always true, as is the check for GameTorikeshiBtnCommand, so both buttons stay enabled.
        /// </summary>
        private bool CanExecuteGameStopBtnCommand()
        {
            return true;
        }


        private DelegateCommand gameTorikeshiBtnCommand;
        public DelegateCommand GameTorikeshiBtnCommand =>
            gameTorikeshiBtnCommand ?? (gameTorikeshiBtnCommand = new DelegateCommand(ExecuteGameTorikeshiBtnCommand, CanExecuteGameTorikeshiBtnCommand));

        private void ExecuteGameTorikeshiBtnCommand()
        {
            GameTorikeshiAction();
        }

        private bool CanExecuteGameTorikeshiBtnCommand()
        {
            return true;
        }

        private DelegateCommand<GetGameType?> autoSpeakCommand;
        /// <summary>
        /// The parameter only affects the table check. The command also re-queries on TableNo and
        /// on either detail's KikenFlag changes.
        /// </summary>
        public DelegateCommand<GetGameType?> AutoSpeakCommand =>
            autoSpeakCommand ?? (autoSpeakCommand = new DelegateCommand<GetGameType?>(ExecuteAutoSpeakCommand, CanExecuteAutoSpeakCommand)
                .ObservesProperty(() => TableNo)
                .ObservesProperty(() => Dtl1.BoxData.KikenFlag)
                .ObservesProperty(() => Dtl2.BoxData.KikenFlag)
                );

        /// <summary>
        /// The parameter is ignored when executing; only availability depends on it.
        /// </summary>
        private void ExecuteAutoSpeakCommand(GetGameType? param)
        {
            AutoSpeakAction();
        }

        /// <summary>
        /// A player whose surname and given name are both empty makes PlayerNameKanji return " ",
        /// which trims to empty and blocks. A null parameter skips the table check because it never
        /// equals Running.
        /// </summary>
        private bool CanExecuteAutoSpeakCommand(GetGameType? param)
        {
            //一人でも棄権者はfalse
            if (GameResultDtls.Any(x => x.BoxData.KikenFlag == KikenFlag.Kiken))
                return false;

            //一人でも不戦勝者はfalse
            if (GameResultDtls.Any(x => x.BoxData.FreeSpace == FreeSpace.FreeSpace))
                return false;

            //一人でも選手未登録者はfalse
            if (GameResultDtls.Any(x => x.PlayerNameKanji.Trim().IsNullOrEmpty()))
                return false;

            //試合予告を行うときにテーブル未設定の場合はfalse
            if (param == GetGameType.Running && TableNo.IsNullOrEmpty())
                return false;

            return true;
        }

        private DelegateCommand<int?> playerKikenCommand;
        public DelegateCommand<int?> PlayerKikenCommand =>
            playerKikenCommand ?? (playerKikenCommand = new DelegateCommand<int?>(ExecutePlayerKikenCommand, CanExecutePlayerKikenCommand));

        /// <summary>
        /// idx must be non-null and be 0 or 1, the detail slot, because both this method and its
        /// availability check index with idx.Value.
        /// </summary>
        private void ExecutePlayerKikenCommand(int? idx)
        {
            PlayerKikenAction(idx.Value);
        }

        /// <summary>
        /// Enabled only for a non-bye box whose BoxData.PlayerNo is set. This reads
        /// BoxData.PlayerNo, whereas BtnEnabled reads PlayerData.PlayerNo.
        /// </summary>
        private bool CanExecutePlayerKikenCommand(int? idx)
        {
            return GameResultDtls[idx.Value].BoxData.FreeSpace != FreeSpace.FreeSpace &&
                GameResultDtls[idx.Value].BoxData.PlayerNo != Consts.PlayerNotSet;
        }

        private DelegateCommand refreeSelectCommand;
        /// <summary>
        /// Created without an availability delegate, so it is always enabled.
        /// </summary>
        public DelegateCommand RefreeSelectCommand =>
            refreeSelectCommand ?? (refreeSelectCommand = new DelegateCommand(ExecuteRefreeSelectCommand));

        private void ExecuteRefreeSelectCommand()
        {
            RefreeSelectAction();
        }
        #endregion

        /// <summary>
        /// Resolves a new IGameResult and copies every value and Action across, so the clone's
        /// commands call the same handlers as this object.
        /// </summary>
        public IGameResult DeepCloneResult()
        {
            var dst = container.Resolve<IGameResult>();

            dst.Kumi = this.Kumi;
            dst.GameNo = this.GameNo;
            dst.GameNoDisp = this.GameNoDisp;
            dst.Bracket = this.Bracket;
            dst.TableNo = this.TableNo;
            dst.RefereeName = this.RefereeName;
            dst.RefereeHomeName = this.RefereeHomeName;
            dst.StandbyCall = this.StandbyCall;
            dst.StartDateTime = this.StartDateTime;
            dst.EndDateTime = this.EndDateTime;
            dst.Status = this.Status;
            dst.ClassVisibility = this.ClassVisibility;
            dst.Box1 = this.Box1;
            dst.Box2 = this.Box2;
            dst.Box1Point = this.Box1Point;
            dst.Box2Point = this.Box2Point;
            dst.WinPoint = this.WinPoint;
            dst.PrintAction = this.PrintAction;
            dst.GameStartAction = this.GameStartAction;
            dst.GameStopAction = this.GameStopAction;
            dst.GameEndAction = this.GameEndAction;
            dst.GameTorikeshiAction = this.GameTorikeshiAction;
            dst.AutoSpeakAction = this.AutoSpeakAction;
            dst.PlayerKikenAction = this.PlayerKikenAction;
            dst.RefreeSelectAction = this.RefreeSelectAction;
            // Any details the resolved result starts with are cleared before the copies are added,
            // so the clone ends with the same number of details as the source.
            dst.GameResultDtls.Clear();
            foreach (var dtl in GameResultDtls)
            {
                var newDtl = container.Resolve<IGameResultDtl>();
                // Point is written straight to the detail, bypassing the clamp and validation of
                // the monitoring setters, and no validation errors are carried over.
                newDtl.Point = dtl.Point;

                // A null BoxData or PlayerData on the source leaves the new detail with whatever
                // the container gave it.
                if (dtl.BoxData != null)
                    newDtl.BoxData = CloneBoxData(dtl.BoxData);

                if (dtl.PlayerData != null)
                    newDtl.PlayerData = ClonePlayerData(dtl.PlayerData);

                dst.GameResultDtls.Add(newDtl);
            }

            return dst;
        }

        /// <summary>
        /// Copies each listed box value, field by field, into a newly resolved IBoxData.
        /// </summary>
        private IBoxData CloneBoxData(IBoxData src)
        {
            IBoxData dst = container.Resolve<IBoxData>();

            dst.BoxNo = src.BoxNo;
            dst.HomeName = src.HomeName;
            dst.HomeNameKana = src.HomeNameKana;
            dst.Kumi = src.Kumi;
            dst.FreeSpace = src.FreeSpace;
            dst.PlayerClass = src.PlayerClass;
            dst.PlayerName = src.PlayerName;
            dst.PlayerKanaName = src.PlayerKanaName;
            dst.PlayerNo = src.PlayerNo;
            dst.Result = src.Result;
            dst.KikenFlag = src.KikenFlag;
            dst.NextWinBoxNo = src.NextWinBoxNo;
            dst.NextLoseBoxNo = src.NextLoseBoxNo;
            dst.NextWinGameNo = src.NextWinGameNo;
            dst.NextLoseGameNo = src.NextLoseGameNo;
            dst.RowNum = src.RowNum;
            dst.MaxRowNum = src.MaxRowNum;
            dst.MoveRowNum = src.MoveRowNum;

            return dst;
        }

        private IPlayerData ClonePlayerData(IPlayerData src)
        {
            IPlayerData dst = container.Resolve<IPlayerData>();

            dst.HomeName = src.HomeName;
            dst.HomeNameKana = src.HomeNameKana;
            dst.KanaMei = src.KanaMei;
            dst.KanaSei = src.KanaSei;
            dst.KanjiMei = src.KanjiMei;
            dst.KanjiSei = src.KanjiSei;
            dst.Kumi = src.Kumi;
            dst.KumiOfNumber = src.KumiOfNumber;
            dst.LoseCount = src.LoseCount;
            dst.PlayerClass = src.PlayerClass;
            dst.PlayerLank = src.PlayerLank;
            dst.PlayerNo = src.PlayerNo;
            dst.WinFlag = src.WinFlag;
            dst.Playoff = src.Playoff;
            dst.BoxSetOK = src.BoxSetOK;
            dst.PlayerSelect = src.PlayerSelect;
            dst.MaxKumiNumber = src.MaxKumiNumber;
            dst.MaxKumiOfNumber = src.MaxKumiOfNumber;
            dst.UseClass = src.UseClass;

            return dst;
        }
    }

}
