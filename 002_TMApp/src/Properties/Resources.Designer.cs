namespace TMApp.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TMApp.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string App_E001 {
            get {
                return ResourceManager.GetString("App_E001", resourceCulture);
            }
        }
        
        public static string App_GetDataError {
            get {
                return ResourceManager.GetString("App_GetDataError", resourceCulture);
            }
        }
        
        public static string AutoSpeakError {
            get {
                return ResourceManager.GetString("AutoSpeakError", resourceCulture);
            }
        }
        
        public static string AutoSpeakNullNameError {
            get {
                return ResourceManager.GetString("AutoSpeakNullNameError", resourceCulture);
            }
        }
        
        public static string AutoSpeakNullPlaceError {
            get {
                return ResourceManager.GetString("AutoSpeakNullPlaceError", resourceCulture);
            }
        }
        
        public static string AutoSpeakNullPlaceQuestion {
            get {
                return ResourceManager.GetString("AutoSpeakNullPlaceQuestion", resourceCulture);
            }
        }
        
        public static string BaseSetting_SaveError {
            get {
                return ResourceManager.GetString("BaseSetting_SaveError", resourceCulture);
            }
        }
        
        public static string BoxAutoSetComplete {
            get {
                return ResourceManager.GetString("BoxAutoSetComplete", resourceCulture);
            }
        }
        
        public static string CsvColumnError {
            get {
                return ResourceManager.GetString("CsvColumnError", resourceCulture);
            }
        }
        
        public static string CsvFileSelectText {
            get {
                return ResourceManager.GetString("CsvFileSelectText", resourceCulture);
            }
        }
        
        public static string CsvFillter {
            get {
                return ResourceManager.GetString("CsvFillter", resourceCulture);
            }
        }
        
        public static string CsvFillterName {
            get {
                return ResourceManager.GetString("CsvFillterName", resourceCulture);
            }
        }
        
        public static string DataFileAlterErr {
            get {
                return ResourceManager.GetString("DataFileAlterErr", resourceCulture);
            }
        }
        
        public static string DataFileAlterInfo {
            get {
                return ResourceManager.GetString("DataFileAlterInfo", resourceCulture);
            }
        }
        
        public static string DataFileCreateErr {
            get {
                return ResourceManager.GetString("DataFileCreateErr", resourceCulture);
            }
        }
        
        public static string DataFileCreateInfo {
            get {
                return ResourceManager.GetString("DataFileCreateInfo", resourceCulture);
            }
        }
        
        public static string DataFileFillter {
            get {
                return ResourceManager.GetString("DataFileFillter", resourceCulture);
            }
        }
        
        public static string DataFileSelectText {
            get {
                return ResourceManager.GetString("DataFileSelectText", resourceCulture);
            }
        }
        
        public static string DataFillterName {
            get {
                return ResourceManager.GetString("DataFillterName", resourceCulture);
            }
        }
        
        public static string DefaultGameStartCall {
            get {
                return ResourceManager.GetString("DefaultGameStartCall", resourceCulture);
            }
        }
        
        public static string DefaultStandByCall {
            get {
                return ResourceManager.GetString("DefaultStandByCall", resourceCulture);
            }
        }
        
        public static string DirectoryReadOnly {
            get {
                return ResourceManager.GetString("DirectoryReadOnly", resourceCulture);
            }
        }
        
        public static string FileReadError {
            get {
                return ResourceManager.GetString("FileReadError", resourceCulture);
            }
        }
        
        public static string FreeSpaceNoDetail {
            get {
                return ResourceManager.GetString("FreeSpaceNoDetail", resourceCulture);
            }
        }
        
        public static string GameCancelError {
            get {
                return ResourceManager.GetString("GameCancelError", resourceCulture);
            }
        }
        
        public static string GetFileEncStringError {
            get {
                return ResourceManager.GetString("GetFileEncStringError", resourceCulture);
            }
        }
        
        public static string License_Activated {
            get {
                return ResourceManager.GetString("License_Activated", resourceCulture);
            }
        }
        
        public static string License_Clear {
            get {
                return ResourceManager.GetString("License_Clear", resourceCulture);
            }
        }
        
        public static string LicenseError {
            get {
                return ResourceManager.GetString("LicenseError", resourceCulture);
            }
        }
        
        public static string LicenseNoOpenFile {
            get {
                return ResourceManager.GetString("LicenseNoOpenFile", resourceCulture);
            }
        }
        
        public static string LicenseOk {
            get {
                return ResourceManager.GetString("LicenseOk", resourceCulture);
            }
        }
        
        public static string MainWindow_E001 {
            get {
                return ResourceManager.GetString("MainWindow_E001", resourceCulture);
            }
        }
        
        public static string MainWindow_E002 {
            get {
                return ResourceManager.GetString("MainWindow_E002", resourceCulture);
            }
        }
        
        public static string MainWindow_E003 {
            get {
                return ResourceManager.GetString("MainWindow_E003", resourceCulture);
            }
        }
        
        public static string MainWindow_E004 {
            get {
                return ResourceManager.GetString("MainWindow_E004", resourceCulture);
            }
        }
        
        public static string MainWindow_E005 {
            get {
                return ResourceManager.GetString("MainWindow_E005", resourceCulture);
            }
        }
        
        public static string MainWindow_E006 {
            get {
                return ResourceManager.GetString("MainWindow_E006", resourceCulture);
            }
        }
        
        public static string MainWindow_E007 {
            get {
                return ResourceManager.GetString("MainWindow_E007", resourceCulture);
            }
        }
        
        public static string MainWindow_E008 {
            get {
                return ResourceManager.GetString("MainWindow_E008", resourceCulture);
            }
        }
        
        public static string MainWindow_E009 {
            get {
                return ResourceManager.GetString("MainWindow_E009", resourceCulture);
            }
        }
        
        public static string MainWindow_E010 {
            get {
                return ResourceManager.GetString("MainWindow_E010", resourceCulture);
            }
        }
        
        public static string MainWindow_E011 {
            get {
                return ResourceManager.GetString("MainWindow_E011", resourceCulture);
            }
        }
        
        public static string MainWindow_E012 {
            get {
                return ResourceManager.GetString("MainWindow_E012", resourceCulture);
            }
        }
        
        public static string MainWindow_E013 {
            get {
                return ResourceManager.GetString("MainWindow_E013", resourceCulture);
            }
        }
        
        public static string MainWindow_E014 {
            get {
                return ResourceManager.GetString("MainWindow_E014", resourceCulture);
            }
        }
        
        public static string MainWindow_E015 {
            get {
                return ResourceManager.GetString("MainWindow_E015", resourceCulture);
            }
        }
        
        public static string MainWindow_E016 {
            get {
                return ResourceManager.GetString("MainWindow_E016", resourceCulture);
            }
        }
        
        public static string MainWindow_E017 {
            get {
                return ResourceManager.GetString("MainWindow_E017", resourceCulture);
            }
        }
        
        public static string MainWindow_I001 {
            get {
                return ResourceManager.GetString("MainWindow_I001", resourceCulture);
            }
        }
        
        public static string MainWindow_I002 {
            get {
                return ResourceManager.GetString("MainWindow_I002", resourceCulture);
            }
        }
        
        public static string MainWindow_I003 {
            get {
                return ResourceManager.GetString("MainWindow_I003", resourceCulture);
            }
        }
        
        public static string MainWindow_PlayoffSetupEnd {
            get {
                return ResourceManager.GetString("MainWindow_PlayoffSetupEnd", resourceCulture);
            }
        }
        
        public static string MainWindow_PlayoffTitle {
            get {
                return ResourceManager.GetString("MainWindow_PlayoffTitle", resourceCulture);
            }
        }
        
        public static string MainWindow_Q001 {
            get {
                return ResourceManager.GetString("MainWindow_Q001", resourceCulture);
            }
        }
        
        public static string MainWindow_Q002 {
            get {
                return ResourceManager.GetString("MainWindow_Q002", resourceCulture);
            }
        }
        
        public static string MainWindow_Q003 {
            get {
                return ResourceManager.GetString("MainWindow_Q003", resourceCulture);
            }
        }
        
        public static string MainWindow_Q004 {
            get {
                return ResourceManager.GetString("MainWindow_Q004", resourceCulture);
            }
        }
        
        public static string NonGameCancel {
            get {
                return ResourceManager.GetString("NonGameCancel", resourceCulture);
            }
        }
        
        public static string NoSearchMatch {
            get {
                return ResourceManager.GetString("NoSearchMatch", resourceCulture);
            }
        }
        
        public static string OpenFileDialog_Filter {
            get {
                return ResourceManager.GetString("OpenFileDialog_Filter", resourceCulture);
            }
        }
        
        public static string OpenFileDialog_Title {
            get {
                return ResourceManager.GetString("OpenFileDialog_Title", resourceCulture);
            }
        }
        
        public static string PlayerRegist_E001 {
            get {
                return ResourceManager.GetString("PlayerRegist_E001", resourceCulture);
            }
        }
        
        public static string PlayerRegist_Q001 {
            get {
                return ResourceManager.GetString("PlayerRegist_Q001", resourceCulture);
            }
        }
        
        public static string PlayerRegist_W001 {
            get {
                return ResourceManager.GetString("PlayerRegist_W001", resourceCulture);
            }
        }
        
        public static string ReLocation_E001 {
            get {
                return ResourceManager.GetString("ReLocation_E001", resourceCulture);
            }
        }
        
        public static string ResultEnd_E001 {
            get {
                return ResourceManager.GetString("ResultEnd_E001", resourceCulture);
            }
        }
        
        public static string ResultEnd_Q001 {
            get {
                return ResourceManager.GetString("ResultEnd_Q001", resourceCulture);
            }
        }
        
        public static string ResultEndPointChangeError {
            get {
                return ResourceManager.GetString("ResultEndPointChangeError", resourceCulture);
            }
        }
        
        public static string ResultRunning_E001 {
            get {
                return ResourceManager.GetString("ResultRunning_E001", resourceCulture);
            }
        }
        
        public static string ResultRunning_E002 {
            get {
                return ResourceManager.GetString("ResultRunning_E002", resourceCulture);
            }
        }
        
        public static string ResultRunning_Q001 {
            get {
                return ResourceManager.GetString("ResultRunning_Q001", resourceCulture);
            }
        }
        
        public static string ResultYotei_E001 {
            get {
                return ResourceManager.GetString("ResultYotei_E001", resourceCulture);
            }
        }
        
        public static string ResultYotei_E002 {
            get {
                return ResourceManager.GetString("ResultYotei_E002", resourceCulture);
            }
        }
        
        public static string ResultYotei_E003 {
            get {
                return ResourceManager.GetString("ResultYotei_E003", resourceCulture);
            }
        }
        
        public static string ResultYotei_PreviewError_001 {
            get {
                return ResourceManager.GetString("ResultYotei_PreviewError_001", resourceCulture);
            }
        }
        
        public static string ResultYotei_PreviewError_002 {
            get {
                return ResourceManager.GetString("ResultYotei_PreviewError_002", resourceCulture);
            }
        }
        
        public static string ResultYotei_PreviewError_003 {
            get {
                return ResourceManager.GetString("ResultYotei_PreviewError_003", resourceCulture);
            }
        }
        
        public static string ResultYotei_PreviewError_004 {
            get {
                return ResourceManager.GetString("ResultYotei_PreviewError_004", resourceCulture);
            }
        }
        
        public static string SaveExcelFileDialog_Ex {
            get {
                return ResourceManager.GetString("SaveExcelFileDialog_Ex", resourceCulture);
            }
        }
        
        public static string SaveExcelFileDialog_Filter {
            get {
                return ResourceManager.GetString("SaveExcelFileDialog_Filter", resourceCulture);
            }
        }
        
        public static string SaveExcelFileDialog_Title {
            get {
                return ResourceManager.GetString("SaveExcelFileDialog_Title", resourceCulture);
            }
        }
        
        public static string SaveFileDialog_Ex {
            get {
                return ResourceManager.GetString("SaveFileDialog_Ex", resourceCulture);
            }
        }
        
        public static string SaveFileDialog_Filter {
            get {
                return ResourceManager.GetString("SaveFileDialog_Filter", resourceCulture);
            }
        }
        
        public static string SaveFileDialog_Title {
            get {
                return ResourceManager.GetString("SaveFileDialog_Title", resourceCulture);
            }
        }
        
        public static string SaveFolderSelectText {
            get {
                return ResourceManager.GetString("SaveFolderSelectText", resourceCulture);
            }
        }
        
        public static string SaveLogError {
            get {
                return ResourceManager.GetString("SaveLogError", resourceCulture);
            }
        }
        
        public static string SaveLogInfo {
            get {
                return ResourceManager.GetString("SaveLogInfo", resourceCulture);
            }
        }
        
        public static string TmPrint_E001 {
            get {
                return ResourceManager.GetString("TmPrint_E001", resourceCulture);
            }
        }
        
        public static string tournament {
            get {
                return ResourceManager.GetString("tournament", resourceCulture);
            }
        }
        
        public static string UnplayableSpeakCtrl {
            get {
                return ResourceManager.GetString("UnplayableSpeakCtrl", resourceCulture);
            }
        }
    }
}
