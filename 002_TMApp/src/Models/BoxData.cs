/*
 * A bindable model of one box row in BoxInfo, plus display-only player fields and in-memory grid
 * positions. Every settable property except MaxRowNum goes through the base SetProperty.
 * MoveRowNum also validates itself on each set, using the data annotations and the static
 * MoveRowNumValidation. That check compares the entered row against MaxRowNum on the same
 * instance. FreeSpaceOrKiken is computed on read and has no backing field.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using TMApp.Behaviors;

namespace TMApp.Models
{
    /// <summary>
    /// DBテーブルにマップするクラス
    /// </summary>
    public class BoxData : ValidateableBase, IBoxData
    {
        private int kumi;
        private int boxNo;
        /// <summary>
        /// Starts as Consts.PlayerNotSet (0), the value the box methods write for a box with no
        /// player.
        /// </summary>
        private int playerNo = Consts.PlayerNotSet;
        /// <summary>
        /// Nullable, so a box can carry no class point at all.
        /// </summary>
        private int? classPoint;
        private Result result;
        private FreeSpace freeSpace;
        private KikenFlag kikenFlag;
        private int nextWinBoxNo;
        private int nextLoseBoxNo;
        private int nextWinGameNo;
        private int nextLoseGameNo;
        //
        private string playerName;
        private string playerKanaName;
        private string homeName;
        private string homeNameKana;
        private string playerClass;
        // メモリ内のみの値
        private int rowNum;
        /// <summary>
        /// Null means no move has been entered. Validation accepts null without any range check.
        /// </summary>
        private int? moveRowNum;


        // 組数
        public int Kumi { get => kumi; set => SetProperty(ref kumi, value); }
        // ボックス番号
        public int BoxNo { get => boxNo; set => SetProperty(ref boxNo, value); }
        // ランキング番号
        public int PlayerNo { get => playerNo; set => SetProperty(ref playerNo, value); }
        // クラス・ポイント
        public int? ClassPoint { get => classPoint; set => SetProperty(ref classPoint, value); }

        /// <summary>
        /// 試合結果
        /// 
        /// </summary>
        public Result Result { get => result; set => SetProperty(ref result, value); }

        // フリースペース設定
        public FreeSpace FreeSpace { get => freeSpace; set => SetProperty(ref freeSpace, value); }

        // 棄権設定フラグ
        public KikenFlag KikenFlag { get => kikenFlag; set => SetProperty(ref kikenFlag, value); }

        // 次勝ちボックス番号
        public int NextWinBoxNo { get => nextWinBoxNo; set => SetProperty(ref nextWinBoxNo, value); }
        // 次負けボックス番号
        public int NextLoseBoxNo { get => nextLoseBoxNo; set => SetProperty(ref nextLoseBoxNo, value); }
        // 次勝ちゲーム番号
        public int NextWinGameNo { get => nextWinGameNo; set => SetProperty(ref nextWinGameNo, value); }
        // 次負けゲーム番号
        public int NextLoseGameNo { get => nextLoseGameNo; set => SetProperty(ref nextLoseGameNo, value); }

        /// <summary>
        /// 選手名
        /// </summary>
        public string PlayerName { get => playerName; set => SetProperty(ref playerName, value); }
        public string PlayerKanaName { get => playerKanaName; set => SetProperty(ref playerKanaName, value); }
        /// <summary>
        /// True when the box is a free space or its player has withdrawn (Kiken). It is recomputed
        /// on every read and never raises SetProperty itself.
        /// </summary>
        public bool FreeSpaceOrKiken 
        { 
            get
            {
                return (FreeSpace == FreeSpace.FreeSpace || KikenFlag == KikenFlag.Kiken);
            }
        }

        /// <summary>
        /// クラブ名
        /// </summary>
        public string HomeName { get => homeName; set => SetProperty(ref homeName, value); }
        public string HomeNameKana { get => homeNameKana; set => SetProperty(ref homeNameKana, value); }
        public string PlayerClass { get => playerClass; set => SetProperty(ref playerClass, value); }
        /// <summary>
        /// 1-based grid position. GetW1BoxData numbers the rows in read order across all groups.
        /// </summary>
        public int RowNum { get => rowNum; set => SetProperty(ref rowNum, value); }
        /// <summary>
        /// Upper bound for MoveRowNum. As a plain auto-property it bypasses SetProperty, and
        /// changing it does not revalidate MoveRowNum.
        /// </summary>
        public int MaxRowNum { get; set; }
        /// <summary>
        /// 移動先行番号
        /// </summary>
        [RegularExpression("[0-9]+", ErrorMessage = "半角数値を入力してください。")]
        [CustomValidation(typeof(BoxData), nameof(MoveRowNumValidation))]
        public int? MoveRowNum
        {
            get => this.moveRowNum;
            set
            {
                SetProperty(ref this.moveRowNum, value);
                // Validation runs after the value is stored, so an out-of-range number is kept on
                // the object and reported as an error rather than rejected.
                ValidateProperty(value);     // ここがポイント！
            }
        }

        /// <summary>相対チェックを実装する</summary>
        public static ValidationResult MoveRowNumValidation(int? value, ValidationContext context)
        {
            // An empty entry is valid.
            if (!value.HasValue) return ValidationResult.Success!;
            //
            if (context?.ObjectInstance is IBoxData ci)
            {
                var v = value.GetValueOrDefault();
                // Accepts 1 through MaxRowNum. Example: with MaxRowNum 8, the values 0 and 9 fail
                // and 8 passes. If MaxRowNum is left at 0, every non-null value fails.
                if (v <= 0 || v > ci.MaxRowNum)
                {
                    // {1} interpolates the constant 1, so the message shows the literal lower
                    // bound followed by MaxRowNum.
                    return new ValidationResult($"{1}から{ci.MaxRowNum}までの数値を入力してください。");
                }
            }
            return ValidationResult.Success!;
        }

    }
}
