/*
 * Synthesizes text with a Windows voice through System.Speech into raw 16-bit mono PCM in memory.
 * The pitch and rate strings ("+10%") are SSML prosody values. System.Speech works on Windows only.
 */
using NAudio.Wave;
using System.IO;
using System.Runtime.Versioning;
using System.Security;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using System.Threading.Tasks;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeechService クラスで使用し、Windowsの音声で文章を合成します。
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class SpeechService : ISpeechService
    {
        /// <summary>
        /// 合成する音声のサンプリング周波数
        /// </summary>
        private const int SamplesPerSecond = 22050;

        /// <summary>
        /// 文章を合成し、ヘッダの無いPCMとその形式を返します。
        /// </summary>
        public Task<(MemoryStream, WaveFormat)> SynthesizeWavAsync(string text, string pitch, string rate)
        {
            return Task.Run(() =>
            {
                var ssml = "<speak version=\"1.0\" xmlns=\"http://www.w3.org/2001/10/synthesis\" xml:lang=\"ja-JP\">"
                    + $"<prosody pitch=\"{pitch}\" rate=\"{rate}\">{SecurityElement.Escape(text)}</prosody></speak>";
                var stream = new MemoryStream();
                using (var synthesizer = new SpeechSynthesizer())
                {
                    synthesizer.SetOutputToAudioStream(stream, new SpeechAudioFormatInfo(SamplesPerSecond, AudioBitsPerSample.Sixteen, AudioChannel.Mono));
                    synthesizer.SpeakSsml(ssml);
                }
                // ToArray also reads a stream that the synthesizer closed when it was disposed.
                return (new MemoryStream(stream.ToArray()), new WaveFormat(SamplesPerSecond, 16, 1));
            });
        }
    }
}
