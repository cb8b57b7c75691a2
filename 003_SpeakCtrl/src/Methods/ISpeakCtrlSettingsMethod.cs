using SpeakCtrl.Models;
using System.Collections.Generic;

namespace SpeakCtrl.Methods
{
    /// <summary>
    /// 発声パターンの設定ファイルを読み書きします。
    /// </summary>
    public interface ISpeakCtrlSettingsMethod
    {
        /// <summary>
        /// フォルダの設定ファイルから発声パターンを読み込みます。ファイルが無い場合は既定のパターン一つを返します。
        /// </summary>
        IEnumerable<ISpeakCtrlSettings> ReadSettings(string dir);

        /// <summary>
        /// 発声パターンをフォルダの設定ファイルに保存します。
        /// </summary>
        void SaveSettings(string dir, List<ISpeakCtrlSettings> settings);

        /// <summary>
        /// 発声パターンの名前を並び順に返します。
        /// </summary>
        IEnumerable<string> GetPatternNames(string dir);

        /// <summary>
        /// 指定したパターンの、待機中またはゲーム開始の発声情報を返します。
        /// </summary>
        ISpeakCtrlSetting GetVoiceInfo(string dir, int patternIdx, SpeakWordType speakWordType);
    }
}
