/*
 * Drives a WPF screen that shows match cards in two lists, a Run list and a Yotei list, both
 * rebuilt from the database by GameResultMethod.GetGameResult, which receives this view model's
 * command methods as per-card callbacks. Opening a card stores it in actionTargetCard and shows a
 * detail dialog. The callbacks that start, end, stop, print, toggle Kiken, call standby or pick a
 * referee all act on that stored card, and the start, end and stop paths then save it and reload
 * the lists. Announcements are built from local voice settings and sent to a local gRPC speech
 * service. Initialize has to run after injection so that both lists and the pattern names exist
 * before any command fires.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;

using Grpc.Core;

using log4net;
using GongSolutions.Wpf.DragDrop;

using Prism.Commands;
using Prism.Common;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;

using SpeakCtrl.Methods;
using SpeakCtrl.Models;

using TMApp.Extentions;
using TMApp.Models;
using TMApp.Models.Print;

using Unity;

using static SpeakCtrlRpcService.SpeakCtrlRpc;

namespace TMApp.ViewModels
{
  /// <summary>
  /// With KeepAlive false, Prism removes the view from its region when navigating away, so each
  /// navigation gets a new instance of this view model and its state starts over.
  /// </summary>
  [RegionMemberLifetime(KeepAlive = false)]
  internal class UcMatchProgressCardFormatListViewModel : BindableBase
  {
    #region プロパティ

    /// <summary>
    /// アプリケーションマネージャー
    /// </summary>
    [Dependency]
    public IAppStatus AppStatus { get; set; }

    /// <summary>
    /// 基本設定クラス
    /// </summary>
    [Dependency]
    public IBaseSetting BaseSetting { get; set; }

    /// <summary>
    /// ＴＭシステム共通設定クラス
    /// </summary>
    [Dependency]
    public AppSettings AppSettings { get; set; }

    /// <summary>
    /// This property has no [Dependency] attribute, so it is not property-injected; the ILog
    /// constructor marked [InjectionConstructor] assigns it.
    /// </summary>
    public ILog Log { get; set; }

    /// <summary>
    /// 試合結果から各クラスへ変換クラス
    /// </summary>
    [Dependency]
    public IGameResultMethod GameResultMethod { get; set; }

    /// <summary>
    /// 箱データ検索
    /// </summary>
    [Dependency]
    public IBoxDataMethod BoxDataMethod { get; set; }

    /// <summary>
    /// プレイヤーデータ検索
    /// </summary>
    [Dependency]
    public IPlayerDataMethod PlayerDataMethod { get; set; }

    /// <summary>
    /// ダイアログ表示サービス
    /// </summary>
    [Dependency]
    public IDialogService DialogService { get; set; }

    /// <summary>
    /// 共通コンテナ
    /// </summary>
    [Dependency]
    public IContainerProvider Container { get; set; }


    /// <summary>
    /// カード印刷
    /// </summary>
    [Dependency]
    public ICardPrint CardPrint { get; set; }

    /// <summary>
    /// 音声読み上げコントロールサービス
    /// </summary>
    [Dependency]
    public ISpeakCtrlSync SpeakCtrlSync { get; set; }
    /// <summary>
    /// Supplies the pattern names and the per-pattern voice settings, both read from
    /// Consts.LocalAppDirPath().
    /// </summary>
    [Dependency]
    public ISpeakCtrlSettingsMethod SpeakCtrlSettingsMethod { get; set; }


    #endregion プロパティ
    #region バインド対象プロパティ
    /// <summary>
    /// Besides raising change notification, every set writes the value into AppSettings and saves
    /// the settings, even when the value is unchanged. Initialize and the detail-dialog result both
    /// go through this setter.
    /// </summary>
    public bool SpeakOnFlag
    {
      get { return speakOnFlag; }
      set
      {
        SetProperty(ref speakOnFlag, value);

        // 音声自動読み上げ設定を保存
        AppSettings.SpeakInfo.SpeakOnFlag = value;
        // This saves the whole AppSettings object, so any pending change such as PatternNamesIndex
        // (written but not saved in its own setter) is persisted here as well.
        Consts.SaveAppSettings(Log, AppSettings);
      }
    }

    /// <summary>
    /// Holds "TNo" only until Initialize replaces it with BaseSetting.TablePrefix.
    /// </summary>
    private string _tablePrefix = "TNo";
    public string TablePrefix
    {
      get { return _tablePrefix; }
      set { SetProperty(ref _tablePrefix, value); }
    }

    private bool _classVisibility;
    /// <summary>
    /// True only when BaseSetting.UseClass equals UseClassStatus.Use; set once in Initialize.
    /// </summary>
    public bool ClassVisibility
    {
      get { return _classVisibility; }
      set { SetProperty(ref _classVisibility, value); }
    }



    /// <summary>
    /// 画面抬頭
    /// </summary>
    public string Title
    {
      get { return title; }
      set { SetProperty(ref title, value); }
    }
    /// <summary>
    /// 実施中リストリスト
    /// </summary>
    public ObservableCollection<IGameResult> GameResultRun
    {
      get { return gameResultRun; }
      private set
      {
        SetProperty(ref gameResultRun, value);
      }
    }

    /// <summary>
    /// 予定リストリスト
    /// </summary>
    public ObservableCollection<IGameResult> GameResultYotei
    {
      get { return gameResultYotei; }
      private set
      {
        SetProperty(ref gameResultYotei, value);
      }
    }

    /// <summary>
    /// 実施中リスト表示対象データ
    /// </summary>
    public IGameResult SelectGameResult
    {
      get { return selectGameResult; }
      set
      {
        // The two selections are kept mutually exclusive: a non-null value here clears
        // SelectGameYotei. Clearing it passes null, so that setter does not clear this one back.
        // The detail dialog reads SelectGameResult == null to choose its game type, so this rule
        // matters.
        if (SetProperty(ref selectGameResult, value))
        {
          if (value != null)
          {
            SelectGameYotei = null;
          }
        }
      }
    }

    /// <summary>
    /// 予定リスト表示対象データ
    /// </summary>
    public IGameResult SelectGameYotei
    {
      get { return selectGameYotei; }
      set
      {
        // Mirror of SelectGameResult: choosing a Yotei card clears the Run selection.
        if (SetProperty(ref selectGameYotei, value))
        {
          if (value != null)
          {
            SelectGameResult = null;
          }
        }
      }
    }

    /// <summary>
    /// 予定リスト表示件数
    /// </summary>
    public int YoteiGameCount
    {
      get { return yoteiGameCount; }
      set
      {
        SetProperty(ref yoteiGameCount, value);
      }
    }

    /// <summary>
    /// 音声ガイド選択リスト
    /// </summary>
    public ObservableCollection<string> SpeakPatternNames
    {
      get { return speakPatternNames; }
      set
      {
        SetProperty(ref speakPatternNames, value);
      }
    }
    /// <summary>
    /// 音声ガイド名称選択肢インデック
    /// </summary>
    public int SpeakPatternNamesIndex
    {
      get { return speakPatternNamesIndex; }
      set
      {
        // The index is copied into AppSettings before the field is set, but it is not saved here;
        // it is persisted only when SpeakOnFlag's setter next saves the settings.
        AppSettings.SpeakInfo.PatternNamesIndex = value;
        SetProperty(ref speakPatternNamesIndex, value);
      }
    }

    /// <summary>
    /// 試合番号検索
    /// </summary>
    public string SearchMatchNumber
    {
      get { return searchMatchNumber; }
      set { SetProperty(ref searchMatchNumber, value); }
    }

    /// <summary>
    /// 審判自動設定
    /// </summary>
    public bool AutoSetReferee
    {
      get { return autoSetReferee; }
      set
      {
        // Mirrors the value into the shared AppStatus. Initialize never sets this property, so a
        // new instance starts with false until the detail dialog returns a value.
        SetProperty(ref autoSetReferee, value);
        AppStatus.AutoSetReferee = value;
      }
    }

    /// <summary>
    /// 試合カード行情報保存
    /// </summary>
    public DelegateCommand<IGameResult> SaveGameResultCommand =>
      saveGameResultCommand ?? (saveGameResultCommand = new DelegateCommand<IGameResult>(ExecuteSaveGameResultCommand));

    /// <summary>
    /// 試合終了
    /// </summary>
    private async void GameEndCommand()
    {
      // Acts on actionTargetCard, the card last opened in the detail dialog. The order is: mark it
      // GameEnd with a current-culture timestamp, save it, optionally assign a referee, drop it
      // from the Run list, then rebuild the Yotei list. Only SQLiteException is handled here.
      try
      {
        Log.Info("試合終了コマンド　実行");
        actionTargetCard.Status = GameStatus.GameEnd;
        actionTargetCard.EndDateTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
        GameResultMethod.SaveValue(actionTargetCard);

        // AutoSetReferee runs against the current Yotei collection before the reload below
        // replaces that collection.
        if (AutoSetReferee)
        {
          await AutoSetRefereeRtn();
        }
        GameResultRun.Remove(actionTargetCard);
        GameResultYotei = await GetGameResultYotei();
      }
      catch (SQLiteException ex)
      {
        Log.Error("試合終了コマンド　異常発生");
        Log.Error(ex);

        DialogService.ShowMessageErr("試合終了処理で異常が発生しました。");
      }
    }

    /// <summary>
    /// 審判自動設定判定処理
    /// </summary>
    /// <returns>結果</returns>
    private async Task AutoSetRefereeRtn()
    {
      // The method contains no await, so its body runs to completion synchronously before
      // GameEndCommand continues.
      Log.MethodStart("AutoSetRefereeRtn");

      GameResultMethod.AutoSetReferee(actionTargetCard, GameResultYotei);
    }

    /// <summary>
    /// 試合中断
    /// </summary>
    private async void GameStopCommand()
    {
      try
      {
        // Any answer other than OK leaves the card untouched.
        var ret = DialogService.ShowMessageQuestion(Properties.Resources.ResultRunning_Q001, AppStatus.AppName);
        if (ret.Result != ButtonResult.OK) { return; }

        Log.Info("試合中断コマンド　実行");

        // Stopping returns the card to NotStart and clears the start time, both monitoring points
        // and the standby call, so it no longer belongs in the Run list. It is removed there and
        // the Yotei list is rebuilt from the saved data.
        actionTargetCard.StartDateTime = null;
        actionTargetCard.Status = GameStatus.NotStart;
        actionTargetCard.Point1Monitoring = null;
        actionTargetCard.Point2Monitoring = null;
        actionTargetCard.StandbyCall = false;
        GameResultMethod.SaveValue(actionTargetCard);

        GameResultRun.Remove(actionTargetCard);
        GameResultYotei = await GetGameResultYotei();
      }
      catch (SQLiteException ex)
      {
        Log.Error("試合中断コマンド　異常発生");
        Log.Error(ex);

        DialogService.ShowMessageErr(Properties.Resources.ResultRunning_E002);
      }
    }

    /// <summary>
    /// 呼び出し案内音声
    /// </summary>
    [SupportedOSPlatform("windows")]
    private void SpeakStandbyCall()
    {
      // The StandbyCall flag is toggled and saved before the speech checks, so the flag changes
      // even when speech is off or the announcement is skipped.
      Log.MethodStart("SpeakStandbyCall");
      // 控所呼び出し状態を切り替え
      actionTargetCard.StandbyCall = !actionTargetCard.StandbyCall;
      GameResultMethod.SaveValue(actionTargetCard);

      if (!AppSettings.SpeakInfo.SpeakOnFlag) { return; }
      // Speech is sent only when the toggle turned the call on. The check below then skips it if
      // any real slot (not a free space and not Kiken) still has PlayerNo equal to
      // Consts.PlayerNotSet. For example, a card whose other side is a free space is judged on the
      // one real slot alone.
      if (!actionTargetCard.StandbyCall) { return; }

      // 両者控えで無い場合は呼び出しを行わない
      if (actionTargetCard.GameResultDtls.Any(p =>
        p.BoxData.FreeSpace == FreeSpace.NotFreeSpace &&
        p.BoxData.KikenFlag == KikenFlag.Normal &&
        p.PlayerData.PlayerNo == Consts.PlayerNotSet))
      {
        return;
      }

      // Started without await, so this method returns while the announcement request may still be
      // in flight.
      SpeakStart(SpeakType.StandBy, actionTargetCard);
    }

    /// <summary>
    /// 案内の読み上げ
    /// </summary>
    [SupportedOSPlatform("windows")]
    private async Task SpeakStart(SpeakType speakType, IGameResult selectResult)
    {
      // Chooses the StandBy or GameStart wording for the current pattern index, fills a SpeakItem
      // and sends it through one gRPC call. Any failed check shows a message and returns before
      // anything is sent.
      Log.MethodStart("SpeakStart");
      var speaksetting = SpeakCtrlSettingsMethod.GetVoiceInfo(Consts.LocalAppDirPath(),
        SpeakPatternNamesIndex,
        speakType == SpeakType.StandBy ?
        SpeakWordType.StandBy :
        SpeakWordType.GameStart);

      // VoiceType is converted by numeric cast, so the local settings enum and the RPC VoiceType
      // enum must keep matching values. A null TableNo becomes "" for Place.
      var item = new SpeakCtrlRpcService.SpeakItem
      {
        SpeakType = (speakType == SpeakType.StandBy ?
             SpeakCtrlRpcService.SpeakType.StandBy : SpeakCtrlRpcService.SpeakType.GameStart),
        GameNo = selectResult.GameNoDisp,
        Place = selectResult.TableNo ?? "",
        PlaceName = BaseSetting.PlaceName,
        Wording = speaksetting.TextFormat,
        VoiceType = (SpeakCtrlRpcService.VoiceType)speaksetting.VoiceType,
        VoiceSpeakerIdx = speaksetting.VoiceVoxSpeakerIdx,
        VoiceSpeakerStyleIdx = speaksetting.VoiceVoxSpeakerStyleIdx
      };
      // Only the game-start announcement needs a place. A standby call with an empty Place is
      // still sent.
      if (speakType == SpeakType.GameStart && string.IsNullOrEmpty(item.Place))
      {
        // 試合開始案内時は場内番号が空白はエラー
        DialogService.ShowMessageExclamation(Properties.Resources.AutoSpeakNullPlaceError.Format(BaseSetting.TablePrefix));
        return;
      }
      if (string.IsNullOrEmpty(item.Wording))
      {
        // 案内文でエラー
        DialogService.ShowMessageExclamation(Properties.Resources.UnplayableSpeakCtrl);
        return;
      }
      // Exactly the first two detail rows are read, so a card needs at least two GameResultDtls.
      // Each team name uses HomeNameKana and falls back to HomeName when the kana is empty. A
      // missing KanaSei aborts the whole call, but an empty KanaMei does not.
      for (int i = 0; i < 2; i++)
      {
        item.TeamName.Add(selectResult.GameResultDtls[i].PlayerData.HomeNameKana.IsNullOrEmpty() ?
          selectResult.GameResultDtls[i].PlayerData.HomeName :
          selectResult.GameResultDtls[i].PlayerData.HomeNameKana);
        item.LastName.Add(selectResult.GameResultDtls[i].PlayerData.KanaSei);
        if (item.LastName[i].IsNullOrEmpty())
        {
          DialogService.ShowMessageErr(Properties.Resources.AutoSpeakNullNameError);
          return;
        }
        item.FirstName.Add(selectResult.GameResultDtls[i].PlayerData.KanaMei);
      }
      Channel channel = null;
      try
      {
        // A new channel to the local voice service on port 55001 is created on every announcement
        // and shut down in finally. Only RpcException is caught, so other failures surface
        // through the unawaited task.
        channel = new Channel("127.0.0.1", SpeakCtrlRpc.Models.Consts.ServicePortNo, ChannelCredentials.Insecure);
        var client = new SpeakCtrlRpcService.SpeakCtrlRpc.SpeakCtrlRpcClient(channel);
        // サーバー呼出し
        var rtn = await client.AddSpeakAsync(item);
        // Only the return code is logged; its value does not change what happens next.
        Log.Info($"SpeakCtrlRpcService AddSpeak Call rtn : {rtn.ReturnCode}");
      }
      catch (RpcException ex)
      {
        Log.Error(ex);
        DialogService.ShowMessageErr(Properties.Resources.AutoSpeakError);
      }
      finally
      {
        // The channel is shut down whether the call succeeded, threw RpcException, or threw
        // anything else.
        if (channel != null) { await channel.ShutdownAsync(); }
      }
    }

    /// <summary>
    /// 試合プリント
    /// </summary>
    private void PrintCommand()
    {
      // The printer receives the result of actionTargetCard.CopyData(Container), not the live card
      // object.
      try
      {
        Log.Info("印刷ボタン　コマンド実行");
        CardPrint.CardPrintStart(actionTargetCard.CopyData(Container));
      }
      catch (SQLiteException ex)
      {
        // The logged and shown messages depend on AppStatus.PrintPreview, so a failing preview and
        // a failing print are reported differently.
        if (AppStatus.PrintPreview)
        {
          Log.Error(Properties.Resources.ResultYotei_PreviewError_001);
          DialogService.ShowMessageErr(Properties.Resources.ResultYotei_PreviewError_002);
        }
        else
        {
          Log.Error(Properties.Resources.ResultYotei_PreviewError_003);
          DialogService.ShowMessageErr(Properties.Resources.ResultYotei_PreviewError_004);
        }
        Log.Error(ex);
      }
    }

    /// <summary>
    /// 試合開始時音声読み上げ
    /// </summary>
    private async void GameStartSpeakCommand()
    {
      // Wired as the Run-list callback in the slot where the Yotei list gets SpeakStandbyCall, so
      // Run cards can replay the start announcement. The call is not awaited.
      Log.MethodStart("GameStartSpeakCommand");

      SpeakStart(SpeakType.GameStart, actionTargetCard);
    }

    /// <summary>
    /// 試合開始
    /// </summary>
    private async void GameStartCommand()
    {
      try
      {
        Log.Info("試合開始ボタン　コマンド実行");

        // Normal start applies only when no side is a free space or Kiken. Otherwise the game is
        // ended at once by default, and isGameYotei marks that path.
        bool isGameYotei = false;
        if (!actionTargetCard.GameResultDtls.Any(g =>
              g.BoxData.FreeSpace == FreeSpace.FreeSpace ||
              g.BoxData.KikenFlag == KikenFlag.Kiken))
        {
          if (AppSettings.SpeakInfo.SpeakOnFlag)
          {
            if (actionTargetCard.TableNo.IsNullOrEmpty())
            {
              // Only Cancel aborts, and it does so before any status change. Any other answer
              // starts the game without an announcement.
              if (DialogService.ShowMessageQuestion(Properties.Resources.AutoSpeakNullPlaceQuestion.Format(BaseSetting.TablePrefix)).Result == ButtonResult.Cancel)
              {
                return;
              }
            }
            else
            {
              // The announcement is fired without await before the status is changed and saved.
              SpeakStart(SpeakType.GameStart, actionTargetCard);
            }
          }
          // 通常試合開始時
          actionTargetCard.Status = GameStatus.GameStart;
          actionTargetCard.StartDateTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
        }
        else
        {
          // 控、棄権時
          actionTargetCard.Status = GameStatus.GameEnd;
          foreach (var item in actionTargetCard.GameResultDtls)
          {
            if (item.BoxData.FreeSpace == FreeSpace.NotFreeSpace &&
                item.BoxData.KikenFlag == KikenFlag.Normal)
            {
              // The winner by default gets its rank's point value when classes are used, and a
              // flat 1 when classes are unused. Free spaces and withdrawn sides get 0.
              item.Point = BaseSetting.UseClass == UseClassStatus.Use ? item.PlayerData.PlayerLank.Point : 1;
            }
            else
            {
              item.Point = 0;
            }
          }
          isGameYotei = true;
        }
        // Both branches save the card before either list is refreshed.
        GameResultMethod.SaveValue(actionTargetCard);

        if (isGameYotei)
        {
          var cnt = 0;
          // Reloading the upcoming list is tried up to four times: the catch rethrows once cnt
          // passes 3. ConfigureAwait(true) keeps the assignment, the retries and the error dialog
          // on the UI thread.
          while (true)
          {
            try
            {
              cnt++;
              // With the card now GameEnd, rebuilding the Yotei list from stored data lets the
              // list reflect the default result.
              GameResultYotei = await GetGameResultYotei().ConfigureAwait(true);
              break;
            }
            catch (Exception)
            {
              Log.Error($"GetGameResult Error Run Count {cnt}");
              if (cnt > 3)
              {
                throw;
              }
            }
          }
        }
        else
        {
          // A normally started card leaves the Yotei list in memory, the Run list is rebuilt, and
          // YoteiGameCount is recounted from the trimmed collection without a Yotei reload.
          GameResultYotei.Remove(actionTargetCard);
          await GetGameResultRun();
          YoteiGameCount = GameResultYotei.Count;
        }
      }
      catch (Exception ex)
      {
        // After logging and showing the dialog, the exception is rethrown out of an async void
        // method, so it is raised on the calling synchronization context.
        Log.Error(ex);

        var err = "異常が発生したため、処理できませんでした。";
        Log.Error(err);
        DialogService.ShowMessageErr(err, AppStatus.AppName);
        throw;
      }
    }

    /// <summary>
    /// 対象試合カードの保存
    /// </summary>
    /// <param name="target"></param>
    private void ExecuteSaveGameResultCommand(IGameResult target)
    {
      // Saving is skipped while the card or either of its first two detail rows has validation
      // errors. That keeps invalid edits out of the database, and a database failure is logged
      // and reported to the user.
      if (target == null || target.HasErrors ||
          target.GameResultDtls[0].HasErrors ||
          target.GameResultDtls[1].HasErrors)
      {
        return;
      }

      try
      {
        // The game number logged is GameNoDisp, the same value the search box matches against.
        Log.Info($"カード自動保存 実行 試合番号:#{target.GameNoDisp}");
        GameResultMethod.SaveValue(target);
      }
      catch (SQLiteException ex)
      {
        Log.Error("カード自動保存 異常発生", ex);
        DialogService.ShowMessageErr(Properties.Resources.ResultYotei_E002, AppStatus.AppName);
      }
    }

    /// <summary>
    /// プレイヤー棄権
    /// </summary>
    /// <param name="idx"></param>
    private void PlayerKikenCommand(int idx)
    {
      try
      {
        Log.Info("棄権コマンド　実行");

        // idx selects the detail row whose BoxData is toggled between Normal and Kiken.
        var entity = actionTargetCard.GameResultDtls[idx].BoxData;
        if (entity.KikenFlag == KikenFlag.Normal)
        {
          entity.KikenFlag = KikenFlag.Kiken;
          // Withdrawing a side also cancels the card's standby call. Only the box entity is saved
          // by BoxDataMethod below; the card itself is not saved in this method.
          actionTargetCard.StandbyCall = false;
        }
        else
        {
          entity.KikenFlag = KikenFlag.Normal;
        }

        // The lists are not reloaded after this save.
        BoxDataMethod.SaveValue(entity);
      }
      catch (SQLiteException)
      {
        Log.Error(Properties.Resources.ResultYotei_E002);
        DialogService.ShowMessageErr(Properties.Resources.ResultYotei_E002, AppStatus.AppName);
      }
    }

    /// <summary>
    /// 第何試合欄フォーカス時の処理
    /// </summary>
    public DelegateCommand RefreeFocusCommand =>
      refreeFocusCommand ?? (refreeFocusCommand = new DelegateCommand(ExecuteRefreeFocusCommand));

    /// <summary>
    /// 第何試合欄フォーカス時の処理
    /// </summary>
    private void ExecuteRefreeFocusCommand()
    {
      // While the referee field has focus, the shared AppStatus.PlayerSelectAction points at
      // RefreeSelect; the lost-focus command sets it back to null.
      AppStatus.PlayerSelectAction.ActionProc = RefreeSelect;
    }

    /// <summary>
    /// 第何試合欄フォーカス解除時の処理
    /// </summary>
    public DelegateCommand RefreeLostFocusCommand =>
      refreeLostFocusCommand ?? (refreeLostFocusCommand = new DelegateCommand(ExecuteRefreeLostFocusCommand));

    /// <summary>
    /// 第何試合欄フォーカス解除時の処理
    /// </summary>
    private void ExecuteRefreeLostFocusCommand()
    {
      AppStatus.PlayerSelectAction.ActionProc = null;
    }

    /// <summary>
    /// 操作メニューをクリック時
    /// </summary>
    private void RefreeSelect()
    {
      // Prism's ShowDialog is modal, so the callback has already filled ret when the null and OK
      // check runs.
      Log.MethodStart("RefreeSelect");

      // 必要パラメータを生成
      DialogParameters Params = new DialogParameters()
      {
        { "Title", AppStatus.AppName },
        { "SelectMode",Consts.PlayerSelectType.One }
      };
      IDialogResult ret = null;

      // ダイアログ表示
      DialogService.ShowDialog("UcPlayerSelect", Params, r => ret = r);

      // 戻り結果が取得できない場合かButton.Okでない場合は終了
      if (ret is null || ret.Result != ButtonResult.OK) { return; }

      // ダイアログ終了後の処理
      selectPlayers = ret.Parameters.GetValue<List<int>>("selectPlayers");
      // Only the first selected player id is used. An empty list or a failed lookup ends in the
      // catch, which shows ResultYotei_E001. The referee name is built as KanjiSei, a space, then
      // KanjiMei, and the card is changed in memory only.
      try
      {
        var entity = PlayerDataMethod.GetPlayerData(selectPlayers[0]);

        actionTargetCard.RefereeName = entity.KanjiSei + " " + entity.KanjiMei;
        actionTargetCard.RefereeHomeName = entity.HomeName;
      }
      catch (Exception)
      {
        DialogService.ShowMessageErr(Properties.Resources.ResultYotei_E001);
      }
    }
    /// <summary>
    /// 試合抽出バー
    /// </summary>
    public DelegateCommand SearchMatchCommand =>
      searchMatchCommand ?? (searchMatchCommand = new DelegateCommand(ExecuteSearchMatchCommand));
    /// <summary>
    /// 試合抽出処理
    /// </summary>
    private void ExecuteSearchMatchCommand()
    {
      // Matching is an exact string comparison with GameNoDisp.ToString(): input "12 " is not
      // blank but does not match game 12. The Run list is searched first, so its match wins over a
      // Yotei match with the same number.
      Log.MethodStart("ExecuteSearchMatchCommand");

      if (string.IsNullOrWhiteSpace(SearchMatchNumber)) { return; }
      var ret = GameResultRun.FirstOrDefault(x => x.GameNoDisp.ToString() == SearchMatchNumber);
      if (ret != null)
      {
        SelectGameResult = ret;
        // A match is selected and its detail dialog opens through the same path as a click.
        ExecuteCardClickCommand(SelectGameResult);
        return;
      }

      ret = GameResultYotei.FirstOrDefault(x => x.GameNoDisp.ToString() == SearchMatchNumber);
      if (ret != null)
      {
        SelectGameYotei = ret;
        ExecuteCardClickCommand(SelectGameYotei);
        return;
      }
      DialogService.ShowMessageExclamation(Properties.Resources.NoSearchMatch);
    }
    /// <summary>
    /// 対象試合カードをクリック
    /// </summary>
    /// <param name="selectCard">対象カード情報</param>
    private void ExecuteGameResultSelectionChangeCommand(IGameResult selectCard)
    {
      // isDialogOpen keeps repeated selection events from stacking dialogs, and a null card is
      // ignored.
      Log.MethodStart("ExecuteGameResultSelectionChangeCommand");

      // ダイアログ表示中はダイアログ表示を行わない
      if (isDialogOpen) { return; }

      if (selectCard == null) { return; }
      // Setting actionTargetCard here, before the dialog opens, gives every card callback the card
      // the user opened.
      actionTargetCard = selectCard;

      isDialogOpen = true;
      // 試合内容変更ダイアログを開く
      DialogParameters dialogParameters = new DialogParameters()
        {
          {"Title","試合情報詳細画面"},
          { "GameType",SelectGameResult == null ?GetGameType.Yotei:GetGameType.Running },
          { "TablePrefix", BaseSetting.TablePrefix },
          { "GameResult", selectCard },
          { "SpeakOnFlag", SpeakOnFlag },
          { "SpeakPatternNames", SpeakPatternNames },
          { "SpeakPatternNamesIndex", SpeakPatternNamesIndex },
          { "AutoSetReferee", AutoSetReferee },
        };
      // On OK the dialog's speech and referee settings are copied back through the setters, which
      // also save or mirror them. An Action returned under SelectAction is then run; with no
      // action, the card is auto-saved. Other results change nothing.
      DialogService.ShowDialog("UcMatchProgressCardFormatItemDetail", dialogParameters, async dgRet =>
      {
        Log.Info($"Result : {dgRet.Result}");
        if (dgRet.Result == ButtonResult.OK)
        {
          /// OKボタンで終了時は音声読み上げフラグと音声ガイド選択肢のインデックスを取得
          if (dgRet.Parameters.TryGetValue<bool>("SpeakOnFlag", out var so))
          {
            // SpeakOnFlag is applied first, so the settings save it triggers happens before the
            // pattern index below is written to AppSettings.
            SpeakOnFlag = so;
            Log.Info($"SpeakOnFlag : {SpeakOnFlag}");
          }
          if (dgRet.Parameters.TryGetValue<int>("SpeakPatternNamesIndex", out var snidx))
          {
            SpeakPatternNamesIndex = snidx;
            Log.Info($"SpeakPatternNamesIndex : {SpeakPatternNamesIndex}");
          }
          if (dgRet.Parameters.TryGetValue<bool>("AutoSetReferee", out var asr))
          {
            AutoSetReferee = asr;
            Log.Info($"AutoSetReferee : {AutoSetReferee}");
          }

          // ダイアログの終了結果により、個別処理を実行
          if (dgRet.Parameters.TryGetValue<Action>("SelectAction", out var act))
          {
            act();
          }
          else
          {
            // 上記設定がない場合は自動保存を実行
            ExecuteSaveGameResultCommand(selectCard);
          }
        }
        // The 300 ms wait runs after every result and keeps isDialogOpen set, so selection events
        // arriving just after the dialog closes are ignored.
        await Task.Delay(300);
        isDialogOpen = false;
      });
    }

    public DelegateCommand<IGameResult> CardClickCommand =>
      cardClickCommand ?? (cardClickCommand = new DelegateCommand<IGameResult>(ExecuteCardClickCommand));

    private void ExecuteCardClickCommand(IGameResult target)
    {
      Log.MethodStart("ExecuteCardClickCommand");
      // Selects the card in whichever list holds it. A card found in neither list leaves both
      // selections as they were, but the detail dialog still opens.
      if (target == null) { return; }

      if (GameResultRun.Contains(target))
      {
        SelectGameResult = target;
      }
      else if (GameResultYotei.Contains(target))
      {
        SelectGameYotei = target;
      }
      ExecuteGameResultSelectionChangeCommand(target);
    }
    #endregion バインド対象プロパティ
    #region コンストラクタ
    /// <summary>
    /// Parameterless constructor; nothing assigns Log before it is used here.
    /// </summary>
    public UcMatchProgressCardFormatListViewModel()
    {
      Log.MethodStart(".ctor");
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="log">ロガー</param>
    [InjectionConstructor]
    public UcMatchProgressCardFormatListViewModel(ILog log)
    {
      // Unity uses this constructor because of [InjectionConstructor]. [Dependency] properties are
      // filled afterwards, then Initialize runs as the [InjectionMethod].
      Log = log;
    }
    #endregion コンストラクタ
    #region  メソッド

    /// <summary>
    /// 画面初期化処理
    /// </summary>
    [InjectionMethod]
    public async Task Initialize()
    {
      // 音声読み上げ設定を取得
      SpeakOnFlag = AppSettings.SpeakInfo.SpeakOnFlag;

      // タイトルを設定
      Title = AppStatus?.AppName;

      // 試合ごとの設定　実施中
      await GetGameResultRun();
      // 試合ごとの設定　予定
      GameResultYotei = await GetGameResultYotei();

      // 音声読み上げメッセージを取得
      SpeakPatternNames = new ObservableCollection<string>(SpeakCtrlSettingsMethod.GetPatternNames(Consts.LocalAppDirPath()));
      // パターン名
      SpeakPatternNamesIndex = AppSettings.SpeakInfo.PatternNamesIndex;

      // Null if BaseSetting was not injected; otherwise it replaces the "TNo" default.
      TablePrefix = BaseSetting?.TablePrefix;

      // Null-safe: a missing BaseSetting gives false.
      ClassVisibility = BaseSetting?.UseClass == UseClassStatus.Use;
    }
    /// <summary>
    /// 試合ごとの設定　予定
    /// </summary>
    private async Task<ObservableCollection<IGameResult>> GetGameResultYotei()
    {
      // Shows the wait cursor while box and player data are loaded and the card list is built off
      // the UI thread. ConfigureAwait(true) resumes on the UI thread before the list is returned.
      Log.MethodStart("GetGameResultYotei");
      try
      {
        Consts.CursorsWait(true);
        var gameResults = new ObservableCollection<IGameResult>();
        await Task.Run(() =>
        {
          var boxDatas = BoxDataMethod.SelectAllData2List();
          var playerDatas = PlayerDataMethod.SelectAllData2List(false);
          // Callbacks are positional. Yotei cards get print, game start, standby call, Kiken and
          // referee select, and null in the three slots that the Run list fills with end, stop and
          // game-start speech.
          gameResults = GameResultMethod.GetGameResult(GetGameType.Yotei, boxDatas, playerDatas,
            PrintCommand,
            GameStartCommand,
            null,
            null,
            null,
            SpeakStandbyCall,
            idx => PlayerKikenCommand(idx),
            RefreeSelect);
          // YoteiGameCount is set inside Task.Run, before the caller assigns the new collection.
          YoteiGameCount = gameResults.Count;
        }).ConfigureAwait(true);

        return gameResults;
      }
      catch (SQLiteException ex)
      {
        // The wait cursor is cleared before the error dialog opens, and finally clears it again.
        Consts.CursorsWait(false);
        Log.Error(ex);
        DialogService.ShowMessageErr(Properties.Resources.ResultYotei_E003, AppStatus.AppName);
        // On a database error the current list is kept (an empty one before the first load), so
        // callers assigning it to GameResultYotei never leave the list null.
        return GameResultYotei ?? new ObservableCollection<IGameResult>();
      }
      finally
      {
        Consts.CursorsWait(false);
      }
    }

    /// <summary>
    /// 試合ごとの設定　実施中
    /// </summary>
    private async Task GetGameResultRun()
    {
      // Same loading pattern as GetGameResultYotei, but it assigns GameResultRun itself inside
      // Task.Run rather than returning the collection. Awaiting Task.Run rethrows the inner
      // SQLiteException directly, so the catch below matches it.
      try
      {
        Consts.CursorsWait(true);
        await Task.Run(() =>
        {
          var boxDatas = BoxDataMethod.SelectAllData2List();
          var playerDatas = PlayerDataMethod.SelectAllData2List(false);
          // Run cards get print, end, stop, game-start speech and referee select; their start,
          // standby and Kiken slots are null.
          GameResultRun = GameResultMethod.GetGameResult(GetGameType.Running, boxDatas, playerDatas,
            PrintCommand,
            null,
            GameEndCommand,
            GameStopCommand,
            null,
            GameStartSpeakCommand,
            null,
            RefreeSelect);
        }).ConfigureAwait(true);
      }
      catch (SQLiteException ex)
      {
        Consts.CursorsWait(false);
        Log.Error(ex);
        DialogService.ShowMessageErr(Properties.Resources.ResultYotei_E003, AppStatus.AppName);
        // The current list is kept, or an empty one before the first load, so it is never null.
        GameResultRun ??= new ObservableCollection<IGameResult>();
        return;
      }
      finally
      {
        Consts.CursorsWait(false);
      }
    }

    /// <summary>
    /// 表示する試合をフィルタリング処理
    /// </summary>
    /// <param name="obj">対象行</param>
    /// <returns>表示する場合True</returns>
    public static bool GameResultFilter(object obj)
    {
      // Compares enum values, so it depends on the declared order of GameStatus: GameStart passes,
      // and any status with a greater value is hidden. Objects that are not IGameResult always
      // fail.
      return obj is IGameResult gameResult && gameResult.Status <= GameStatus.GameStart;
    }
    #endregion メソッド

    #region プライベート変数
    /// <summary>
    /// Holds the ids from the last player-select dialog; only the first element is read.
    /// </summary>
    private List<int> selectPlayers;
    private bool speakOnFlag;
    private string title;
    private ObservableCollection<IGameResult> gameResultRun;
    private ObservableCollection<IGameResult> gameResultYotei;
    private IGameResult selectGameResult;
    private IGameResult selectGameYotei;
    private int yoteiGameCount;
    private ObservableCollection<string> speakPatternNames;
    private int speakPatternNamesIndex;
    private string searchMatchNumber;
    private bool autoSetReferee;

    private DelegateCommand<IGameResult> saveGameResultCommand;
    private DelegateCommand refreeFocusCommand;
    private DelegateCommand refreeLostFocusCommand;
    private DelegateCommand searchMatchCommand;

    /// <summary>
    /// Set when the detail dialog opens and cleared 300 ms after it closes.
    /// </summary>
    private bool isDialogOpen;
    /// <summary>
    /// The card that every per-card callback works on. It is set only when a detail dialog opens,
    /// so those callbacks assume a card has already been opened.
    /// </summary>
    private IGameResult actionTargetCard;
    private DelegateCommand<IGameResult> cardClickCommand;
    #endregion プライベート変数

  }
}
