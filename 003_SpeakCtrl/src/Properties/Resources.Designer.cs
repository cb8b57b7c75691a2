namespace SpeakCtrl.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SpeakCtrl.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対し、
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   {0}、{3}、{6}
        ///よろしく。
        ///{1}！{2}参戦！
        ///{4}！{5}参戦！
        ///地点：{6}
        /// に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DefaultGameStartCall {
            get {
                return ResourceManager.GetString("DefaultGameStartCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   新規設定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DefaultPatternName {
            get {
                return ResourceManager.GetString("DefaultPatternName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        internal static string DefaultStandByCall {
            get {
                return ResourceManager.GetString("DefaultStandByCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}！{1}様が名前を入力してくだされ。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NameNullError {
            get {
                return ResourceManager.GetString("NameNullError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}！{1}様がゲーム開始にお喋りを入力してくだされ。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NotInputSpeakGameStart {
            get {
                return ResourceManager.GetString("NotInputSpeakGameStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}！{1}様が待機中にお喋りを入力してくだされ。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NotInputSpeakStandby {
            get {
                return ResourceManager.GetString("NotInputSpeakStandby", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}！{1}様が地点を入力してくだされ。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string PlaceNullError {
            get {
                return ResourceManager.GetString("PlaceNullError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        internal static string SpeakStatusTypeRun {
            get {
                return ResourceManager.GetString("SpeakStatusTypeRun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        internal static string SpeakStatusTypeStop {
            get {
                return ResourceManager.GetString("SpeakStatusTypeStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///    に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string SpeakStatusTypeWait {
            get {
                return ResourceManager.GetString("SpeakStatusTypeWait", resourceCulture);
            }
        }
    }
}
