/*
 * Holds the names and place used to fill an announcement template. TeamName, LastName and
 * FirstName each hold two entries, one per side, and Place and PlaceName are single strings. The
 * constructor gives every collection two empty strings, so indexes 0 and 1 always exist for
 * ChangeWording's lookups. The collection setters are private, so callers edit the contents rather
 * than replacing the collections.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeakCtrlItem クラスで使用し、コーリングの最新情報を保持します。
    /// </summary>
    public class SpeakCtrlItem : BindableBase, ISpeakCtrlItem
    {
        /// <summary>
        /// SpeakCtrlItem クラスで使用します。
        /// </summary>
        public SpeakCtrlItem()
        {
            // 棒読みちゃんで配列処理ができないため、一行ずつObservableCollectionに追加する。
            var observableCol = new ObservableCollection<string>();
            // Each collection gets exactly two empty entries. Example: after construction TeamName
            // is ["", ""], and ChangeWording turns {0} into an empty string because nothing is
            // appended to an empty team name.
            foreach (var val in Enumerable.Repeat("", 2))
            {
                observableCol.Add(val);
            }
            // The setter is called once per collection, so each property raises one change
            // notification during construction.
            TeamName = observableCol;

            observableCol = new ObservableCollection<string>();
            foreach (var val in Enumerable.Repeat("", 2))
            {
                observableCol.Add(val);
            }
            LastName = observableCol;

            observableCol = new ObservableCollection<string>();
            foreach (var val in Enumerable.Repeat("", 2))
            {
                observableCol.Add(val);
            }
            FirstName = observableCol;
        }

        #region 変数宣言==========
        /// <summary>
        /// 敵チーム名
        /// </summary>
        private ObservableCollection<string> teamName;

        /// <summary>
        /// 敵選手名姓
        /// </summary>
        private ObservableCollection<string> lastName;

        /// <summary>
        /// 敵選手名名
        /// </summary>
        private ObservableCollection<string> firstName;

        /// <summary>
        /// 地点
        /// </summary>
        private string place;

        /// <summary>
        /// 地点名
        /// </summary>
        private string placeName;
        #endregion ==================

        #region プロパティ==========
        /// <summary>
        /// 敵チーム名を配列で表す値を取得または設定します。
        /// </summary>
        public ObservableCollection<string> TeamName
        {
            get { return this.teamName; }
            // Being private, the setter can only be used by the constructor, so the collection
            // object bound to the view never changes.
            private set { SetProperty(ref this.teamName, value); }
        }

        /// <summary>
        /// 敵選手名姓を配列で表す値を取得または設定します。
        /// </summary>
        public ObservableCollection<string> LastName
        {
            get { return this.lastName; }
            private set { SetProperty(ref this.lastName, value); }
        }

        /// <summary>
        /// 敵選手名名を配列で表す値を取得または設定します。
        /// </summary>
        public ObservableCollection<string> FirstName
        {
            get { return this.firstName; }
            private set { SetProperty(ref this.firstName, value); }
        }

        /// <summary>
        /// 地点を表す値を取得または設定します。
        /// </summary>
        public string Place
        {
            get { return this.place; }
            set { SetProperty(ref this.place, value); }
        }

        /// <summary>
        /// 地点名を表す値を取得または設定します。
        /// </summary>
        public string PlaceName
        {
            get { return this.placeName; }
            set { SetProperty(ref this.placeName, value); }
        }
        #endregion ==================

    }
}
