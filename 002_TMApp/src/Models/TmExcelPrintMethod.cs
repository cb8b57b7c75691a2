/*
 * Builds a bracket report workbook from a template chosen by BaseSetting.GameFormat. A caller sets
 * OutputPath, usually from GetOutputPath, and TmExcelParam, then calls ExcelPrint. MakeExcel
 * copies the template file to the output path, clones its "template" sheet once per block, fills
 * each clone, deletes the template sheet and saves. Filling is driven by cell comments: A1's
 * comment names the edit range through a SetArea item, and each commented cell in that range lists
 * items in braces. Each item is parsed into an ITmExcelProperty and dispatched on its type to
 * write a value, colour a name red or draw a red border.
 */
using ClosedXML.Excel;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using TMApp.Properties;
using TMApp.ViewModels.Reports;
using Unity;
using Unity.Resolution;

namespace TMApp.Models
{
    public class TmExcelPrintMethod : ITmExcelPrintMethod
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }
        [Dependency]
        public ILog Log { get; set; }
        [Dependency]
        public IBaseSetting BaseSetting { get; set; }
        [Dependency]
        public ITmSelect TmSelect { get; set; }
        /// <summary>
        /// This property is not injected, so it must be assigned before ExcelPrint or MakeExcel
        /// fails when it reads BlockItems.
        /// </summary>
        public ITmExcelParam TmExcelParam { get; set; }

        public string OutputPath { get ; set; }

        /// <summary>Excel:TM帳票出力</summary>
        public void ExcelPrint()
        {
            try
            {
                // An empty path, as returned by GetOutputPath when the dialog is cancelled, writes
                // nothing.
                if (string.IsNullOrEmpty(OutputPath))
                {
                    return;
                }
                Log.Info("Excel出力　start.");
                MakeExcel(OutputPath);
                Log.Info("Excel出力　end.");

            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }
        private void MakeExcel(string outputPath)
        {
            var templateFile = GetTemplatePath();
            // The template is copied over any existing file and the workbook is opened on the
            // copy, so the template file itself is never modified.
            File.Copy(templateFile, outputPath,true);
            Log.Info($"File Copy from:{templateFile}  to:{outputPath}");
            using var workbook = new XLWorkbook(outputPath);
            Log.Info($"WorkBook Open.");
            int sequence = 0;
            foreach (var blockItem in TmExcelParam.BlockItems)
            {
                // The pre-increment gives the first block position 1, so the sheets appear in
                // block order ahead of the template. For example, a block with Kumi "A" becomes
                // sheet "A組".
                Log.Info($"WorkSHeet[{++sequence}] edit start.");
                var sheet = workbook.Worksheet("template").CopyTo(blockItem.Kumi + "組", sequence);
                // The point flag comes from TmSelect.PointDisp, not from TmExcelParam.
                EditSheet(sheet, blockItem, TmSelect.PointDisp);
            }
            // The template is removed only after the loop, because every clone is copied from it.
            workbook.Worksheet("template").Delete();
            Log.Debug($"template sheet delete.");

            workbook.Save();
            Log.Info($"WorkBook Save.");
        }
        private void EditSheet(IXLWorksheet sheet, ITmExcelBlock tmExcelBlock,bool pointDisp)
        {
            // Throws when A1's comment has no SetArea item, since no edit range can be found.
            var param = GetSetAreaParam(sheet);
            if (string.IsNullOrEmpty(param))
            {
                throw new Exception("SetArea未設定");
            }
            // Only cells whose comment has text are edited; the comments in the range are deleted
            // afterwards so that the markers do not appear in the output.
            foreach (IXLCell cell in sheet.Range(param).Cells().Where(x => string.IsNullOrEmpty(x.GetComment().Text) == false))
            {
                    Log.Debug($"Cell[{cell.Address}] edit start.");
                EditCell(sheet,cell, tmExcelBlock, pointDisp);
                Log.Debug($"Cell[{cell.Address}] edit end.");
            }
            //コメントを削除
            sheet.Range(param).DeleteComments();
            Log.Debug($"sheet[{sheet.Name}] comment delete.");
        }
        private void EditCell(IXLWorksheet sheet, IXLCell cell, ITmExcelBlock tmExcelBlock,bool pointDisp)
        {
            // One comment can hold several brace items, and they are applied in order, so a later
            // value item overwrites an earlier one in the same cell.
            var parameters = GetCommentParam(cell.GetComment().Text);
            foreach (var item in parameters)
            {
                var pro = UnityContainer.Resolve<ITmExcelProperty>();
                pro.SetProperty(item);
                switch (pro.PropertyType)
                {
                    case TmExcelPropertyType.GameName:
                        cell.Value = BaseSetting.GameName;
                        break;
                    case TmExcelPropertyType.Kaisaibi:
                        // For example, the same start and end day gives one short date in the
                        // current culture; different days give "start ～ end".
                        cell.Value = BaseSetting.FromDay == BaseSetting.ToDay ?
                            BaseSetting.FromDay.ToString("d", CultureInfo.CurrentCulture) : BaseSetting.FromDay.ToString("d", CultureInfo.CurrentCulture) + " ～ " + BaseSetting.ToDay.ToString("d", CultureInfo.CurrentCulture);
                        break;
                    case TmExcelPropertyType.HoleName:
                        cell.Value = BaseSetting.HoleName;
                        break;
                    case TmExcelPropertyType.Kumi:
                        cell.Value = tmExcelBlock.Kumi ;
                        break;
                    case TmExcelPropertyType.PlayerName:
                        // pro.Index selects the slot in the block's collections; an index beyond a
                        // collection's count throws ArgumentOutOfRangeException.
                        cell.Value = tmExcelBlock.PlayerName[pro.Index];
                        SetKikenProperty(cell, tmExcelBlock, pro);
                        break;
                    case TmExcelPropertyType.HomeName:
                        cell.Value = tmExcelBlock.HomeName[pro.Index];
                        SetKikenProperty(cell, tmExcelBlock, pro);
                        break;
                    case TmExcelPropertyType.GameNo:
                        cell.Value = tmExcelBlock.GameNoDisp[pro.Index];
                        break;
                    case TmExcelPropertyType.Point:
                        // When points are hidden, the cell is set to an empty string.
                        cell.Value = pointDisp ? tmExcelBlock.Point[pro.Index] : "";
                        break;
                    case TmExcelPropertyType.LineBoxNext:
                        SetRuledLine(sheet,cell, tmExcelBlock.LineBoxNext[pro.Index],pro);
                        break;
                    case TmExcelPropertyType.LineBoxResult:
                        SetRuledLine(sheet,cell, tmExcelBlock.LineBoxResult[pro.Index],pro);
                        break;
                    case TmExcelPropertyType.LineGameResult:
                        SetRuledLine(sheet,cell,tmExcelBlock.LineGameResult[pro.Index],pro);
                        break;
                }
            }
        }
        /// <summary>
        /// キケンの場合は赤文字で印字
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="tmExcelBlock"></param>
        /// <param name="property"></param>
        private static void SetKikenProperty(IXLCell cell, ITmExcelBlock tmExcelBlock, ITmExcelProperty property)
        {
            // Kiken is indexed by the same slot as the name, so it needs at least as many entries
            // as PlayerName or HomeName.
            if (tmExcelBlock.Kiken[property.Index] == KikenFlag.Kiken)
            {
                cell.Style.Font.FontColor = XLColor.Red;
            }
        }

        /// <summary>
        /// 勝者の場合は赤枠線で印字
        /// </summary>
        /// <param name="result"></param>
        private static void SetRuledLine(IXLWorksheet sheet, IXLCell cell, Result result, ITmExcelProperty property)
        {
            //罫線設定
            if (result == Result.Win)
            {
                // Only a Win draws a border. The range runs from FromAddress, or from this cell
                // when FromAddress is unset, to ToAddress. For example, cell C5 with
                // "LineBoxNext,R,0,E5" gives range C5:E5, and its right border is made thick and
                // red.
                var xLRange = sheet.Range(property.GetRangeStr(cell.Address.ToString()));
                switch (property.Position)
                {
                    case TmExcelPropertyPositionType.T:
                        xLRange.Style.Border.TopBorder = XLBorderStyleValues.Thick;
                        xLRange.Style.Border.TopBorderColor = XLColor.Red;
                        break;
                    case TmExcelPropertyPositionType.R:
                        xLRange.Style.Border.RightBorder = XLBorderStyleValues.Thick;
                        xLRange.Style.Border.RightBorderColor = XLColor.Red;
                        break;
                    case TmExcelPropertyPositionType.B:
                        xLRange.Style.Border.BottomBorder = XLBorderStyleValues.Thick;
                        xLRange.Style.Border.BottomBorderColor = XLColor.Red;
                        break;
                    case TmExcelPropertyPositionType.L:
                        xLRange.Style.Border.LeftBorder = XLBorderStyleValues.Thick;
                        xLRange.Style.Border.LeftBorderColor = XLColor.Red;
                        break;
                }
            }
        }
        /// <summary>
        /// セルに埋め込まれた編集領域設定値の取得
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        private static string GetSetAreaParam(IXLWorksheet sheet)
        {
            // For example, an A1 comment "{SetArea,B2:K40}" yields "B2:K40". The first item
            // containing SetArea anywhere in its text is used, and an item without a comma throws
            // because there is no second field.
            var comment = sheet.Cell("A1").GetComment().Text;
            var parameters = GetCommentParam(comment);
            foreach (var param in parameters)
            {
                if (param.IndexOf("SetArea") > -1)
                {
                    return param.Split(",")[1];
                }
            }
            return "";
        }
        private static List<string> GetCommentParam(string comment)
        {
            var parameters = new List<string>();
            // The lazy match with lookarounds returns the text between each "{" and the nearest
            // "}", without the braces, so "{Kumi}{PlayerName,0}" gives "Kumi" and "PlayerName,0".
            // Because "." does not match a line break, an item cannot span lines.
            var matchs = Regex.Matches(comment, @"(?<={).*?(?=})");
            parameters.AddRange(matchs.Select(match => match.Value));
            return parameters;
        }

        /// <summary>
        /// テンプレートのパスを取得
        /// </summary>
        /// <returns></returns>
        private string GetTemplatePath()
        {

            //実行ファイルパスを取得
            // The program's folder, where the build copies Resources; the process may be the dotnet host.
            string ap = AppContext.BaseDirectory;
            Log.Info("実行ファイルパス：" + ap);

            // For example, GameFormat "8S" gives Resources\8S-template.xlsx under the program's
            // base directory.
            return Path.Combine(ap,"Resources",$"{BaseSetting.GameFormat}-template.xlsx");


        }
        /// <summary>
        /// 出力先パス取得
        /// </summary>
        /// <returns></returns>
        public string GetOutputPath()
        {
            //ファイルに保存する
            using (var dialog = new CommonSaveFileDialog
            {
                RestoreDirectory = true,
                //「Excelブック」をデフォルトにする
                DefaultExtension = "xlsx"
            })
            {
                //フォーマットにExcelを設定
                dialog.Filters.Add(new CommonFileDialogFilter("Excelファイル", "*.xlsx"));
                //タイトル
                dialog.Title = Resources.SaveExcelFileDialog_Title;

                // A cancelled dialog returns an empty string, which ExcelPrint treats as nothing
                // to do.
                if (dialog.ShowDialog() != CommonFileDialogResult.OK)
                {
                    return "";
                }
                return dialog.FileName;

            }
        }
        /// <summary>
        /// ゲーム形式からインスタンス生成
        /// </summary>
        /// <returns></returns>
        public ITmExcelBlock GetVmInstance()
        {

            // Each listed view model is returned as an ITmExcelBlock, and any other format string
            // yields null.
            return BaseSetting.GameFormat switch
            {
                "2S" => UnityContainer.Resolve<UcTm2sViewModel>(),
                "4S" => UnityContainer.Resolve<UcTm4sViewModel>(),
                "8S" => UnityContainer.Resolve<UcTm8sViewModel>(),
                "16S" => UnityContainer.Resolve<UcTm16sViewModel>(),
                "32S" => UnityContainer.Resolve<UcTm32sViewModel>(),
                "8W" => UnityContainer.Resolve<UcTm8wViewModel>(),
                "16W" => UnityContainer.Resolve<UcTm16wViewModel>(),
                _ => null,
            };
        }
    }
}
