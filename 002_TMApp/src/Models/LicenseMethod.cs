/*
 * Checks a licence key by passing it, marshalled as an ANSI string, to the native tmlic function
 * in tmapp_lic.dll and returning its bool. The parameterless Check first logs the per-user
 * settings file path and the stored key, then checks that key. Regist stores and saves a key
 * without checking it.
 */
using System.Configuration;
using System.Runtime.InteropServices;
using TMApp.Properties;
using Unity;

namespace TMApp.Models
{
    /// <summary>
    /// ライセンス操作クラス
    /// </summary>
    public class LicenseMethod : ILicenseMethod
    {
        /// <summary>
        /// ログ
        /// </summary>
        [Dependency]
        public log4net.ILog Log { get; set; }

        // LICENCE認証
        [DllImport("tmapp_lic.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool tmlic([MarshalAs(UnmanagedType.LPStr)] string? licKey);

        /// <summary>
        /// ライセンスチェック
        /// </summary>
        /// <param name="key">ライセンスキー</param>
        /// <returns>結果「true」OK「false」NG</returns>
        public bool Check(string? key)
        {
            // A null key is marshalled as a null string pointer, and the native result is returned
            // unchanged.
            return tmlic(key);
        }
        /// <summary>
        /// ライセンスチェック
        /// </summary>
        /// <returns>結果「true」OK「false」NG</returns>
        public bool Check()
        {
            // 保存場所の確認しとく
            Log.Info("setting path : " + ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
            var setLic = Settings.Default.lic;
            Log.Info("check License : " + setLic);
            return Check(setLic);
        }

        /// <summary>
        /// ライセンス認証
        /// </summary>
        /// <param name="key">ライセンスキー</param>
        public void Regist(string key)
        {
            Settings.Default.lic = key;
            // Save writes the key to the per-user settings file whose path Check() logs, and later
            // Check() calls read it back from there.
            Settings.Default.Save();
        }

    }
}
