/*
 * Voices text through ISpeechService. PlayAsync awaits a synthesized WAV stream and its format,
 * wraps them in a RawSourceWaveStream and plays it through a new WaveOutEvent. When playback stops
 * for any reason, PlaybackCompleted is raised. Stop ends and disposes the current output and
 * stream.
 */
using NAudio.Wave;
using System;
using System.Threading.Tasks;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeechPlayer クラスで使用し、棒読みちゃんの再生処理内容を保持します。
    /// </summary>
    public class SpeechPlayer : ISpeechPlayer
    {
        private ISpeechService speechService;

        /// <summary>
        /// 再生サービス
        /// </summary>
        /// <param name="speech"></param>
        public SpeechPlayer(ISpeechService speech)
        {
            speechService = speech;
        }

        /// <summary>
        /// 再生終了イベント
        /// </summary>
        public event Action PlaybackCompleted;

        /// <summary>
        /// 再生サービス
        /// </summary>
        /// <param name="text"></param>
        /// <param name="pitch"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public async Task PlayAsync(string text, string pitch = "+10%", string rate = "+10%")
        {
            (System.IO.MemoryStream waveStream, WaveFormat waveFormat) = await speechService.SynthesizeWavAsync(text, pitch, rate);

            // The fields hold only the latest playback, and that is what Stop and PlaybackState
            // act on. An earlier output still held is released first, without a completion.
            if (_waveOut != null) _waveOut.PlaybackStopped -= OnPlaybackStopped;
            Stop();
            _audioStream = new RawSourceWaveStream(waveStream, waveFormat);

            _waveOut = new WaveOutEvent();
            _waveOut.Init(_audioStream);
            _waveOut.PlaybackStopped += OnPlaybackStopped;
            // Play returns at once, so PlayAsync completes when playback starts, not when it ends.
            // The end is reported only through PlaybackCompleted.
            _waveOut.Play();
        }

        /// <summary>
        /// 再生終了通知処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // WaveOutEvent raises PlaybackStopped both when the audio ends and when it is stopped,
            // so listeners get a completion in either case.
            PlaybackCompleted?.Invoke();
        }

        /// <summary>
        /// 再生状態取得（再生中か）
        /// </summary>
        public PlaybackState PlaybackState => _waveOut?.PlaybackState ?? PlaybackState.Stopped;

        private WaveOutEvent _waveOut;
        private RawSourceWaveStream _audioStream;

        /// <summary>
        /// 再生停止サービス
        /// </summary>
        public void Stop()
        {
            // The null-conditional calls make Stop do nothing before any playback and when called
            // twice.
            _waveOut?.Stop();
            _waveOut?.Dispose();
            _waveOut = null;
            _audioStream?.Dispose();
            _audioStream = null;
        }
    }
}
