/*
 * Covers the voice-settings dialog: saving patterns, refusing empty texts, adding, renaming and
 * deleting patterns, restoring default texts, and test speech. It also checks which voice is shown
 * depending on whether the VOICEVOX engine is running. Each test builds its own SpeakCtrlHost and
 * opens the dialog with Open. Where saving matters, it reads the result back with Saved, so the
 * dialog and the store are checked against each other.
 */
using Prism.Dialogs;
using SpeakCtrl.Methods;
using SpeakCtrl.Models;
using SpeakCtrl.ViewModels;
using VoiceVoxLibrary;
using Xunit;

namespace Tests.SpeakCtrl;

/// <summary>
/// The settings dialog's view model, opened as TM-APP opens it (with the settings folder in
/// "Info"); the commands are run as the view's buttons and selection changes run them.
/// </summary>
public class SpeakSettingTests
{
    /// <summary>
    /// Resolves a fresh view model and an ISpeakCtrlInfo whose SettingPath is the host's folder.
    /// The folder reaches the dialog through the Info parameter of OnDialogOpened, so that call
    /// comes before any command.
    /// </summary>
    private static UcSpeakSettingViewModel Open(SpeakCtrlHost host)
    {
        var vm = host.Get<UcSpeakSettingViewModel>();
        var info = host.Get<ISpeakCtrlInfo>();
        info.SettingPath = host.Folder;
        vm.OnDialogOpened(new DialogParameters { { "Title", "音声設定" }, { "Info", info } });
        return vm;
    }

    /// <summary>
    /// Reads the patterns from the store directly, without the dialog, so a test sees what BtnClick
    /// actually wrote.
    /// </summary>
    private static ISpeakCtrlSettings[] Saved(SpeakCtrlHost host)
        => host.Get<ISpeakCtrlSettingsMethod>().ReadSettings(host.Folder).ToArray();

    [Fact]
    public void EditedTextsAndVoicesAreSaved()
    {
        using var host = new SpeakCtrlHost();
        var vm = Open(host);
        vm.SpeakStandby = "{1}さん、{6}番へ";
        vm.VoiceTypeGameStart = VoiceType.VoiceVox;
        vm.VoiceSpeakerGameStartIdx = 2;
        // BtnClick is the save button. One pattern is expected back, with the edited standby text
        // and game-start VoiceVox speaker index 2.
        vm.BtnClick.Execute();

        var saved = Assert.Single(Saved(host));
        Assert.Equal("{1}さん、{6}番へ", saved.StandbyCall.TextFormat);
        Assert.Equal((VoiceType.VoiceVox, 2), (saved.GameStartCall.VoiceType, saved.GameStartCall.VoiceVoxSpeakerIdx));
    }

    [Fact]
    public void SavingIsRefusedWithAMessageWhileATextIsEmpty()
    {
        using var host = new SpeakCtrlHost();
        var vm = Open(host);
        // Each empty text is tried on its own: first the standby text, then the game-start text
        // once the standby text is filled again.
        vm.SpeakStandby = "";
        vm.BtnClick.Execute();
        vm.SpeakStandby = "呼び出し";
        vm.SpeakGameStart = "";
        vm.BtnClick.Execute();

        // Both saves are refused, so no settings file is created. Each attempt shows one UcMessage
        // dialog whose Text is the matching resource message.
        Assert.False(File.Exists(Path.Combine(host.Folder, SpeakCtrlSettingsMethod.FileName)));
        Assert.Equal(["UcMessage", "UcMessage"], host.Dialogs.Shown.Select(x => x.Name));
        Assert.Equal([SpeakCtrlHost.Resource("NotInputSpeakStandby"), SpeakCtrlHost.Resource("NotInputSpeakGameStart")],
            host.Dialogs.Shown.Select(x => x.Parameters.GetValue<string>("Text")));
    }

    [Fact]
    public void APatternIsAddedEditedOnItsOwnRenamedAndDeleted()
    {
        using var host = new SpeakCtrlHost();
        var name = "決勝用";
        // Every dialog the host shows answers OK with the current value of name. The lambda
        // captures the variable, so the add below receives 決勝用 and the later rename receives 準決勝用.
        host.Dialogs.Answer = dialog => new DialogResult(ButtonResult.OK) { Parameters = new DialogParameters { { "PatternName", name } } };
        var vm = Open(host);
        // With only the default pattern present, rename and delete are disabled.
        Assert.False(vm.PatternNameUpdateCommand.CanExecute() || vm.PatternNameDeleteCommand.CanExecute());

        // Adding appends the new name and selects it at index 1.
        vm.PatternNameAddCommand.Execute();
        Assert.Equal(["新規設定", "決勝用"], vm.PatternNames);
        Assert.Equal(1, vm.PatternSelectIdx);
        // PatternNameChangeCommand loads the selected pattern into the editor, so the standby text
        // edited next belongs to the new pattern only. The saved list shows the first pattern
        // still holding the default text.
        vm.PatternNameChangeCommand.Execute();
        vm.SpeakStandby = "決勝の呼び出し";
        vm.BtnClick.Execute();
        Assert.Equal([SpeakCtrlHost.Resource("DefaultStandByCall"), "決勝の呼び出し"], Saved(host).Select(x => x.StandbyCall.TextFormat));

        name = "準決勝用";
        // With the second pattern selected, rename is enabled.
        Assert.True(vm.PatternNameUpdateCommand.CanExecute());
        vm.PatternNameUpdateCommand.Execute();
        Assert.Equal(["新規設定", "準決勝用"], vm.PatternNames);

        // Deleting the selected second pattern leaves only the default pattern and moves the
        // selection back to index 0.
        vm.PatternNameDeleteCommand.Execute();
        Assert.Equal(["新規設定"], vm.PatternNames);
        Assert.Equal(0, vm.PatternSelectIdx);
    }

    [Fact]
    public void TheDefaultTextIsTheFirstPatternsText()
    {
        using var host = new SpeakCtrlHost();
        var vm = Open(host);
        vm.SpeakStandby = "";
        vm.SpeakGameStart = "";
        // DefaultSpeak takes the call type as its parameter and refills that text from the first
        // pattern, which here still holds the resource defaults.
        vm.DefaultSpeak.Execute(SpeakType.StandBy);
        vm.DefaultSpeak.Execute(SpeakType.GameStart);
        Assert.Equal((SpeakCtrlHost.Resource("DefaultStandByCall"), SpeakCtrlHost.Resource("DefaultGameStartCall")), (vm.SpeakStandby, vm.SpeakGameStart));
    }

    [Fact]
    public async Task ATestSpeaksTheSampleWithTheChosenVoice()
    {
        using var host = new SpeakCtrlHost();
        var vm = Open(host);
        // Speaking is attempted only after the view model reports VOICEVOX available.
        await SpeakCtrlHost.Until(() => vm.IsVoiceVoxAvailable);
        // The expected sentence shows how the placeholders resolve: {0}{1}{2} and {3}{4}{5} give
        // each side's team and player, and {7}{6} give the place name, then its number.
        vm.SpeakStandby = "{0}{1}{2}/{3}{4}{5}/{7}{6}";
        vm.TestSpeak.Execute(SpeakType.StandBy);
        await SpeakCtrlHost.Until(() => !vm.IsSpeaking);
        // The standby call keeps the Windows voice, so the sample is played by Windows speech.
        Assert.Equal([("チームＡ、ヤマダタロウ/チームＢ、タナカイチロウ/テーブル1", "+10%", "+10%")], host.SpeechPlayer.Played);

        vm.VoiceTypeGameStart = VoiceType.VoiceVox;
        vm.VoiceSpeakerGameStartIdx = 1;
        vm.VoiceSpeakerGameStartStyleIdx = 2;
        vm.TestSpeak.Execute(SpeakType.GameStart);
        await SpeakCtrlHost.Until(() => !vm.IsSpeaking);
        var speakers = await host.Get<IVoicevoxEngineService>().GetSpeakersAsync();
        // The single VOICEVOX playback of the game-start test must use speaker 1's style 2.
        Assert.Equal(speakers[1].styles[2].id, Assert.Single(host.Voicevox.Played).StyleId);
    }

    [Fact]
    public void ATestNeedsTheLastNamesAndForAGameStartThePlace()
    {
        using var host = new SpeakCtrlHost();
        var vm = Open(host);
        // An empty last name on the second sample item stops the standby test with NameNullError.
        vm.SpeakCtrlItems[1].LastName[1] = "";
        vm.TestSpeak.Execute(SpeakType.StandBy);
        Assert.Equal(SpeakCtrlHost.Resource("NameNullError"), vm.ErrorMsg);

        // An empty place on the first sample item stops the game-start test with PlaceNullError.
        // Neither refused test speaks anything.
        vm.SpeakCtrlItems[0].Place = "";
        vm.TestSpeak.Execute(SpeakType.GameStart);
        Assert.Equal(SpeakCtrlHost.Resource("PlaceNullError"), vm.ErrorMsg);
        Assert.Empty(host.SpeechPlayer.Played);
    }

    [Fact]
    public async Task WhileTheEngineIsNotRunningEveryCallOpensWithTheWindowsVoice()
    {
        using var host = new SpeakCtrlHost();
        var pattern = host.Get<ISpeakCtrlSettingsMethod>().ReadSettings(host.Folder).Single();
        // Both calls are saved with VoiceVox before the dialog opens.
        pattern.StandbyCall.VoiceType = VoiceType.VoiceVox;
        pattern.GameStartCall.VoiceType = VoiceType.VoiceVox;
        host.Get<ISpeakCtrlSettingsMethod>().SaveSettings(host.Folder, [pattern]);

        var vm = Open(host);
        // With the engine not started, the dialog shows Windows for both calls despite the saved
        // choice.
        Assert.Equal((VoiceType.Windows, VoiceType.Windows), (vm.VoiceTypeStandbay, vm.VoiceTypeGameStart));

        var engine = host.Get<IVoicevoxEngineService>();
        // Once the engine is started, a newly opened dialog keeps the saved VoiceVox choice. The
        // finally block releases the engine so it is not left running after the test.
        await engine.InitializeAsync();
        try
        {
            vm = Open(host);
            Assert.Equal((VoiceType.VoiceVox, VoiceType.VoiceVox), (vm.VoiceTypeStandbay, vm.VoiceTypeGameStart));
        }
        finally { await engine.ReleaseAsync(); }
    }
}
