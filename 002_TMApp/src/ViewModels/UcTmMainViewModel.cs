/*
 * Shows the tournament bracket for one group (Kumi) at a time, with zoom and either printing or
 * Excel export. Initialize builds the group list from 1 to Groups, picks the bracket page from
 * BaseSetting.GameFormat and shows the print-all button only when there are two or more groups.
 * The shared TmSelect carries the current Kumi. Printing or exporting every group switches Kumi
 * through each group with DispUpdateFlag off, then restores the original Kumi and turns updates
 * back on.
 */
namespace TMApp.ViewModels;

/// <summary>
/// トーナメント表出力ビューのビューモデル
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class UcTmMainViewModel : BindableBase {
    #region プロパティ

    /// <summary>
    /// 基本設定情報
    /// </summary>
    [Dependency]
    public IBaseSetting? BaseSetting { get; set; }

    /// <summary>
    /// log4net
    /// </summary>
    [Dependency]
    public ILog? Log { get; set; }

    /// <summary>
    /// トーナメント表出力情報
    /// </summary>
    [Dependency]
    public ITmSelect? TmSelect { get; set; }

    /// <summary>
    /// UnityContainer
    /// </summary>
    [Dependency]
    public IContainerProvider? Container { get; set; }

    /// <summary>
    /// すべてを印刷ボタンの表示フラグ
    /// プロパティ
    /// </summary>
    private bool allPrintButtonVisibility;
    public bool AllPrintButtonVisibility {
        get => allPrintButtonVisibility;
        set => SetProperty(ref allPrintButtonVisibility, value);
    }

    /// <summary>
    /// トーナメント表出力のフレームソース
    /// プロパティ
    /// </summary>
    private string tmFrameSource;
    public string TmFrameSource {
        get => tmFrameSource;
        set => SetProperty(ref tmFrameSource, value);
    }

    /// <summary>
    /// コンボボックス組プロパティ
    /// </summary>
    private List<KumiList> kumiLists = [];
    public List<KumiList> KumiLists {
        get => kumiLists;
        private set => SetProperty(ref kumiLists, value);
    }

    /// <summary>
    /// 画面表示倍率
    /// </summary>
    private double scaleValue = 0.8;
    public double ScaleValue {
        get => scaleValue;
        set => SetProperty(ref scaleValue, value);
    }

    /// <summary>
    /// Excel印刷モードフラグ
    /// </summary>
    private bool excelPrintFlg;

    /// <summary>
    /// Excel印刷モードフラグ
    /// プロパティ
    /// </summary>
    public bool ExcelPrintFlg {
        get => excelPrintFlg;
        set => SetProperty(ref excelPrintFlg, value);
    }

    /// <summary>
    /// ダイアログサービス
    /// </summary>
    [Dependency]
    public IDialogService? DialogService { get; set; }

    #endregion

    /// <summary>
    /// No constructor injection: every dependency arrives through the Dependency properties before
    /// Initialize runs.
    /// </summary>
    public UcTmMainViewModel() {
    }

    /// <summary>
    /// 初期処理
    /// </summary>
    [InjectionMethod]
    public void Initialize() {
        // The view starts on group 1.
        TmSelect.Kumi = 1;
        // When BaseSetting is null the lifted comparison is false and no groups are added. With
        // Groups = 3 the entries are "1 組" to "3 組", each keyed by its number as text. They go
        // straight into the backing list, so no change notification is raised.
        for(int i = 1; i <= BaseSetting?.Groups; i++) {
            kumiLists.Add(new KumiList() { Kumi = i.ToString(CultureInfo.CurrentCulture), KumiName = $"{i} 組" });
        }
        //トーナメント表のフレームソース選択
        TmFrameSource = "/Views/Reports/UcTm" + BaseSetting.GameFormat.ToLower(CultureInfo.CurrentCulture) + ".xaml";

        // 全印刷ボタン ボタンビジビリティ
        AllPrintButtonVisibility = BaseSetting?.Groups >= 2;
    }

    /// <summary>
    /// トーナメント表印刷
    /// </summary>
    private DelegateCommand<string>? tmPrint;
    public DelegateCommand<string>? TmPrint =>
        tmPrint ?? (tmPrint = new DelegateCommand<string>(ExecuteTmPrint));

    /// <summary>
    /// トーナメント印刷処理
    /// </summary>
    /// <param name="param">組み合わせ印刷オプション　null:選択組　"all":全部</param>
    private void ExecuteTmPrint(string param) {
        // With the Excel flag set the bracket is exported to Excel; otherwise it is sent to the
        // printer.
        if(excelPrintFlg){
            // EXCEL 出力
            // 出力クラス開始
            ITmExcelPrintMethod excelPrintMethod = Container.Resolve<ITmExcelPrintMethod>();
            // 印刷パラメタ設定
            ITmExcelParam prm = Container.Resolve<ITmExcelParam>();
            prm.PointDisp = TmSelect.PointDisp;
            // 出力データ準備
            if(string.IsNullOrEmpty(param)){
                // An empty parameter exports one block, for the current selection only.
                ITmExcelBlock vm = excelPrintMethod.GetVmInstance();
                prm.BlockItems.Add(vm);
            } else {
                // For "all", Kumi is set to each group in turn before its block is built, so each
                // block is for that group. The original group is restored afterwards and display
                // updates are off meanwhile.
                int orgKumi = TmSelect.Kumi;
                TmSelect.DispUpdateFlag = false;
                foreach(KumiList klist in KumiLists) {
                    // 対象組を印刷処理データに入れ込む
                    TmSelect.Kumi = int.Parse(klist.Kumi, CultureInfo.CurrentCulture);
                    ITmExcelBlock vm = excelPrintMethod.GetVmInstance();
                    prm.BlockItems.Add(vm);
                }
                TmSelect.Kumi = orgKumi;
                TmSelect.DispUpdateFlag = true;
            }
            // パラメータ設定
            excelPrintMethod.TmExcelParam = prm;
            // 出力先取得
            excelPrintMethod.OutputPath = excelPrintMethod.GetOutputPath();
            // An empty output path ends the command without exporting anything.
            if(excelPrintMethod.OutputPath.IsNullOrEmpty()){
                return;
            }
            // プロセスへ引渡・起動
            if(DialogService.ShowDialogRunning(excelPrintMethod.ExcelPrint)){
                // 正常終了
                DialogService.ShowMessageInfo("Excel出力が終わりました。");
            }else{
                // 異常終了
                DialogService.ShowMessageErr("Excel出力で異常が発生しました。");
            }
        } else {
            // 印刷クラス開始
            IViewToPrint prc = Container.Resolve<IViewToPrint>();
            // 印刷パラメタ設定
            prc.PageMediaSizeName = PageMediaSizeName.ISOA4;
            prc.PageOrientation = PageOrientation.Landscape;
            // Built from the same lowercased GameFormat as the displayed page, so the printed view
            // matches the one on screen.
            prc.PrintViewClassName = "TMApp.Views.Reports.UcTm" + BaseSetting.GameFormat.ToLower(CultureInfo.CurrentCulture);
            // 印刷データ準備
            if(string.IsNullOrEmpty(param)) {
                // Prints only the current group.
                prc.PrintTournament();
            } else {
                // Print stays true and display updates stay off while every group in KumiLists is
                // printed; the original Kumi is put back afterwards.
                TmSelect.Print = true;
                TmSelect.DispUpdateFlag = false;
                int orgKumi = TmSelect.Kumi;
                prc.PrintTournament(KumiLists);
                TmSelect.Print = false;
                TmSelect.DispUpdateFlag = true;
                TmSelect.Kumi = orgKumi;
            }
        }
    }

    /// <summary>
    /// コンボボックスSelectコマンド
    /// </summary>
    private DelegateCommand<string>? kumiSelectCommand;
    public DelegateCommand<string>? KumiSelectCommand =>
        kumiSelectCommand ?? (kumiSelectCommand = new DelegateCommand<string>(ExecuteKumiSelectCommand));

    /// <summary>
    /// コンボボックスSelectコマンド実行メソッド
    /// </summary>
    /// <param name="parameter">Parameter</param>
    private void ExecuteKumiSelectCommand(string parameter) {
        Log.Info($"{nameof(KumiSelectCommand)} Start.");
        // The parameter is the group number as text; non-numeric text makes int.Parse throw a
        // FormatException.
        TmSelect.Kumi = int.Parse(parameter, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// 拡大ボタン押下
    /// </summary>
    private DelegateCommand? scaleUp;
    /// <summary>
    /// ObservesProperty re-evaluates CanExecute whenever ScaleValue changes, so the buttons enable
    /// and disable themselves.
    /// </summary>
    public DelegateCommand? ScaleUp =>
        scaleUp ?? (scaleUp = new DelegateCommand(
            ExecuteScaleUp, CanExecuteScaleUp)
            .ObservesProperty(() => ScaleValue));

    private void ExecuteScaleUp() {
        Log.Info($"{nameof(ScaleUp)} Start.");
        // Steps of 0.1; from the default 0.8, enlarging is allowed while the scale stays below 1.
        ScaleValue += 0.1;
    }

    /// <summary>
    /// 縮小ボタン押下
    /// </summary>
    private DelegateCommand? scaleDown;
    public DelegateCommand? ScaleDown =>
        scaleDown ?? (scaleDown = new DelegateCommand(
            ExecuteScaleDown,
            CanExecuteScaleDown)
            .ObservesProperty(() => ScaleValue));

    private void ExecuteScaleDown() {
        Log.Info($"{nameof(ScaleDown)} Start.");
        // Shrinking is allowed while the scale is above 0.2.
        ScaleValue -= 0.1;
    }

    private bool CanExecuteScaleUp() => ScaleValue < 1;

    private bool CanExecuteScaleDown() => ScaleValue > 0.2;
}
