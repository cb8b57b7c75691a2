using NAudio.Wave;
using System;
using System.Threading.Tasks;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// Windowsの音声で文章を再生します。
    /// </summary>
    public interface ISpeechPlayer
    {
        /// <summary>
        /// 再生終了イベント
        /// </summary>
        event Action PlaybackCompleted;

        /// <summary>
        /// 再生状態取得（再生中か）
        /// </summary>
        PlaybackState PlaybackState { get; }

        /// <summary>
        /// 文章を音程（pitch）と速さ（rate）を指定して再生します。
        /// </summary>
        Task PlayAsync(string text, string pitch = "+10%", string rate = "+10%");

        /// <summary>
        /// 再生停止サービス
        /// </summary>
        void Stop();
    }
}
