/*
 * Lets the user swap players between boxes by drag and drop, and saves each swap as soon as it is
 * dropped. OnDialogOpened runs Init, which loads the W1 box data into allBoxDatas. Init also fills
 * OrgBoxDatas and NewBoxDatas from separate GetW1BoxData calls, with free-space names relabelled
 * for display. CanStartDrag and DragOver decide what may be dragged and where it may land. Drop
 * stores the source in OrgBoxData and the target in NewBoxData, then calls ReLocationRtn.
 * ReLocationRtn swaps the two positions' player fields in allBoxDatas, saves both boxes and the
 * moved players' group and box numbers, then reloads both lists.
 */
using log4net;
using log4net.Util;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;
using Unity;
using DragDropEffects = System.Windows.DragDropEffects;

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// The class is its own drop target and drag source, and DropHandler hands it to the view.
    /// </summary>
    public class UcPlayerReLocationViewModel : BindableBase, IDialogAware, IDropTarget, IDragSource
    {
        #region プロパティ

        /// <summary>
        /// ユニティーコンテナ
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; } = default!;

        /// <summary>
        /// ログ用メソッド
        /// </summary>
        [Dependency]
        public ILog Log { get; set; } = default!;

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        [Dependency]
        public Prism.Dialogs.IDialogService DialogService { get; set; } = default!;

        /// <summary>
        /// 基本設定
        /// </summary>
        [Dependency]
        public IBaseSetting BaseSetting { get; set; } = default!;

        /// <summary>
        /// 選手CRUDクラス
        /// </summary>
        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; } = default!;

        /// <summary>
        /// 選手詳細データCRUDクラス
        /// </summary>
        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; } = default!;

        /// <summary>
        /// 変更元データ
        /// </summary>
        public ObservableCollection<IBoxData> OrgBoxDatas { get; } = new();
        
        /// <summary>
        /// 変更後データ
        /// </summary>
        public ObservableCollection<IBoxData> NewBoxDatas { get; } = new();
        
        /// <summary>
        /// 全体データ
        /// </summary>
        private ObservableCollection<IBoxData> allBoxDatas = new();
        #endregion

        #region コマンド(Binding)

        private DelegateCommand? closeCommand;

        /// <summary>
        /// Close押下した場合のコマンド
        /// </summary>
        public DelegateCommand CloseCommand =>
            this.closeCommand ?? (this.closeCommand = new DelegateCommand(this.ExecuteCloseCommand));

        /// <summary>
        /// 閉じるボタン押下時の振る舞い
        /// </summary>
        private void ExecuteCloseCommand()
        {
            // Close reports OK whether or not anything moved, because every swap is already saved
            // when it is dropped.
            this.RequestClose.Invoke(new DialogResult(ButtonResult.OK));
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UcPlayerReLocationViewModel()
        {
            // Unity fills [Dependency] properties after the constructor returns, so Log may still
            // be null here. The null-conditional call keeps that from throwing.
            this.Log?.Info("UcPlayerReLocation　Open.");
            // Points the view's drop binding at this instance, so DragOver and Drop below receive
            // the drops.
            this.DropHandler = this;
        }

        #endregion

        #region プロパティ(Binding)

        /// <summary>
        /// タイトル取得API
        /// </summary>
        public static string Title =>
            "選手配置入れ替え";

        /// <summary>
        /// ダイアログCloseメソッドのデリゲート
        /// </summary>
        public DialogCloseListener RequestClose { get; }
        #endregion

        #region メソッド(Binding)

        /// <summary>
        /// ダイアログを閉じる直前に呼び出し
        /// </summary>
        /// <returns></returns>
        public bool CanCloseDialog()
        {
            // always...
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
            // Init must run before any drop, because BoxDataUpdate looks boxes up in allBoxDatas,
            // which Init loads.
            this.Init();
        }

        /// <summary>
        /// Holds the dragged box. Drop sets it from dropInfo.Data just before the swap.
        /// </summary>
        private IBoxData? orgBoxData;

        /// <summary>
        /// 変更元BOX
        /// </summary>
        public IBoxData? OrgBoxData
        {
            get { return this.orgBoxData; }
            set { this.SetProperty(ref this.orgBoxData, value); }
        }

        private IBoxData? newBoxData;

        /// <summary>
        /// Holds the box the drag landed on. Drop sets it from dropInfo.TargetItem, and
        /// ReLocationRtn treats it as the other side of the swap.
        /// </summary>
        public IBoxData? NewBoxData
        {
            get { return this.newBoxData; }
            set { this.SetProperty(ref this.newBoxData, value); }
        }

        /// <summary>
        /// クラスの表示状態
        /// </summary>
        public bool IsClassVisible =>
            this.BaseSetting.UseClass == UseClassStatus.Use;

        /// <summary>
        /// ドロップターゲット
        /// </summary>
        public IDropTarget DropHandler { get; set; }
        #endregion

        #region 初期化メソッド(Method)

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            //-- 全件取得
            this.allBoxDatas = this.BoxDataMethod.GetW1BoxData();

            //---- 元データの設定
            this.OrgBoxDatas.AddRange(this.EditBoxDataList());

            //---- 変更先データの設定
            this.NewBoxDatas.AddRange(this.EditBoxDataList());
        }

        #endregion

        #region 編集・検索系処理
        /// <summary>
        /// 画面表示用リストの編集
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<IBoxData> EditBoxDataList()
        {
            // Calls GetW1BoxData again on every use, so each display list and allBoxDatas come
            // from separate calls.
            var boxData = this.BoxDataMethod.GetW1BoxData();
            //---- 表示名の編集
            foreach (var item in boxData)
            {
                // Only the returned display items get this fixed label. allBoxDatas is loaded
                // without this step.
                if (item.FreeSpace == FreeSpace.FreeSpace)
                {
                    // 表示名を(不戦枠)と切替
                    item.PlayerName = "（不戦枠）";
                }
            }

            return boxData;
        }
        #endregion

        #region 変更処理
        /// <summary>
        /// 入替え処理
        /// </summary>
        private void ReLocationRtn()
        {
            // Example: Org is group 1 box 1 holding player 10, and New is group 2 box 3 holding
            // player 20. Group 1 box 1 takes player 20's fields, and player 10 moves to group 2
            // number 3. Group 2 box 3 then takes player 10's fields from the copy, and player 20
            // moves to group 1 number 1. If New was empty, the second PlayerDataUpdate returns
            // early.
            try
            {
                // 変更前の情報を保存
                var orgSaveBoxData = this.OrgBoxData.CopyData(this.UnityContainer);
                
                // 変更後の情報を追加する
                this.BoxDataUpdate(this.OrgBoxData, this.NewBoxData);
                // The source player's number and the values written back later come from the copy
                // taken before the first save.
                this.PlayerDataUpdate(orgSaveBoxData, this.NewBoxData);

                // 変更後の情報を取得
                var newSaveBoxData = this.NewBoxData.CopyData(this.UnityContainer);
                
                // 変更前の情報を保存
                this.BoxDataUpdate(this.NewBoxData, orgSaveBoxData);
                // The target's former player, read from newSaveBoxData, moves to the source
                // position held in orgSaveBoxData.
                this.PlayerDataUpdate(newSaveBoxData, orgSaveBoxData);
                
                // 表示の更新
                this.OrgBoxDatas.Clear();
                // Both lists are cleared and refetched so they show the saved state.
                this.OrgBoxDatas.AddRange(this.EditBoxDataList());
                this.NewBoxDatas.Clear();
                this.NewBoxDatas.AddRange(this.EditBoxDataList());
            }
            catch(SQLiteException ex)
            {
                // Only SQLiteException is caught here. Saves that ran before the failure stay
                // written, and the lists are not reloaded.
                this.Log.Error(ex);
                this.DialogService.ShowMessageErr(Resources.ReLocation_E001);
            }
        }
        
        /// <summary>
        /// 変更情報を適用
        /// </summary>
        /// <param name="orgBox">変更元BOX</param>
        /// <param name="newBox">変更後BOX</param>
        private void BoxDataUpdate(IBoxData orgBox, IBoxData newBox)
        {
            // The box is found by position (Kumi and BoxNo) in allBoxDatas, and First throws if no
            // entry matches.
            var box = this.allBoxDatas.First(x => x.Kumi == orgBox.Kumi && x.BoxNo == orgBox.BoxNo);

            box.PlayerNo = newBox.PlayerNo;
            box.PlayerName = newBox.PlayerName;
            box.HomeName = newBox.HomeName;
            box.PlayerClass = newBox.PlayerClass;
            box.FreeSpace = newBox.FreeSpace;

            this.BoxDataMethod.SaveValue(box);
        }

        /// <summary>
        /// 変更情報を適用
        /// </summary>
        /// <param name="orgBox">変更元BOX</param>
        /// <param name="newBox">変更後BOX</param>
        private void PlayerDataUpdate(IBoxData orgBox, IBoxData newBox)
        {
            // An empty position has no player record to move. This is how a drop onto an empty box
            // ends up moving only one player.
            if (orgBox.PlayerNo == Consts.PlayerNotSet)
            {
                return;
            }

            var playerData = this.PlayerDataMethod.GetPlayerData(orgBox.PlayerNo);

            // The player's group and position number are set to the box the player now occupies.
            playerData.Kumi = newBox.Kumi;
            playerData.KumiOfNumber = newBox.BoxNo;

            this.PlayerDataMethod.SaveValue(playerData);
        }

        #endregion

        #region ドラッグドロップ処理(GongSolutions.WPF.DragDrop)

        /// <summary>
        /// ドロップ対象配置時
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(IDropInfo dropInfo)
        {
            Log4netExtentions.MethodStart(this.Log);

            // Leaving Effects unset rejects the drop; only a box with FreeSpace.NotFreeSpace accepts it.
            if (dropInfo.TargetItem is not IBoxData targetBoxData)
            {
                return;
            }

            if (targetBoxData.FreeSpace != FreeSpace.NotFreeSpace)
            {
                return;
            }

            // ドロップ対象は不戦枠ではできない
            if (dropInfo.Data is IBoxData dropBoxData &&
                dropBoxData.FreeSpace == FreeSpace.FreeSpace)
            {
                // Only IBoxData sources are tested here, so a dragged IPlayerData passes this
                // check.
                return;
            }

            dropInfo.Effects = DragDropEffects.Move;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }


        /// <summary>
        /// ドロップした場合
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop(IDropInfo dropInfo)
        {
            Log4netExtentions.MethodStart(this.Log);

            // Tests the concrete BoxData type, so a target that only implements IBoxData returns
            // here without swapping.
            if (dropInfo.TargetItem is not BoxData)
            {
                return;
            }

            this.OrgBoxData = dropInfo.Data as IBoxData;
            this.NewBoxData = dropInfo.TargetItem as IBoxData;

            // 入替え実行
            this.ReLocationRtn();
        }
        

        /// <summary>
        /// ドラッグ開始時
        /// </summary>
        /// <param name="dragInfo">ドラッグ情報</param>
        public void StartDrag(IDragInfo dragInfo)
        {
            // 既定のドラッグ開始処理
            new DefaultDragHandler().StartDrag(dragInfo);
        }


        /// <summary>
        /// ドラッグの開始が可能かどうか
        /// </summary>
        /// <param name="dragInfo"></param>
        /// <returns></returns>
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            // 選手データはドラッグ開始できる
            if (dragInfo.SourceItem is IPlayerData)
            {
                // Player records may be dragged as they are.
                return true;
            }

            // 選手配置の場合は、選手がいればドラッグ開始できる
            if (dragInfo.SourceItem is IBoxData boxData &&
                boxData.PlayerNo != Consts.PlayerNotSet)
            {
                // A box can be dragged only while it holds a player.
                return true;
            }

            // Empty boxes and any other item cannot start a drag.
            return false;
        }


        /// <summary>
        /// ドロップ後の処理(使わない)
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Dropped(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// ドラッグ終了時(使わない)
        /// </summary>
        /// <param name="operationResult"></param>
        /// <param name="dragInfo"></param>
        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        /// <summary>
        /// ドラッグキャンセル時(使わない)
        /// </summary>
        public void DragCancelled()
        {
        }

        /// <summary>
        /// ドロップに失敗した場合の例外処理
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public bool TryCatchOccurredException(Exception exception)
        {
            Log.Error("ドラッグアンドドロップ中にエラー");
            Log.ErrorExt(exception);

            // The exception is logged first, and returning true reports it to the drag-drop
            // library as handled.
            return true;
        }
        #endregion

    }
}
