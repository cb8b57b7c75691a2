using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TMApp.Models {
  /// <summary>
  /// Application Settings
  /// </summary>
  public interface IBaseSetting : INotifyDataErrorInfo {
    /// <summary>
    /// Game Name (Read Only)
    /// </summary>
    string GameName { get; set; }
    /// <summary>
    /// Hole Name
    /// </summary>
    string HoleName { get; set; }
    /// <summary>
    /// FromDay (Read Only)
    /// </summary>
    DateTime FromDay { get; set; }
    /// <summary>
    /// ToDay (Read Only)
    /// </summary>
    DateTime ToDay { get; set; }
    /// <summary>
    /// GAME DIRECTORY (Read Only)
    /// </summary>
    string GameFormat { get; set; }
    /// <summary>
    /// 組数および予備 (Read Only)
    /// </summary>
    int? Groups { get; set; }
    /// <summary>
    /// Remaining is the nullable, editable value; Remainings is read-only and never null.
    /// </summary>
    int? Remaining { get; set; }
    int Remainings { get; }
    /// <summary>
    /// アクセスしようしようとした番号およびファイルが存在しない場合作成する
    /// </summary>
    List<string> Tables { get; }
    string TablePrefix { get; set; }
    /// <summary>
    /// 調書などへの印刷に使用する会場名および施主名
    /// </summary>
    string PlaceName { get; set; }
    /// <summary>
    /// ソートプライオリティ
    /// </summary>
    GameMatchOrderPriority GameMatchOrder { get; set; }
    /// <summary>
    /// クラス不使用 true
    /// </summary>
    UseClassStatus UseClass { get; set; }
    /// <summary>
    /// 得点勝利上がり
    /// </summary>
    int? WinPoint { get; set; }
    /// <summary>
    /// 1桁の組・番号は1桁、それ以外は２桁
    /// </summary>
    int W1MaxKumiOfNumber { get; set; }
    /// <summary>
    /// 試合形式とその対戦数
    /// </summary>
    Dictionary<string, int> GameFormatNum { get; }
    /// <summary>
    /// Separate from the HasErrors that INotifyDataErrorInfo supplies, so class errors are tracked
    /// and cleared on their own.
    /// </summary>
    bool ClassHasError { get; set; }
    PlayoffStatus Playoff { get; set; }
    bool PlayerInfoLeave { get; set; }
    /// <summary>
    /// ファイルで保存するか自身のファイルを修正する場合にはクローンを作って修正
    /// </summary>
    IBaseSetting Clone();

    /// <summary>
    /// Declared here rather than inherited from INotifyPropertyChanged; INotifyDataErrorInfo brings
    /// only ErrorsChanged.
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;
  }
  
  /// <summary>
  /// Loads, initialises and saves an IBaseSetting; only SetBaseSettings reports success, the others
  /// return nothing.
  /// </summary>
  public interface IBaseSettingMethod {
    /// <summary>
    /// Setting情報を取得
    /// </summary>
    void GetBaseSetting(IBaseSetting baseSetting);
    /// <summary>
    /// メニュー初期位置を取得
    /// </summary>
    void InitValue(IBaseSetting baseSetting);
    /// <summary>
    /// ファイルに保存
    /// </summary>
    void SaveValue(IBaseSetting baseSetting);
    /// <summary>
    /// 設定ファイルを開く
    /// </summary>
    void DatabaseOpen();
    /// <summary>
    /// 設定ファイルを閉じる
    /// </summary>
    void DatabaseClose();
    /// <summary>
    /// 設定情報を更新する
    /// </summary>
    bool SetBaseSettings();
  }
}
