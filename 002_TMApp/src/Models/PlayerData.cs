/*
 * Holds one player's editable data for binding: names, Kumi and KumiOfNumber, class, loss count,
 * win and playoff status, plus the limits its validators check against. Setters store through
 * SetProperty from ValidateableBase, and Kumi, KumiOfNumber, PlayerClass and KanjiSei then call
 * ValidateProperty, which applies the DataAnnotations attributes on that property, including the
 * static custom validators at the end. Those validators read MaxKumiNumber, MaxKumiOfNumber and
 * UseClass from the instance through the validation context, so these must be set before the
 * validated properties are assigned, or the check runs against their defaults. BoxSetOK is
 * computed from the Kumi fields and the error state.
 */
using System.ComponentModel.DataAnnotations;
using TMApp.Behaviors;

namespace TMApp.Models
{
    /// <summary>
    /// プレイヤー情報クラス
    /// </summary>
    public class PlayerData : ValidateableBase, IPlayerData
    {

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        private int playerNo = Consts.PlayerNotSet;

        /// <summary>
        /// ホーム名（漢字）
        /// </summary>
        private string homeName;

        /// <summary>
        /// ホーム名（かな）
        /// </summary>
        private string homeNameKana;

        /// <summary>
        /// 漢字（姓）
        /// </summary>
        private string kanjiSei;
        /// <summary>
        /// 漢字（名）
        /// </summary>
        private string kanjiMei;
        /// <summary>
        /// かな（セイ）
        /// </summary>
        private string kanaSei;
        /// <summary>
        /// かな（メイ）
        /// </summary>
        private string kanaMei;

        /// <summary>
        /// 組
        /// </summary>
        private int? kumi;

        /// <summary>
        /// 組内通し
        /// </summary>
        private int? kumiOfNumber;

        /// <summary>
        /// プレイヤークラス
        /// </summary>
        private int playerClass;

        /// <summary>
        /// 負け数
        /// </summary>
        private int loseCount;

        /// <summary>
        /// 勝敗フラグ
        /// </summary>
        private WinFlagType winFlag;

        /// <summary>
        /// 組情報を手動変更したか否か
        /// </summary>
        private bool boxSetOk;

        private bool playerSelect;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlayerData()
        {
        }

        /// <summary>
        /// プレイヤー番号
        /// </summary>
        public int PlayerNo
        {
            // Starts at Consts.PlayerNotSet through the field initializer until assigned.
            get { return this.playerNo; }
            set { SetProperty(ref this.playerNo, value); }
        }

        /// <summary>
        /// ホーム名（漢字）
        /// </summary>
        public string HomeName
        {
            get { return this.homeName; }
            // Leading and trailing spaces are removed before storing; null stays null through the
            // ?. operator.
            set { SetProperty(ref this.homeName, value?.Trim()); }

        }

        /// <summary>
        /// ホーム名（かな）
        /// </summary>
        public string HomeNameKana
        {
            get { return this.homeNameKana; }
            // Stored exactly as given, without the trimming the name setters around it apply.
            set { SetProperty(ref this.homeNameKana, value); }
        }

        /// <summary>
        /// 漢字（姓）
        /// </summary>
        [Required(ErrorMessage = "漢字（姓）は必須入力です。")]
        public string KanjiSei
        {
            get { return this.kanjiSei; }
            set
            {
                SetProperty(ref this.kanjiSei, value?.Trim());            
                // Validates the raw argument rather than the trimmed field; Required rejects null,
                // empty and whitespace-only strings, so "  " is stored as "" and flagged either
                // way.
                ValidateProperty(value, nameof(KanjiSei));
            }
        }

        /// <summary>
        /// 漢字（名）
        /// </summary>
        public string KanjiMei
        {
            get { return this.kanjiMei; }
            set { SetProperty(ref this.kanjiMei, value?.Trim()); }

        }

        /// <summary>
        /// かな（セイ）
        /// </summary>
        public string KanaSei
        {
            get { return this.kanaSei; }
            set
            {
                SetProperty(ref this.kanaSei, value?.Trim());        
            }
        }

        /// <summary>
        /// かな（メイ）
        /// </summary>
        public string KanaMei
        {
            get { return this.kanaMei; }
            set
            {
                SetProperty(ref this.kanaMei, value?.Trim());     
            }
        }

        /// <summary>
        /// 組
        /// </summary>
        [RegularExpression("[0-9]+", ErrorMessage = "半角数値を入力してください。")]
        [CustomValidation(typeof(PlayerData), nameof(KumiNumberValidation))]
        public int? Kumi
        {
            get { return this.kumi; }
            set
            {
                SetProperty(ref this.kumi, value);
                // KumiNumberValidation reads MaxKumiNumber from this instance, so while
                // MaxKumiNumber is still 0 any non-null value fails.
                ValidateProperty(value, nameof(Kumi));
            }
        }

        /// <summary>
        /// 組内通し
        /// </summary>
        [RegularExpression("[0-9]+", ErrorMessage = "半角数値を入力してください。")]
        [CustomValidation(typeof(PlayerData), nameof(KumiOfNumberValidation))]
        public int? KumiOfNumber
        {
            get { return this.kumiOfNumber; }
            set
            {
                SetProperty(ref this.kumiOfNumber, value);
                // Checked against MaxKumiOfNumber in the same way, so that limit must be set
                // first.
                ValidateProperty(value, nameof(KumiOfNumber));
            }
        }

        /// <summary>
        /// プレイヤークラス
        /// </summary>
        [CustomValidation(typeof(PlayerData), nameof(PlayerLankValidation))]
        public int PlayerClass
        {
            get { return this.playerClass; }
            set
            {
                SetProperty(ref this.playerClass, value);
                // PlayerLankValidation only rejects when UseClass is Use, so UseClass must be set
                // before this for the check to apply.
                ValidateProperty(value, nameof(PlayerClass));
            }
        }

        /// <summary>
        /// プレイヤークラス（識別子）
        /// </summary>
        public IPlayerLank PlayerLank { get; set; }

        /// <summary>
        /// 負け数
        /// </summary>
        public int LoseCount
        {
            get { return this.loseCount; }
            set { SetProperty(ref this.loseCount, value); }
        }

        /// <summary>
        /// 勝敗フラグ
        /// </summary>
        public WinFlagType WinFlag
        {
            get { return this.winFlag; }
            set { SetProperty(ref this.winFlag, value); }
        }

        /// <summary>
        /// Plain auto-property, like PlayerLank, so assigning it goes through neither SetProperty
        /// nor validation.
        /// </summary>
        public PlayoffStatus Playoff { get; set; }


        /// <summary>
        /// 組情報を手動変更したか否か
        /// </summary>
        public bool BoxSetOK
        {
            get
            {
                // True only when Kumi and KumiOfNumber both hold values and HasErrors, inherited
                // from ValidateableBase, is false; e.g. Kumi 3 with KumiOfNumber null gives false.
                if (this.Kumi.HasValue)
                {
                    if (this.KumiOfNumber.HasValue)
                    {
                        if (!HasErrors)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            set
            {
                SetProperty(ref this.boxSetOk, value);
                // The field is reset to false right after SetProperty and the getter never reads
                // it, so the value assigned here does not change what BoxSetOK returns.
                boxSetOk = false;
            }
        }

        /// <summary>
        /// プレイヤーを選択したか否か
        /// </summary>
        public bool PlayerSelect
        {
            get { return this.playerSelect; }
            set { SetProperty(ref this.playerSelect, value); }
        }

        /// <summary>
        /// 組の最大値
        /// </summary>
        public int MaxKumiNumber { get; set; }

        /// <summary>
        /// 組内通しの最大値
        /// </summary>
        public int MaxKumiOfNumber { get; set; }

        /// <summary>
        /// クラスを使用するか否か
        /// </summary>
        public UseClassStatus UseClass { get; set; }


        #region ValidationResultMethod

        /// <summary>
        /// 組のValidationメソッド
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ValidationResult KumiNumberValidation(int? value, ValidationContext context)
        {
            // A null Kumi counts as valid here; BoxSetOK is what reports it as unset.
            if (value is null)
            {
                return ValidationResult.Success;
            }

            // If the context carries no IPlayerData instance the value is accepted without range
            // checks.
            if (context?.ObjectInstance is IPlayerData data)
            {
                // Accepted range is 1 to MaxKumiNumber inclusive; e.g. with MaxKumiNumber 10, both
                // 0 and 11 fail and 10 passes.
                if (value <= 0 || value > data.MaxKumiNumber)
                {
                    return new ValidationResult($"1から{data.MaxKumiNumber}までの数値を入力してください。");
                }
                // Reached only for in-range values, so this two-digit limit matters only when
                // MaxKumiNumber is 100 or more; e.g. with 150 as the maximum, 120 passes the range
                // test and fails here.
                if (value.ToString().Length > 2)
                {
                    return new ValidationResult("2桁までの数値を入力してください。");
                }
            }
            return ValidationResult.Success;
        }

        /// <summary>
        /// 組内通しのValidationメソッド
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ValidationResult KumiOfNumberValidation(int? value, ValidationContext context)
        {
            if (value is null)
            {
                return ValidationResult.Success;
            }

            if (context?.ObjectInstance is IPlayerData data)
            {
                // Same rules as KumiNumberValidation, bounded by MaxKumiOfNumber instead; e.g.
                // with MaxKumiOfNumber 5, 6 fails.
                if (value <= 0 || value > data.MaxKumiOfNumber)
                {
                    return new ValidationResult($"1から{data.MaxKumiOfNumber}までの数値を入力してください。");
                }
                if (value.ToString().Length > 2)
                {
                    return new ValidationResult("2桁までの数値を入力してください。");
                }
            }
            return ValidationResult.Success;
        }

        /// <summary>
        /// PlayerClassのValidationメソッド
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ValidationResult PlayerLankValidation(int value, ValidationContext context)
        {
            if (context?.ObjectInstance is IPlayerData data)
            {
                // When UseClass is not Use every PlayerClass value passes, including
                // Consts.PlayerLankNotSet.
                if (data.UseClass == UseClassStatus.Use)
                {
                    // With classes in use, the not-set marker is the only rejected value; no upper
                    // or lower bound is checked.
                    if (value == Consts.PlayerLankNotSet)
                    {
                        return new ValidationResult("クラスを選択してください。");
                    }
                }
            }
            return ValidationResult.Success;
        }

        #endregion
    }
}
