/*
 * Detects a file's character encoding with ReadJEnc and maps the detected name to a lowercase
 * label, returning an empty string for blank, missing or unrecognized files.
 */
using Hnx8.ReadJEnc;
using System.Text;
using IO = System.IO;

namespace FileEncodingCheck;


public static class EncodingCheck
{


    /// <summary>
    /// ReadJEncライブラリを利用してファイルの文字コードを取得する
    /// </summary>
    /// <param name="path">ファイルのパス</param>
    /// <returns>エンコーディング文字列(utf-8/shift-jis/euc-jp)</returns>
    public static string GetFileEncString(string path)
    {
        string SendString = "";
        string encname;

        path = path?.Trim() ?? "";
        // Null or whitespace-only paths become empty after trimming and return "" without touching
        // the file system.
        if (string.IsNullOrEmpty(path)) { return (SendString); }

        if (IO.File.Exists(path) == false) { return (SendString); }

        var fi = new IO.FileInfo(path);

        // Shift-JIS用のエンコーディングプロバイダを登録
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);


        using (var fr = new FileReader(fi))
        {
            // ファイルを実際に読み込む。この処理で文字コードが判定される。
            encname = fr.Read(fi).Name;

            // Only the UTF-8 (with or without BOM), Shift-JIS and EUC-JP names are mapped; any
            // other detected encoding leaves SendString as "".
            switch (encname)
            {
                case "UTF-8N":
                case "UTF-8":
                    SendString = "utf-8";
                    break;

                case "ShiftJIS":
                    SendString = "shift-jis";
                    break;

                case "EUCJP":
                    SendString = "euc-jp";
                    break;
            }

        }

        return SendString;
    }





}
