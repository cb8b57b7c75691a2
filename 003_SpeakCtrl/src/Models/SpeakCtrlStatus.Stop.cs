/*
 * The stop of a call in the list. The status is set to Stop before the players stop, so the
 * completion they raise leaves it at Stop and the run button shows.
 */
namespace SpeakCtrl.Models
{
    public partial class SpeakCtrlStatus
    {
        /// <summary>
        /// 発声を停止します。
        /// </summary>
        private void StopSpeak()
        {
            SpeakStatus = SpeakStatusType.Stop;
            SpeechPlayer.Stop();
            VoicevoxService.Stop();
        }
    }
}
