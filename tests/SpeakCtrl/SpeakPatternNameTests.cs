/*
 * Checks the pattern-name dialog's view model. OK waits for a non-empty name, while Cancel is
 * allowed even with no name. The heading depends on whether the PatternName passed on opening is
 * empty (adding) or filled (renaming).
 */
using Prism.Dialogs;
using SpeakCtrl.ViewModels;
using Xunit;

namespace Tests.SpeakCtrl;

public class SpeakPatternNameTests
{
    [Fact]
    public void OkNeedsANameAndTheHeadingTellsAnAddFromARename()
    {
        var add = new UcSpeakPatternNameViewModel();
        add.OnDialogOpened(new DialogParameters { { "PatternName", "" } });
        Assert.Equal("追加パターン名", add.TextValue);
        Assert.False(add.BtnClick.CanExecute("OK"));
        Assert.True(add.BtnClick.CanExecute("Cancel"));
        add.PatternName = "決勝用";
        Assert.True(add.BtnClick.CanExecute("OK"));

        var rename = new UcSpeakPatternNameViewModel();
        rename.OnDialogOpened(new DialogParameters { { "PatternName", "決勝用" } });
        Assert.Equal("パターン名更新", rename.TextValue);
    }
}
