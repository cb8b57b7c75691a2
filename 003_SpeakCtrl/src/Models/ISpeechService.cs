using NAudio.Wave;
using System.IO;
using System.Threading.Tasks;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// Windowsの音声で文章を合成します。
    /// </summary>
    public interface ISpeechService
    {
        /// <summary>
        /// 文章を音程（pitch）と速さ（rate）を指定して合成し、ヘッダの無いPCMとその形式を返します。
        /// </summary>
        Task<(MemoryStream, WaveFormat)> SynthesizeWavAsync(string text, string pitch, string rate);
    }
}
