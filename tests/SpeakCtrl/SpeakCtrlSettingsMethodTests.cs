/*
 * Checks how speech-setting patterns are stored, through ISpeakCtrlSettingsMethod resolved from a
 * SpeakCtrlHost and read and written under the host's folder. One test reads a folder with nothing
 * saved and expects one default pattern. The other saves two patterns and reads each one back by
 * index and call type.
 */
using SpeakCtrl.Methods;
using SpeakCtrl.Models;
using Xunit;

namespace Tests.SpeakCtrl;

public class SpeakCtrlSettingsMethodTests
{
    [Fact]
    public void WithNoFileThereIsOneDefaultPatternWithTheWindowsVoice()
    {
        // When nothing is saved in the folder, ReadSettings still returns exactly one pattern. Its
        // texts come from the DefaultStandByCall and DefaultGameStartCall resources.
        using var host = new SpeakCtrlHost();
        var pattern = Assert.Single(host.Get<ISpeakCtrlSettingsMethod>().ReadSettings(host.Folder));
        Assert.Equal("新規設定", pattern.PatternName);
        Assert.Equal((SpeakCtrlHost.Resource("DefaultStandByCall"), VoiceType.Windows), (pattern.StandbyCall.TextFormat, pattern.StandbyCall.VoiceType));
        Assert.Equal((SpeakCtrlHost.Resource("DefaultGameStartCall"), VoiceType.Windows), (pattern.GameStartCall.TextFormat, pattern.GameStartCall.VoiceType));
    }

    [Fact]
    public void SavedPatternsAreReadBackWithTheirNamesAndVoices()
    {
        using var host = new SpeakCtrlHost();
        var method = host.Get<ISpeakCtrlSettingsMethod>();
        var first = method.ReadSettings(host.Folder).Single();
        // The second pattern starts as a clone of the first, so only the fields changed below
        // differ from it.
        var second = first.Clone();
        second.PatternName = "決勝用";
        second.StandbyCall.TextFormat = "{1}{2}さん、{6}番へ";
        second.GameStartCall.VoiceType = VoiceType.VoiceVox;
        second.GameStartCall.VoiceVoxSpeakerIdx = 1;
        second.GameStartCall.VoiceVoxSpeakerStyleIdx = 2;
        method.SaveSettings(host.Folder, [first, second]);

        Assert.Equal(["新規設定", "決勝用"], method.GetPatternNames(host.Folder));
        // Index 1 selects the second pattern. Its standby call has the new text but keeps the
        // Windows voice, and its game-start call keeps the default text but uses VoiceVox speaker
        // 1, style 2.
        var standby = method.GetVoiceInfo(host.Folder, 1, SpeakWordType.StandBy);
        Assert.Equal(("{1}{2}さん、{6}番へ", VoiceType.Windows), (standby.TextFormat, standby.VoiceType));
        var gameStart = method.GetVoiceInfo(host.Folder, 1, SpeakWordType.GameStart);
        Assert.Equal((SpeakCtrlHost.Resource("DefaultGameStartCall"), VoiceType.VoiceVox, 1, 2),
            (gameStart.TextFormat, gameStart.VoiceType, gameStart.VoiceVoxSpeakerIdx, gameStart.VoiceVoxSpeakerStyleIdx));
        // Index 0 still returns the first pattern unchanged.
        Assert.Equal(SpeakCtrlHost.Resource("DefaultStandByCall"), method.GetVoiceInfo(host.Folder, 0, SpeakWordType.StandBy).TextFormat);
    }
}
