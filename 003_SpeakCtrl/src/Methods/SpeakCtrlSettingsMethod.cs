/*
 * Keeps the speech patterns as one JSON file in the given folder. Without the file, reading gives
 * one pattern named by the resource DefaultPatternName with the default standby and game-start
 * texts and the Windows voice.
 */
using SpeakCtrl.Models;
using SpeakCtrl.Properties;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SpeakCtrl.Methods
{
    /// <summary>
    /// SpeakCtrlSettingsMethod クラスで使用し、発声パターンの設定ファイルを読み書きします。
    /// </summary>
    public class SpeakCtrlSettingsMethod : ISpeakCtrlSettingsMethod
    {
        /// <summary>
        /// 設定ファイル名
        /// </summary>
        public const string FileName = "SpeakCtrlSettings.json";

        /// <summary>
        /// フォルダの設定ファイルから発声パターンを読み込みます。
        /// </summary>
        public IEnumerable<ISpeakCtrlSettings> ReadSettings(string dir)
        {
            var path = Path.Combine(dir, FileName);
            if (!File.Exists(path))
            {
                return new List<ISpeakCtrlSettings>
                {
                    new SpeakCtrlSettings
                    {
                        PatternName = Resources.DefaultPatternName,
                        StandbyCall = new SpeakCtrlSetting { TextFormat = Resources.DefaultStandByCall },
                        GameStartCall = new SpeakCtrlSetting { TextFormat = Resources.DefaultGameStartCall },
                    },
                };
            }
            return JsonSerializer.Deserialize<List<SpeakCtrlSettings>>(File.ReadAllText(path));
        }

        /// <summary>
        /// 発声パターンをフォルダの設定ファイルに保存します。
        /// </summary>
        public void SaveSettings(string dir, List<ISpeakCtrlSettings> settings)
        {
            // Serialized as the interface, so only the pattern name and the two calls are written.
            File.WriteAllText(Path.Combine(dir, FileName), JsonSerializer.Serialize(settings));
        }

        /// <summary>
        /// 発声パターンの名前を並び順に返します。
        /// </summary>
        public IEnumerable<string> GetPatternNames(string dir)
        {
            return ReadSettings(dir).Select(x => x.PatternName);
        }

        /// <summary>
        /// 指定したパターンの、待機中またはゲーム開始の発声情報を返します。
        /// </summary>
        public ISpeakCtrlSetting GetVoiceInfo(string dir, int patternIdx, SpeakWordType speakWordType)
        {
            var settings = ReadSettings(dir).ElementAt(patternIdx);
            return speakWordType == SpeakWordType.GameStart ? settings.GameStartCall : settings.StandbyCall;
        }
    }
}
