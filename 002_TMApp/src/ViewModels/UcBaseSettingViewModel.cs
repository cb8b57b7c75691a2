/*
 * Backs a settings screen for base settings, the game format and an editable list of player ranks
 * (class name plus point), with commands to add, save, delete, reset from defaults and store
 * defaults. The constructor seeds two formats. Unity then injects the properties and runs
 * Initialize, which reads editability from AppStatus, hooks change handlers, loads ranks through
 * PlayerLankMethod and adds five formats when LicenseMethod.Check passes. IsEnabled and
 * IsHandyEnabled gate the add and default-class commands, and IsHandyEnabled is recomputed on
 * every AppStatus or BaseSetting change. Storage failures are shown through DialogService.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;
using TMApp.Views.Dialogs;
using Unity;

namespace TMApp.ViewModels
{
	/// <summary>
	/// One selectable format: its title goes into BaseSetting.GameFormat, Remainings lists the
	/// allowed Remaining values, and W1BoxCount is copied into W1MaxKumiOfNumber when the format is
	/// selected.
	/// </summary>
	public class GameFormatList
	{
		/// <summary>
		/// ゲームフォーマットのタイトル
		/// </summary>
		public string GameFormat { get; set; }

		/// <summary>
		/// ゲーム１マス目の選出世界数と残りの種類
		/// </summary>
		public List<int> Remainings { get; set; }

		/// <summary>
		/// ゲームフォーマットの１マス目に設定可能な世界数
		/// </summary>
		public int W1BoxCount { get; set; }
	}

	/// <summary>
	/// The region drops this view model when it navigates away, so each visit builds a new
	/// instance; the static handler fields below exist for that reason.
	/// </summary>
	[RegionMemberLifetime(KeepAlive = false)]
	public class UcBaseSettingViewModel : BindableBase
	{
		/// <summary>
		/// アプリケーションステータスを提供します。
		/// </summary>
		[Dependency]
		public IAppStatus AppStatus { get; set; }
		/// <summary>
		/// 基本設定情報を管理します。
		/// </summary>
		[Dependency]
		public IBaseSetting BaseSetting { get; set; }
		/// <summary>
		/// 基本設定情報のメソッドを管理します。
		/// </summary>
		[Dependency]
		public IBaseSettingMethod BaseSettingMethod { get; set; }
		/// <summary>
		/// プレイヤーランクのメソッドを管理します。
		/// </summary>
		[Dependency]
		public IPlayerLankMethod PlayerLankMethod { get; set; }
		/// <summary>
		/// ライセンス情報のメソッドを管理します。
		/// </summary>
		[Dependency]
		public ILicenseMethod LicenseMethod { get; set; }
		/// <summary>
		/// ログインスタンスを提供します。
		/// </summary>
		[Dependency]
		public log4net.ILog Log { get; set; }
		/// <summary>
		/// アプリケーション全体の設定情報を提供します。
		/// </summary>
		[Dependency]
		public AppSettings AppSettings { get; set; }
		/// <summary>
		/// DIコンテナからクラスを解決
		/// </summary>
		[Dependency]
		public IContainerProvider Container { get; set; }
		/// <summary>
		/// Shows the error and info messages raised by the save, delete and default-class commands.
		/// </summary>
		[Dependency]
		public IDialogService DialogService { get; set; }
		/// <summary>
		/// The AppStatus handler attached last. Each visit builds a new view model (KeepAlive =
		/// false), so Initialize detaches the previous one's through this field.
		/// </summary>
		private static System.ComponentModel.PropertyChangedEventHandler appStatusHandler;
		/// <summary>
		/// The BaseSetting handler attached last, detached the same way.
		/// </summary>
		private static System.ComponentModel.PropertyChangedEventHandler baseSettingHandler;

		/// <summary>
		/// DIコンテナでの構築が完了した後に呼び出します。
		/// </summary>
		[InjectionMethod]
		public void Initialize() 
		{
			// Runs after Unity has set every [Dependency] property, so this is the first point
			// where they can be used; the constructor cannot touch them.
			Title = AppStatus.AppName;

			// Editable unless Settings equals SettingOK; AppStatusChange instead tests for
			// SettingNO.
			IsEnabled = AppStatus.Settings != Consts.SettingOK;
			// Must follow the IsEnabled assignment, because it reads IsEnabled.
			SetIsHandyEnabled();

			// プロパティの変更時にイベントを発生させます。
			// Detach the handlers attached last before attaching this one's: the previous visit's
			// screen, which the region let go, or this one's when Initialize runs again. Only the
			// shown screen then follows the status and settings.
			AppStatus.PropertyChanged -= appStatusHandler;
			// The delegate is kept in a static field so that the next instance can remove exactly
			// this one; on the first run the removal above is given null and detaches nothing.
			appStatusHandler = AppStatusChange;
			AppStatus.PropertyChanged += appStatusHandler;
			BaseSetting.PropertyChanged -= baseSettingHandler;
			baseSettingHandler = BaseSettingChange;
			BaseSetting.PropertyChanged += baseSettingHandler;

			// クラスリストを取得する
			PlayerLanks = PlayerLankMethod.GetPlayerLank(LankDoubleCheck, PointDoubleCheck);

			// 基本設定情報を設定
			BaseSettings = BaseSetting;

			// インスタンスを解決
			PlayerLankNew = Container.Resolve<IPlayerLank>();

			// サブライセンスチェック
			if (LicenseMethod.Check())
			{
				// サブライセンスの場合

				// 残りの選出数を設定
				// フォーマットを初期化
				GameFormatLists.Add
				(
					new GameFormatList 
					{ 
						GameFormat = "8S", 
						Remainings = [1,2,4], 
						W1BoxCount = 8,
					}
				);
				// Each licensed format offers a longer Remainings list; for example, 16S allows 1,
				// 2, 4 or 8.
				GameFormatLists.Add
				(
					new GameFormatList 
					{ 
						GameFormat = "16S", 
						Remainings = [1,2,4,8], 
						W1BoxCount = 16,
					}
				);
				GameFormatLists.Add
				(
					new GameFormatList 
					{ 
						GameFormat = "32S", 
						Remainings = [1,2,4,8,16], 
						W1BoxCount = 32,
					}
				);
				// The W formats allow values that are not powers of two, such as 3 and 6.
				GameFormatLists.Add
				(
					new GameFormatList 
					{ 
						GameFormat = "8W", 
						Remainings = [1,2,3,4], 
						W1BoxCount = 8,
					}
				);
				GameFormatLists.Add
				(
					new GameFormatList 
					{ 
						GameFormat = "16W", 
						Remainings = [1,2,3,4,6,8], 
						W1BoxCount = 16,
					}
				);
			}


		}

		/// <summary>
		/// 初期化
		/// </summary>
		public UcBaseSettingViewModel() 
		{
			// Only 2S and 4S exist without the sublicense; Initialize appends the rest, so their
			// indexes stay 0 and 1 in both cases.
			GameFormatLists =
			[
				new GameFormatList 
				{ 
					GameFormat = "2S", 
					Remainings = [1], 
					W1BoxCount = 2,
				},
				new GameFormatList 
				{ 
					GameFormat = "4S", 
					Remainings = [1,2], 
					W1BoxCount = 4,
				},			
			];

			_nokoriList = new();

			// Starting at 1 means the zero test in CanExecutePlayerLankNewAdd passes until a point
			// edit copies a value in.
			PointNew = 1;
		}

		/// <summary>
		/// Any property change on AppStatus re-derives both flags; the commands that observe
		/// IsEnabled and IsHandyEnabled then re-query CanExecute.
		/// </summary>
		private void AppStatusChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// 編集可能プロパティを制御します。
			IsEnabled = AppStatus.Settings == Consts.SettingNO;

			SetIsHandyEnabled();
		}
		private void BaseSettingChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			SetIsHandyEnabled();
		}
		private void SetIsHandyEnabled()
		{
			// Both conditions are required: a read-only screen disables rank editing even when
			// classes are in use.
			IsHandyEnabled = IsEnabled && BaseSetting.UseClass == UseClassStatus.Use;
		}

		#region　プロパティ

		/// <summary>
		/// ゲームフォーマットリストを返します。
		/// </summary>
		public List<GameFormatList> GameFormatLists
		{
			get { return gameFormatLists; }
			private set { SetProperty(ref gameFormatLists, value); }
		}
		private List<GameFormatList> gameFormatLists;

		/// <summary>
		/// 基本設定情報を返します。
		/// </summary>
		public IBaseSetting BaseSettings
		{
			get { return baseSettings; }
			set { SetProperty(ref baseSettings, value); }
		}
		private IBaseSetting baseSettings;

		/// <summary>
		/// ゲーム１マス目の選出世界数と残りの種類を返します。
		/// </summary>
		public GameFormatList GameFormatListSelect
		{
			get { return gameFormatListSelect; }
			set 
			{
				// BaseSetting is updated before the change is raised; a null selection clears
				// GameFormat but leaves W1MaxKumiOfNumber unchanged.
				BaseSetting.GameFormat = value?.GameFormat;
				if (value != null) BaseSetting.W1MaxKumiOfNumber = value.W1BoxCount;

				SetProperty(ref gameFormatListSelect, value); 
			}
		}
		private GameFormatList gameFormatListSelect;

		/// <summary>
		/// ゲーム１マス目のインデックスを返します。
		/// </summary>
		public int GameFormatListSelectIndex
		{
			// Derived from BaseSetting.GameFormat rather than the backing field, which the setter
			// writes and this getter ignores. Example: "16S" gives 3 in the licensed list and -1
			// in the unlicensed one.
			get { return GameFormatLists.FindIndex(x => x.GameFormat == BaseSetting.GameFormat); }
			set { SetProperty(ref gameFormatListSelectIndex, value); }
		}
		private int gameFormatListSelectIndex;

		/// <summary>
		/// 残ゲーム数を返します。
		/// </summary>
		public ObservableCollection<int> NokoriList
		{
			get { return _nokoriList; }
			private set	{ SetProperty(ref _nokoriList, value); }
		}
		private ObservableCollection<int> _nokoriList;

		/// <summary>
		/// 残ゲーム数リストのインデックスを返します。
		/// </summary>
		public int NokoriListSelectedIndex
		{
			// -1 when BaseSetting.GameFormat matches no entry (GameFormatListSelectIndex is then -1).
			get { return GameFormatLists.ElementAtOrDefault(GameFormatListSelectIndex)?.Remainings.FindIndex(x => x == BaseSetting.Remaining) ?? -1;  }
			set { SetProperty(ref nokoriListSelectedIndex, value); }
		}
		private int nokoriListSelectedIndex;

		/// <summary>
		/// プレイヤーランク一覧を返します。
		/// </summary>
		public ObservableCollection<IPlayerLank> PlayerLanks
		{
			get { return playerLanks; }
			private set { SetProperty(ref playerLanks, value); }
		}
		private ObservableCollection<IPlayerLank> playerLanks;

		/// <summary>
		/// 選択行
		/// </summary>
		public IPlayerLank SelectPlayerLank
		{
			get { return selectPlayerLank; }
			set	{ SetProperty(ref selectPlayerLank, value); }
		}
		private IPlayerLank selectPlayerLank;

		/// <summary>
		/// True when no other rank (different ID) already uses the name. With rank ID 1 named "A",
		/// checking "A" for ID 1 gives true and for ID 2 gives false. It is handed to GetPlayerLank
		/// and to each new PlayerLank so that entries validate against this list.
		/// </summary>
		private bool LankDoubleCheck(string value, int id)
		{
			// nullは重複対象外
			if (PlayerLanks == null) return true;

			return !PlayerLanks.Any(p => p.ID != id && p.ClassName == value);
		}
		/// <summary>
		/// The point counterpart of LankDoubleCheck, with the same rule that a rank never conflicts
		/// with itself.
		/// </summary>
		private bool PointDoubleCheck(int value, int id)
		{
			// nullは重複対象外
			if (PlayerLanks == null) return true;

			return !PlayerLanks.Any(p => p.ID != id && p.Point == value);
		}

		/// <summary>
		/// プレイヤーランクを返します。
		/// </summary>
		public IPlayerLank PlayerLankNew
		{
			get { return playerLankNew; }
			set { SetProperty(ref playerLankNew, value); }
		}
		private IPlayerLank playerLankNew;

		private DelegateCommand playerLankClassNameEditing;
		/// <summary>
		/// プレイヤークラス名入力時にイベントを制御します。
		/// </summary>
		public DelegateCommand PlayerLankClassNameEditing
		{ 
			get { return playerLankClassNameEditing ?? (playerLankClassNameEditing = new DelegateCommand(ExecutePlayerLankClassNameEditing)); }
		}
		private void ExecutePlayerLankClassNameEditing()
		{
			// Copying the name raises PropertyChanged on ClassNameNew, which makes
			// PlayerLankNewAdd re-check CanExecute.
			ClassNameNew = PlayerLankNew.ClassName;
		}

		/// <summary>
		/// プレイヤークラス名を返します。
		/// </summary>
		public string ClassNameNew
		{
			get { return classNameNew; }
			set { SetProperty(ref classNameNew, value); }
		}
		private string classNameNew;

		private DelegateCommand playerLankPointEditing;
		/// <summary>
		/// プレイヤークラスポイント入力時にイベントを制御します。
		/// </summary>
		public DelegateCommand PlayerLankPointEditing
		{
			get { return playerLankPointEditing ?? (playerLankPointEditing = new DelegateCommand(ExecutePlayerLankPointEditing)); }
		}
		private void ExecutePlayerLankPointEditing()
		{
			// A missing point becomes 0, which CanExecutePlayerLankNewAdd treats as not addable.
			PointNew = PlayerLankNew.Point ?? 0;
		}

		/// <summary>
		/// プレイヤークラスポイントを返します。
		/// </summary>
		public int PointNew
		{
			get { return pointNew; }
			set { SetProperty(ref pointNew, value); }
		}
		private int pointNew;

		/// <summary>
		/// タイトルを返します。
		/// </summary>
		public string Title
		{
			get { return title; }
			set { SetProperty(ref title, value); }
		}
		private string title;

		/// <summary>
		/// 編集可能プロパティを返します。
		/// </summary>
		public bool IsEnabled
		{
			get { return isEnabled; }
			set	{ SetProperty(ref isEnabled, value); }
		}
		private bool isEnabled;

		/// <summary>
		/// クラス利用による編集可能プロパティを返します。
		/// </summary>
		public bool IsHandyEnabled
		{
			get { return isHandyEnabled; }
			set { SetProperty(ref isHandyEnabled, value); }
		}
		private bool isHandyEnabled = false;

		private DelegateCommand playerLankNewAdd;
		/// <summary>
		/// 新クラス設定ボタン押下時にイベントを制御します。
		/// </summary>
		public DelegateCommand PlayerLankNewAdd
		{
			// Only ClassNameNew and PointNew are observed, so changes to IsEnabled or
			// IsHandyEnabled reach this command only through an explicit RaiseCanExecuteChanged,
			// as in ExecuteDataSaveCommand.
			get { return playerLankNewAdd ?? (playerLankNewAdd = new DelegateCommand(ExecutePlayerLankNewAdd, CanExecutePlayerLankNewAdd)
				.ObservesProperty(() => ClassNameNew)
				.ObservesProperty(() => PointNew)); }
		}
		private void ExecutePlayerLankNewAdd()
		{
			// Built directly instead of resolved from the container, with the duplicate checks
			// attached so that later edits validate against the list.
			var plank = new PlayerLank
			{ 
				LankCheckFunc = LankDoubleCheck,
				PointCheckFunc = PointDoubleCheck,
				ClassName = PlayerLankNew.ClassName,
				Point = PlayerLankNew.Point,
			};

			// The whole list is saved after the add, not just the new entry.
			PlayerLanks.Add(plank);

			PlayerLankMethod.SaveValue(PlayerLanks);
		}
		private bool CanExecutePlayerLankNewAdd() 
		{ 
			// これらはRaiseCanExecuteChangedイベントより呼び出そうエラーなし。
			if (string.IsNullOrEmpty(ClassNameNew)) return false;
			if (PointNew == 0) return false;
			// Blocks when any existing rank shares either the name or the point. With ("Gold", 10)
			// present, ("Silver", 10) is refused. It compares PlayerLankNew's values, not the
			// copies in ClassNameNew and PointNew.
			return !PlayerLanks!.Any(x => x.ClassName == PlayerLankNew.ClassName || x.Point == PlayerLankNew.Point) 
				&& !PlayerLankNew.HasErrors && IsEnabled && IsHandyEnabled;
		}

		private DelegateCommand dataSaveCommand;
		/// <summary>
		/// 基本設定情報を保存します。
		/// </summary>
		public DelegateCommand DataSaveCommand
		{ 
			get { return dataSaveCommand ?? (dataSaveCommand = new DelegateCommand(ExecuteDataSaveCommand)); }
		}
		private void ExecuteDataSaveCommand()
		{
			// Only SQLiteException is caught; any other failure propagates to the caller.
			try
			{
				// エラーチェック
				if (BaseSetting.HasErrors) return;

				// Validation errors return above without saving or showing a message.
				BaseSettingMethod.SaveValue(BaseSetting);

				// クラスストの状態の再評価を行う
				PlayerLankNewAdd.RaiseCanExecuteChanged();
			}
			catch (SQLiteException)
			{
				// メッセージダイアログを表示する
				DialogService.ShowMessageErr("値の保存で異常が発生しました。", AppStatus.AppName);
			}
		}

		private DelegateCommand savePlayerLanks;
		/// <summary>
		/// プレイヤーランクを保存します。
		/// </summary>
		public DelegateCommand SavePlayerLanks
		{ 
			get { return savePlayerLanks ?? (savePlayerLanks = new DelegateCommand(ExecuteSavePlayerLanks)); }
		}
		private void ExecuteSavePlayerLanks()
		{
			try
			{
				// nullチェック
				if (SelectPlayerLank == null) return;

				// エラーチェック
				if (SelectPlayerLank.HasErrors) 
				{
					// Records the failure on BaseSetting and stops, so no rank is written while
					// the selected row is invalid.
					BaseSetting.ClassHasError = true;
					return;
				}

				BaseSetting.ClassHasError = false;

				// 保存
				PlayerLankMethod.SaveValue(PlayerLanks);

				// クラスリストを取得する
				PlayerLanks.Clear();
				// Reloads after saving so the list matches what is stored, and replaces the
				// collection instance along with its check functions.
				PlayerLanks = PlayerLankMethod.GetPlayerLank(LankDoubleCheck, PointDoubleCheck);
			}
			catch (SQLiteException)
			{
				// メッセージダイアログを表示する
				DialogService.ShowMessageErr("クラスの保存で異常が発生しました。", AppStatus.AppName);
			}
		}


		private DelegateCommand setDefaultClass;
		/// <summary>
		/// デフォルトクラスをプレイヤーランクに設定します。
		/// </summary>
		public DelegateCommand SetDefaultClass
		{ 
			get { return setDefaultClass ?? (setDefaultClass = new DelegateCommand(ExecuteSetDefaultClass, CanExecuteSetDefaultClass)
				.ObservesProperty(() => IsEnabled)
				.ObservesProperty(() => IsHandyEnabled)); }
		}
		private void ExecuteSetDefaultClass()
		{
			// クラスリストを端末保存の内容に合わせる
			PlayerLanks.Clear();
			// Rebuilds the list from the default items in AppSettings, resolving each rank from
			// the container.
			foreach (var lank in AppSettings.DefaultClass.ClassItem)
			{
				var plank = Container.Resolve<IPlayerLank>();
				plank.ClassName = lank.ClassName;
				plank.Point = lank.ClassPoint;

				// ClassNameがnullでない状態でPointが代入されなければならない。
				PlayerLanks.Add(plank);
			}

			// The store is overwritten with the default list just built.
			PlayerLankMethod.SaveValue(PlayerLanks);
		}
		private bool CanExecuteSetDefaultClass() 
		{
			// Also needs at least one default item; that count is not observed, so
			// ExecuteSaveDefaultClass raises CanExecuteChanged after it stores defaults.
			return IsEnabled && IsHandyEnabled && AppSettings.DefaultClass.ClassItem.Count > 0;
		}


		private DelegateCommand saveDefaultClass;
		/// <summary>
		/// プレイヤーランクをデフォルトクラスとして保存します。
		/// </summary>
		public DelegateCommand SaveDefaultClass
		{ 
			get { return saveDefaultClass ?? (saveDefaultClass = new DelegateCommand(ExecuteSaveDefaultClass, CanExecuteSaveDefaultClass)
				.ObservesProperty(() => IsEnabled)
				.ObservesProperty(() => IsHandyEnabled)); }
		}
		private void ExecuteSaveDefaultClass()
		{
			// DefaultClass.ClassItemを変更してもPlayerLanksが変更されなくて、
			// テキストボックスが残されているときがある。
			// なので、デフォルトクラスリストをクリアしてから追加する
			AppSettings.DefaultClass.ClassItem.Clear();
			foreach(var item in PlayerLanks)
			{
				// Ranks with validation errors are left out of the defaults, and so are ranks
				// without a point below.
				if (item.HasErrors) continue;

				ClassItem? ci = null;
				if (item.Point != null)
				{
					ci = Container.Resolve<ClassItem>();
					ci.ClassName = item.ClassName!;
					ci.ClassPoint = item.Point!.Value;
					AppSettings.DefaultClass.ClassItem.Add(ci);
				}
			}

			// ファイルに設定を保存する
			if (Consts.SaveAppSettings(Log, AppSettings))
			{
				// セットボタンを有効化する
				SetDefaultClass.RaiseCanExecuteChanged();
				// The success message appears only when Consts.SaveAppSettings reports true;
				// otherwise the error branch shows one.
				DialogService.ShowMessageInfo("保存しました。", AppStatus.AppName);
			}
			else
			{
				DialogService.ShowMessageErr("保存で異常が発生しました。", AppStatus.AppName);
			}
		}
		private bool CanExecuteSaveDefaultClass() 
		{
			return IsEnabled && IsHandyEnabled;
		}


		private DelegateCommand lankDeleteKeyEvent;
		/// <summary>
		/// キー押下時にイベントを制御します。
		/// </summary>
		public DelegateCommand LankDeleteKeyEvent
		{ 
			get { return lankDeleteKeyEvent ?? (lankDeleteKeyEvent = new DelegateCommand(ExecuteLankDeleteKeyEvent)); }
		}
		/// <summary>
		/// The store is deleted from first, so if that throws, the row stays in the list and an
		/// error message with no title is shown.
		/// </summary>
		private void ExecuteLankDeleteKeyEvent()
		{
			try
			{
				// データを削除する
				PlayerLankMethod.DeleteValue(selectPlayerLank);

				// リストから削除した値を消す
				PlayerLanks.Remove(selectPlayerLank);
			}
			catch (Exception)
			{
				// メッセージダイアログを表示する
				DialogService.ShowMessageErr(Resources.BaseSetting_SaveError, null);
			}
		}

		#endregion

	}
}
