/*
 * Writes a fixed Japanese CSV text to a temp file in four encodings and checks the encoding name
 * that EncodingCheck.GetFileEncString returns for each, including UTF-8 with and without a byte
 * order mark; a blank or missing path must return an empty string.
 */
using System.Text;
using FileEncodingCheck;
using Xunit;

namespace Tests;

public class EncodingCheckTests
{
    private const string Text = "漢字_姓,漢字_名,カナ_姓,カナ_名,所属名\n山田,太郎,ヤマダ,タロウ,東京卓球クラブ\n鈴木,花子,スズキ,ハナコ,大阪体育協会\n";

    /// <summary>
    /// On .NET, Shift-JIS and EUC-JP are available only through the code-pages provider, so it is
    /// registered before any test runs.
    /// </summary>
    static EncodingCheckTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    [Theory]
    [InlineData("utf-8-bom", "utf-8")]
    [InlineData("utf-8", "utf-8")]
    [InlineData("shift-jis", "shift-jis")]
    [InlineData("euc-jp", "euc-jp")]
    public void DetectsTheEncodingOfJapaneseText(string saveAs, string expected)
    {
        var path = Path.GetTempFileName();
        try
        {
            var encoding = saveAs == "utf-8-bom" ? new UTF8Encoding(true)
                : saveAs == "utf-8" ? new UTF8Encoding(false) : Encoding.GetEncoding(saveAs);
            File.WriteAllBytes(path, [.. encoding.GetPreamble(), .. encoding.GetBytes(Text)]);
            Assert.Equal(expected, EncodingCheck.GetFileEncString(path));
        }
        finally { File.Delete(path); }
    }

    [Theory]
    [InlineData("  ")]
    [InlineData("/no/such/folder/players.csv")]
    public void BlankOrMissingPathGivesNothing(string path)
        => Assert.Equal("", EncodingCheck.GetFileEncString(path));
}
