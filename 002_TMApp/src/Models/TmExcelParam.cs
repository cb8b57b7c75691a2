/*
 * Data handed to the Excel report writer. TmExcelParam holds the list of blocks and a
 * point-display flag. Each TmExcelBlock holds collections of per-slot values, which the writer
 * indexes by the number parsed from a template cell comment. Kumi is used to name the block's
 * sheet.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TMApp.Models
{
    public class TmExcelParam : ITmExcelParam
    {
        /// <summary>
        /// Getter-only and initialised empty, so callers fill these collections rather than replace
        /// them.
        /// </summary>
        public List<ITmExcelBlock> BlockItems { get; } = [];
        public bool PointDisp { get; set; }
    }

    public class TmExcelBlock:ITmExcelBlock
    {
        public ObservableCollection<string> PlayerName { get; } = [];
        public ObservableCollection<string> HomeName { get; } = [];
        public ObservableCollection<KikenFlag> Kiken { get; } = [];
        public ObservableCollection<Result> LineBoxResult { get; } = [];
        public ObservableCollection<Result> LineBoxNext { get; } = [];
        public ObservableCollection<FreeSpace>LineFreeSpace { get; } = [];
        public ObservableCollection<Result> LineGameResult { get; } = [];
        public ObservableCollection<int> GameNoDisp { get; } = [];
        public ObservableCollection<int?>Point { get; } = [];
        public string Kumi { get; set; }
    }
}
