/*
 * Drives ISpeakCtrlStatus, the state of one pending call, through its speak, stop, run and cancel
 * steps. It checks what the host's speech player and VOICEVOX engine record. Order matters:
 * RunSpeak before InitializeAsync speaks with Windows, and after it speaks with the chosen
 * VOICEVOX style.
 */
using SpeakCtrl.Models;
using VoiceVoxLibrary;
using Xunit;

namespace Tests.SpeakCtrl;

public class SpeakCtrlStatusTests
{
    [Fact]
    public async Task ACallIsSpokenWithItsVoiceAndWithWindowsWhileNoSpeakerIsLoaded()
    {
        using var host = new SpeakCtrlHost();
        var status = host.Get<ISpeakCtrlStatus>();
        status.Wording = "呼び出し";
        status.VoiceType = VoiceType.VoiceVox;
        status.VoiceVoxSpeakerIdx = 1;
        status.VoiceVoxSpeakerStyleIdx = 2;
        status.RunSpeak();
        // Before InitializeAsync no speaker list is loaded, so the VoiceVox choice is played by
        // Windows speech, recorded as the text with +10% for both settings.
        Assert.Equal([("呼び出し", "+10%", "+10%")], host.SpeechPlayer.Played);

        await status.InitializeAsync();
        status.RunSpeak();
        // The expected style id is looked up as the status must look it up: speaker index 1, then
        // style index 2 of that speaker.
        var speakers = await host.Get<IVoicevoxEngineService>().GetSpeakersAsync();
        Assert.Equal([("呼び出し", speakers[1].styles[2].id)], host.Voicevox.Played);

        status.VoiceType = VoiceType.Windows;
        status.RunSpeak();
        // Switching back to Windows adds a second Windows playback to the one made before
        // initialization.
        Assert.Equal(2, host.SpeechPlayer.Played.Count);
    }

    [Fact]
    public void ARunningCallCanBeStoppedThenRunAgainOrCancelled()
    {
        using var host = new SpeakCtrlHost();
        // The cast reaches the commands and button flags that only the concrete SpeakCtrlStatus
        // exposes.
        var status = (SpeakCtrlStatus)host.Get<ISpeakCtrlStatus>();
        status.Wording = "呼び出し";
        Assert.True(status.SpeakCancelCommand.CanExecute());
        status.RunSpeak();
        Assert.Equal((SpeakStatusType.Run, true, false), (status.SpeakStatus, status.StopBtnVisibility, status.RunBtnVisibility));
        // While the call runs, only stop is possible; run and cancel are disabled.
        Assert.False(status.SpeakRunCommand.CanExecute() || status.SpeakCancelCommand.CanExecute());

        status.SpeakStopCommand.Execute();
        Assert.Equal((SpeakStatusType.Stop, false, true), (status.SpeakStatus, status.StopBtnVisibility, status.RunBtnVisibility));
        // Stop halts both players once each, whichever voice was used.
        Assert.Equal((1, 1), (host.SpeechPlayer.Stops, host.Voicevox.Stops));
        Assert.False(status.SpeakStopCommand.CanExecute());

        status.SpeakRunCommand.Execute();
        Assert.Equal((SpeakStatusType.Run, 2), (status.SpeakStatus, host.SpeechPlayer.Played.Count));

        status.SpeakStopCommand.Execute();
        // Cancel from the stopped state ends the call: the status becomes End, both buttons are
        // hidden and no command can execute.
        status.SpeakCancelCommand.Execute();
        Assert.Equal((SpeakStatusType.End, false, false), (status.SpeakStatus, status.StopBtnVisibility, status.RunBtnVisibility));
        Assert.False(status.SpeakStopCommand.CanExecute() || status.SpeakRunCommand.CanExecute() || status.SpeakCancelCommand.CanExecute());
    }
}
