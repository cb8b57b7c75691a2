/*
 * Application-wide constants and static helpers for settings storage and UI responsiveness. The
 * sentinels PlayerNotSet, NextBoxNothing and PlayerLankNotSet are all 0. The box methods write
 * PlayerNotSet and NextBoxNothing for empty boxes and missing links. SaveAppSettings writes
 * AppSettings as XML under the per-user local application data folder. CursorsWait and DoEvents
 * work through the WPF dispatcher so the screen shows progress during long work.
 */
using log4net;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using TMApp.Behaviors;
using Unity;

namespace TMApp.Models
{
    /// <summary>
    /// アプリケーションで使用する定数を定義する
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Dllのリソースファイルに書かれているアプリ名
        /// </summary>
        public static string AppName;

        // データベースソフトファイルバージョン
        public static readonly string DbVersion = "2.1";

        // ゲーム開始Flg
        public static readonly int NotGameStart = 0;
        public static readonly int GameStart = 1;
        public static readonly int SettingNO = 0;
        public static readonly int SettingOK = 1;

        // 選抜方法のパターン
        public enum PlayerSelectType
        {
            NoType = 0, // 未使用
            Any,        // 選択
            One,        //  １対１
            AutoSet     // 選択なし＝自動設定。１以上ランダム設定
        }

        public static readonly int UsedFilesMax = 10;

        public static readonly string TmAppTempHomeName = "TmAppTempHomeName";

        // プレイヤー選択無しのとき
        public static readonly int PlayerNotSet = 0;
        /// <summary>
        /// Written to all four next-box and next-game columns when a box has no following game.
        /// </summary>
        public static readonly int NextBoxNothing = 0;

        public static readonly int PlayerLankNotSet = 0;


        /// <summary>
        /// アプリ設定を保存するフォルダのパスを返す
        /// </summary>
        /// <returns></returns>
        public static string LocalAppDirPath()
        {
            // Computed on every call. If LOCALAPPDATA is unset, the variable is null and
            // Path.Combine throws ArgumentNullException.
            return Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), @"M.Dallanex.Soft");
        }
        /// <summary>
        /// アプリ設定ファイルを保存する
        /// </summary>
        /// <param name="log"></param>
        /// <param name="appSettings"></param>
        /// <returns></returns>
        public static bool SaveAppSettings(ILog log, AppSettings appSettings)
        {
            try
            {
                // The folder is not created here, so a missing folder raises
                // DirectoryNotFoundException and the method returns false. An existing file is
                // overwritten.
                using (StreamWriter sw = new(Path.Combine(LocalAppDirPath(), @"TM-APP-Settings.xml")))
                {
                    XmlSerializer xs = new(typeof(AppSettings));
                    xs.Serialize(sw, appSettings);
                }
                log?.Info("TM-APP-Settings.xml Save OK.");
                return true;
            }
            catch (Exception exp) when (exp is ArgumentNullException || exp is DirectoryNotFoundException || exp is IOException)
            {
                // The filtered catch also handles the ArgumentNullException from an unset
                // LOCALAPPDATA. Any other exception, such as one from XML serialization,
                // propagates to the caller.
                log?.Error("TM-APP-Settings.xml Save Abend.");
                log?.Error(exp);
                return false;
            }
        }
        /// <summary>
        /// ウェイト情報の表示
        /// 画面がフリーズしていることもわからないので、表示する。
        /// </summary>
        /// <param name="flg"></param>
        public static void CursorsWait(bool flg)
        {
            // Invoke runs on the UI thread and blocks until done, so worker threads can call this.
            // Passing false sets null, which restores the normal cursor.
            Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = flg ? Cursors.Wait : null; });
        }
        /// <summary>
        /// sleepTimeで指定された時間遅延させる
        /// </summary>
        /// <param name="sleepTime"></param>
        public static async Task Delay(int sleepTime)
        {
            // Only pauses if the caller awaits the returned task.
            await Task.Delay(sleepTime);
        }
        /// <summary>
        /// Doevent相当の処理
        /// サイクル内で日付を出す等、期待する表示を行うことが出来ない場合がある。
        /// そのため、保留中の画面更新処理を実行させる。
        /// </summary>
        public static void DoEvents()
        {
            // A nested dispatcher frame keeps pumping messages until the Background-priority
            // callback sets Continue to false. Higher-priority work, such as pending rendering and
            // input, runs before that callback.
            DispatcherFrame frame = new();
            DispatcherOperationCallback callback = delegate (object obj) {
                ((DispatcherFrame)obj).Continue = false;
                return null;
            };
            // Uses the calling thread's dispatcher, so it only flushes the UI queue when called on
            // the UI thread.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, callback, frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
