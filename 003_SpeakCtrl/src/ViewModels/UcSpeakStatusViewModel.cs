/*
 * Runs the dialog that voices queued match announcements one after another. Each time the shared
 * SpeakSync object raises PropertyChanged with Flag set, a new ISpeakCtrlStatus is resolved, given
 * wording built from SpeakSync's template and item, and placed in SpeakLists, with non-game-start
 * entries ahead of any waiting game-start entries. A background loop started from Initialize
 * checks the list every 500 ms. It starts the head entry while it is Wait, removes it once it is
 * End, and closes the dialog when the list is empty. The selected row is watched so that a
 * cancelled row is removed, and Dispose detaches from SpeakSync.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using SpeakCtrl.Extentions;
using SpeakCtrl.Methods;
using SpeakCtrl.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using VoiceVoxLibrary;

namespace SpeakCtrl.ViewModels
{
    /// <summary>
    /// ユーザ制御１の処理
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public class UcSpeakStatusViewModel : BindableBase, IDialogAware, IDisposable
    {
        /// <summary>
        /// ログ用
        /// </summary>
        [Dependency]
        public log4net.ILog Log { get; set; }

        /// <summary>
        /// Containerプロバイダ
        /// </summary>
        [Dependency]
        public IContainerProvider Container { get; set; }

        /// <summary>
        /// SpeakCtrlSettingsモジュール
        /// </summary>
        [Dependency]
        public ISpeakCtrlSettingsMethod SpeakCtrlSettingsMethod { get; set; }

        /// <summary>
        /// ボイスボックスエンジン用のサービスクラス
        /// </summary>
        [Dependency]
        public IVoicevoxEngineService VoicevoxEngineService { get; set; }

        /// <summary>
        /// SpeakCtrlSync クラスで使用し、コーリングの情報を同期したデータの転送を実行します。
        /// </summary>
        [Dependency]public ISpeakCtrlSync SpeakSync { get; set; }

        /// <summary>
        /// クラスの変数の初期化を行います。
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Unity calls this after property injection, so Log, Container and SpeakSync are
            // already set when Init subscribes to SpeakSync and starts the loop.
            Log.Debug("Method Call Injection : Initialize Called.");

            // 初期化処理
            Init();
        }

        #region "変数宣言"=============================================================================================
        /// <summary>
        /// 右のメンバー一覧の座標格納用
        /// </summary>
        private double windowLeft;

        /// <summary>
        /// 右のメンバー一覧
        /// Model：ISpeakCtrlStatus
        /// </summary>
        private ObservableCollection<ISpeakCtrlStatus> speakLists = new ObservableCollection<ISpeakCtrlStatus>();

        /// <summary>
        /// 右のメンバー一覧の選択行のIndex
        /// </summary>
        private int selectIdx;

        /// <summary>
        /// 右のメンバー一覧の選択行
        /// Model：ISpeakCtrlStatus
        /// </summary>
        private ISpeakCtrlStatus selectedItem;

        /// <summary>
        /// 画面を消すかのフラグを表す値を取得または設定します。
        /// </summary>
        private bool windowCloseFlag;

        /// <summary>
        /// 画面を消すかのフラグ格納用
        /// </summary>
        private DelegateCommand windowClose;

        /// <summary>
        /// 破棄済みかのフラグ（ループ処理を止める）
        /// </summary>
        private bool disposed;
        #endregion ========================================================================================================

        /// <summary>
        /// UcSpeakStatusViewModel クラスのインスタンスを初期化します。
        /// </summary>
        public UcSpeakStatusViewModel()
        {
        }

        #region "メソッド"=============================================================================================
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Init()
        {
            // 同期クラスの変更時処理。
            SpeakSync.PropertyChanged -= SpeakSyncPropertyChangedAsync;
            // Removing the handler before adding it keeps a single subscription if Init runs twice
            // on the same instance, so one Flag change never queues the same announcement twice.
            SpeakSync.PropertyChanged += SpeakSyncPropertyChangedAsync;

            // アクションコマンドの設定
            SetAction();

            // 同期クラスの値を初期化するだけの処理。
            SpeakSyncPropertyChangedAsync(this, null);

            // ループ処理
            LoopRtn();
        }

        /// <summary>
        /// 合成音声の文言を作成する
        /// </summary>
        /// <returns></returns>
        private string ChangeWording()
        {
            // 置き換えてもらう処理実施
            return SpeakSync.Wording
                        .Replace("{0}", SpeakSync.Item.TeamName[0].IsNullOrEmpty() ? "" : SpeakSync.Item.TeamName[0] + "、", StringComparison.CurrentCulture)
                        .Replace("{1}", SpeakSync.Item.LastName[0], StringComparison.CurrentCulture)
                        .Replace("{2}", SpeakSync.Item.FirstName[0], StringComparison.CurrentCulture)
                        .Replace("{3}", SpeakSync.Item.TeamName[1].IsNullOrEmpty() ? "" : SpeakSync.Item.TeamName[1] + "、", StringComparison.CurrentCulture)
                        .Replace("{4}", SpeakSync.Item.LastName[1], StringComparison.CurrentCulture)
                        .Replace("{5}", SpeakSync.Item.FirstName[1], StringComparison.CurrentCulture)
                        .Replace("{6}", SpeakSync.Item.Place, StringComparison.CurrentCulture)
                        .Replace("{7}", SpeakSync.Item.PlaceName, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// ループ処理
        /// </summary>
        private void LoopRtn()
        {
            // The loop runs on a thread-pool thread, so anything that touches the bound list or
            // the window goes through Dispatcher.Invoke. The first check comes 500 ms after Init,
            // so the list must hold an entry by then or the dialog closes at once.
            Task.Run(async () =>
            {
                // Only the head entry, SpeakLists[0], is ever advanced. Entries behind it keep the
                // Wait status they were created with until they move to the front.
                while (true)
                {
                    // 500ミリ秒待機する。
                    await Task.Delay(500).ConfigureAwait(false);

                    // 破棄済みの場合はループを抜ける。
                    if (disposed) { break; }

                    // 右リストが存在しない場合
                    if (SpeakLists.Count == 0)
                    {
                        // 完了ボタンのクリック処理を実施して画面を閉じる。
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // ExecuteBtnClick clears SpeakSync.IsOpenDialog and asks Prism to
                            // close the dialog. It runs on the UI thread because closing a WPF
                            // window must happen there.
                            ExecuteBtnClick();
                        });

                        // Polling stops once the dialog has been asked to close, or once Dispose
                        // has run because the dialog was closed some other way.
                        break;
                    }

                    // 選手名を棒読みちゃんに喋らせる処理
                    ISpeakCtrlStatus speakCtrlStatus = this.SpeakLists[0];
                    /*
                     *  Wait　：　まだ棒読みちゃんに世話とも実行指示をしていない。
                     *  Run　：　棒読みちゃんに喋らせる様に指示した。
                     *  End　：　棒読みちゃんを処理した。
                     */
                    switch (speakCtrlStatus.SpeakStatus)
                    {
                        // 最初指示がない状態の場合
                        case SpeakStatusType.Wait:
                            // RunSpeak sets the status to Run before its first await and returns
                            // at that await. On the next tick the head is no longer Wait and is
                            // left alone. Run and Stop have no case, so the head just waits there
                            // until it reaches End.
                            speakCtrlStatus.RunSpeak();
                            break;
                        // 棒読みちゃん終了の場合
                        case SpeakStatusType.End:
                            // リストから削除する。
                            SpeakListRemove(speakCtrlStatus);

                            // 右リストが存在する場合
                            if (SpeakLists.Count > 0)
                            {
                                // 次に処理する行の状態を更新
                                SpeakLists[0].SpeakStatus = SpeakStatusType.Wait;
                            }

                            // Example: the list is [A(End), B(Wait)]. A is removed and B is set to
                            // Wait, so on the next tick B is spoken. If the list is [A(End)], it
                            // becomes empty and the following tick closes the dialog.
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// 発声終了の場合の処理
        /// </summary>
        /// <param name="speakCtrlStatus"></param>
        private void SpeakListRemove(ISpeakCtrlStatus speakCtrlStatus)
        {
            // Invoke blocks the loop thread until the removal has run on the UI thread, so the
            // Count check that follows in the loop already sees the shorter list. The handler is
            // detached first so the removed row can no longer trigger SelectedItemPropertyChanged.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 終了したプロパティをリストから削除する。
                speakCtrlStatus.PropertyChanged -= SelectedItemPropertyChanged;
                // Remove returns false and changes nothing when the entry is already gone. A row
                // removed both by the loop and by the selection handler therefore causes no error.
                SpeakLists.Remove(speakCtrlStatus);
            });
        }

        /// <summary>
        /// 棒読みちゃんの処理リストに追加する
        /// </summary>
        /// <param name="speakCtrlStatus"></param>
        private void AddSpeakLists(ISpeakCtrlStatus speakCtrlStatus)
        {
            // The lock makes concurrent calls to this method take turns, so two new announcements
            // cannot be inserted at the same position.
            lock (SpeakLists)
            {
                // ゲーム開始の場合
                if (speakCtrlStatus.SpeakType == SpeakType.GameStart)
                {
                    // ゲーム開始はリストの最後に追加する。
                    SpeakLists.Add(speakCtrlStatus);
                }
                // ゲーム開始以外の場合
                else
                {
                    /*
                     *  ゲーム開始以外の音声は、
                     *  処理中の先頭行を除いて、待機しているゲーム開始よりも前に追加する。
                     */

                    // リストに先頭行以外がない場合はそのまま追加する。
                    if (SpeakLists.Count <= 1)
                    {
                        // With zero or one entry, the new entry goes to the end. Example: [A
                        // playing] plus standby S gives [A, S]. An empty list plus S gives [S],
                        // which starts on the next tick because it is Wait.
                        SpeakLists.Add(speakCtrlStatus);
                    }
                    // 先頭行以外がある場合には、
                    // 格納する場所を検索する。
                    // ※検索する場所は先頭行の下なので当然リストの[0]ではない。
                    else
                    {
                        // The scan starts at index 1 so the head, which may be playing, is never
                        // moved. Example: [A, G1, G2] plus standby S stops at G1 and gives [A, S,
                        // G1, G2]. [A, S1, S2] plus S reaches the last index and gives [A, S1, S2,
                        // S]. Standby entries keep arrival order among themselves and stay ahead
                        // of every waiting game start.
                        for (int idx = 1; idx <= SpeakLists.Count - 1; idx++)
                        {
                            // ゲーム開始がある場合
                            if (SpeakLists[idx].SpeakType == SpeakType.GameStart)
                            {
                                // リストを挿入する。
                                SpeakLists.Insert(idx, speakCtrlStatus);
                                // Insert grows the list. Without this break the loop would go on
                                // scanning the longer list and could place the same entry a second
                                // time.
                                break;
                            }
                            // ゲーム開始がない場合
                            else
                            {
                                // 最終行に達している場合
                                if (idx == SpeakLists.Count - 1)
                                {
                                    // リストに追加する。
                                    SpeakLists.Add(speakCtrlStatus);
                                    // Add grows the list by one. Without the break, the next index
                                    // would be the new last row, the test would match again and
                                    // the entry would be added repeatedly.
                                    break;
                                }
                                // 最終行に達していない場合
                                else
                                {
                                    // 処理続行
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 終了したプロパティをリストから削除する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // リストの選択行が選択されていない場合
            if (SelectedItem == null) { return; }
            
            // リストの選択行の再生状態が、Endの場合
            if(SelectedItem.SpeakStatus == SpeakStatusType.End)
            {
                // リストの選択行を削除する。
                SpeakListRemove(SelectedItem);
            }
        }
        #endregion ========================================================================================================

        #region "イベント"=============================================================================================
        /// <summary>
        /// 画面非表示の処理からプロパティに更新が生じた場合のSpeakSyncの更新時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SpeakSyncPropertyChangedAsync(object sender, PropertyChangedEventArgs e)
        {
            // 画面非表示の処理からプロパティを更新して、
            // 次にViewの表示を更新するというバインドのタイミング関係で、
            // SpeakCtrlSyncを監視している右側の画面は、
            // SpeakSyncがNullの場合を考慮して、Nullの場合には処理をしない。
            if(SpeakSync == null) { return; }

            // Flag works as a one-shot request. The sender fills SpeakSync's fields and sets Flag
            // to true, and this handler reads them and resets Flag before its first await, so a
            // request raised meanwhile finds Flag false and is taken too. Resetting raises
            // PropertyChanged again, which re-enters here and does nothing because Flag is now
            // false.
            if (SpeakSync.Flag)
            {
                // 発声情報のインスタンスを取得します。
                ISpeakCtrlStatus speakStatus = Container.Resolve<ISpeakCtrlStatus>();

                // Model > ISpeakCtrlStatus 内に値を時間する。
                speakStatus.GameNo = SpeakSync.GameNo;
                // The wording is built now, so changes made to SpeakSync.Item afterwards do not
                // alter entries that are already queued.
                speakStatus.Wording = ChangeWording();
                // Every new entry starts as Wait. The loop only starts it once it has reached the
                // front of the list.
                speakStatus.SpeakStatus = SpeakStatusType.Wait;
                speakStatus.SpeakType = SpeakSync.SpeakType;

                // 音声タイプ情報連携
                speakStatus.VoiceType = SpeakSync.VoiceType;
                // The two indexes are copied without checks. RunSpeak later uses them to pick the
                // speaker and style from the loaded speaker list.
                speakStatus.VoiceVoxSpeakerIdx = SpeakSync.VoiceVoxSpeakerIdx;
                speakStatus.VoiceVoxSpeakerStyleIdx = SpeakSync.VoiceVoxSpeakerStyleIdx;

                // 値を受け取ったからフラグを倒しておく。
                SpeakSync.Flag = false;

                // 発声情報の初期化処理の実行
                try
                {
                    // InitializeAsync loads the speaker list and subscribes to playback
                    // completion. Any exception is ignored so the announcement is still queued; an
                    // empty speaker list makes RunSpeak use the Voicetext path.
                    await speakStatus.InitializeAsync();
                }
                catch (Exception) { }

                // 合成音声に対する発声文章が設定されている場合
                if (!string.IsNullOrEmpty(speakStatus.Wording))
                {
                    // リストに追加する。
                    this.AddSpeakLists(speakStatus);
                }
            }
        }
        #endregion ========================================================================================================

        #region "プロパティ変更通知プロパティ"=========================================================================
        /// <summary>
        /// 右のメンバー一覧の座標格納用
        /// </summary>
        public double WindowLeft
        {
            get { return this.windowLeft; }
            set { SetProperty(ref this.windowLeft, value); ; }
        }

        /// <summary>
        /// 右のメンバー一覧を表す値を取得または設定します。
        /// </summary>
        public ObservableCollection<ISpeakCtrlStatus> SpeakLists
        {
            get { return this.speakLists; }
            private set { SetProperty(ref this.speakLists, value); }
        }

        /// <summary>
        /// 右のメンバー一覧の選択行のIndexを表す値を取得または設定します。
        /// </summary>
        public int SelectIdx
        {
            get { return this.selectIdx; }
            set { SetProperty(ref this.selectIdx, value); }
        }

        /// <summary>
        /// 右のメンバー一覧の選択行を表す値を取得または設定します。
        /// </summary>
        public ISpeakCtrlStatus SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // 古いリストのイベント解除
                selectedItem?.PropertyChanged -= SelectedItemPropertyChanged;
                // Unsubscribing from the old row before subscribing to the new one means only the
                // current selection can trigger removal. Assigning the same row again still leaves
                // exactly one subscription.
                SetProperty(ref selectedItem, value);
                // 新しいリストのイベント登録
                selectedItem?.PropertyChanged += SelectedItemPropertyChanged;
            }
        }

        /// <summary>
        /// 画面を消すかのフラグを表す値を取得または設定します。
        /// </summary>
        public bool WindowCloseFlag
        {
            get { return this.windowCloseFlag; }
            set { SetProperty(ref this.windowCloseFlag, value); }
        }

        /// <summary>
        /// 画面を閉じる際にリソースを破棄するDelegateCommand
        /// </summary>
        public DelegateCommand WindowClose
        {
            get
            {
                // Created on first use and cached. Executing it runs Dispose, which stops this
                // view model from reacting to SpeakSync.
                return this.windowClose ?? (this.windowClose = new DelegateCommand(Dispose));
            }
        }
        #endregion ========================================================================================================

        #region "リソースの破棄"========================================================================================
        /// <summary>
        /// Viewのインスタンスの破棄の実装
        /// </summary>
        public void Dispose()
        {
            // リソースを解放し、ファイナライザの呼び出しを抑止する。
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 非マネージドリソースの解放処理と終了処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // マネージドリソースを解放する場合
            if (disposing)
            {
                // Detaching here matters because SpeakSync outlives this dialog, and a live
                // handler would keep queuing announcements into this instance.
                Log.Info("PrismUserControl1ViewModel Dispose Called!");

                // 同期クラスの変更時処理
                SpeakSync.PropertyChanged -= SpeakSyncPropertyChangedAsync;

                // The loop stops here, so the dialog is marked closed here as well: the next
                // request opens a new one.
                disposed = true;
                SpeakSync.IsOpenDialog = false;
            }
        }
        #endregion ========================================================================================================

        #region ダイアログのインスタンス破棄======================================================================
        /// <summary>
        /// イベントの定義をするメソッド
        /// </summary>
        private void SetAction()
        {
            Log.Debug("");
        }

        /// <summary>
        /// ダイアログのタイトル
        /// </summary>
        private string title;
        /// <summary>
        /// ダイアログのタイトルを取得または設定するプロパティ
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set { SetProperty(ref this.title, value); }
        }

        /// <summary>
        /// ダイアログを閉じる際に発生するイベントのリスナー
        /// </summary>
        public DialogCloseListener RequestClose { get; }

        /// <summary>
        /// ダイアログを閉じるかどうかを判定するメソッド
        /// </summary>
        /// <returns></returns>
        public bool CanCloseDialog()
        {
            // Closing is never refused, whatever state the queue is in.
            return true;
        }

        /// <summary>
        /// ダイアログを閉じる際に実行するメソッド
        /// </summary>
        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// ビューモデルを開始する際の初期化を行うメソッド
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Title is cleared first, so a missing parameter set or a missing "Title" key leaves
            // it empty rather than holding an earlier value.
            Title = "";

            // nullの場合、
            if (parameters == null)
            {
                return;
            }

            // "Title"が存在しない場合、
            if (!parameters.ContainsKey("Title"))
            {
                return;
            }
            Title = parameters.GetValue<string>("Title");
        }

        /// <summary>
        /// 完了ボタンのDelegateCommand格納用
        /// </summary>
        private DelegateCommand btnClick;
        /// <summary>
        /// 完了ボタンのコマンド
        /// </summary>
        public DelegateCommand BtnClick
        {
            get
            {
                // The Done button and the loop's empty-list case both end in ExecuteBtnClick, so
                // both ways of closing clear IsOpenDialog the same way.
                return this.btnClick ?? (this.btnClick = new DelegateCommand(ExecuteBtnClick));
            }
        }
        /// <summary>
        /// 完了ボタンクリック
        /// </summary>
        private void ExecuteBtnClick()
        {
            // 監視フラグを折る
            SpeakSync.IsOpenDialog = false;

            // IsOpenDialog is cleared before the close request, so SpeakSync already shows the
            // dialog as closed while it is closing.
            RequestClose.Invoke(new DialogResult());
        }
        #endregion ================================================================================================
    }
}
