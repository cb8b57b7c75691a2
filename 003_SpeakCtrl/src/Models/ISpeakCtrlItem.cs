using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// 発声文章に差し込む名前と地点を表します。名前は二人分（添字0と1）を持ちます。
    /// </summary>
    public interface ISpeakCtrlItem : INotifyPropertyChanged
    {
        /// <summary>
        /// 敵チーム名を配列で表す値を取得します。
        /// </summary>
        ObservableCollection<string> TeamName { get; }

        /// <summary>
        /// 敵選手名姓を配列で表す値を取得します。
        /// </summary>
        ObservableCollection<string> LastName { get; }

        /// <summary>
        /// 敵選手名名を配列で表す値を取得します。
        /// </summary>
        ObservableCollection<string> FirstName { get; }

        /// <summary>
        /// 地点を表す値を取得または設定します。
        /// </summary>
        string Place { get; set; }

        /// <summary>
        /// 地点名を表す値を取得または設定します。
        /// </summary>
        string PlaceName { get; set; }
    }
}
