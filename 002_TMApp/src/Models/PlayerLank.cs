/*
 * Represents one editable rank row with an ID, a class name and a point value, and validates the
 * row through data annotations each time ClassName or Point is set. Duplicate detection is not
 * done here. The owner supplies LankCheckFunc and PointCheckFunc, and the static validators call
 * them with the new value and this row's ID, treating false as a duplicate. When no function is
 * set, only the required, digit-pattern and nonzero rules apply.
 */
using System.ComponentModel.DataAnnotations;
using System;
using TMApp.Behaviors;

namespace TMApp.Models
{
    public class PlayerLank : ValidateableBase, IPlayerLank
    {
        private int id;
        private string _className;
        /// <summary>
        /// Starts at 1 so that a newly created row already passes the nonzero rule in
        /// PointValidation.
        /// </summary>
        private int? point =1;

        public int ID { get => id; set => SetProperty(ref id, value); }
        [Required(ErrorMessage = "クラス名を入力してください。")]
        [CustomValidation(typeof(PlayerLank), "LankValidation")]
        public string ClassName { get => _className; set {
                this.SetProperty(ref _className, value);
                ValidateProperty(value);
            } }
        [Required(ErrorMessage = "ポイントを入力してください。")]
        [RegularExpression("[0-9]+", ErrorMessage = "半角数字を入力してください。")]
        [CustomValidation(typeof(PlayerLank), "PointValidation")]
        public int? Point { get => point; set
            {
                this.SetProperty(ref point, value);
                ValidateProperty(value);
            }
        }


        /// <summary>
        /// A zero point shows as an empty string, and 5 shows as "( 5 )"; a null point is not zero,
        /// so it shows as "(  )".
        /// </summary>
        public string PointDisp { get => Point == 0 ? "" : $"( {Point} )"; }

        public Func<string, int, bool> LankCheckFunc { get; set; }
        public Func<int, int, bool> PointCheckFunc { get; set; }

        public static ValidationResult LankValidation(string value, ValidationContext context)
        {
            // The duplicate check only runs when the validated object is an IPlayerLank that has a
            // function assigned; otherwise the name is accepted.
            if (context?.ObjectInstance is IPlayerLank instance &&
                instance.LankCheckFunc != null &&
                instance.LankCheckFunc(value, instance.ID) == false)
            {
                return new ValidationResult("クラスが重複しています。");
            }
            return ValidationResult.Success;
        }

        public static ValidationResult PointValidation(int? value, ValidationContext context)
        {
            // Null and zero are rejected first, so the cast passed to PointCheckFunc below never
            // sees null.
            if (value is null || value == 0)
            {
                return new ValidationResult("1以上の値を入力してください。");
            }
            if (context?.ObjectInstance is IPlayerLank instance &&
                instance.PointCheckFunc != null &&
                instance.PointCheckFunc((int)value, instance.ID) == false)
            {
                return new ValidationResult("ポイントが重複しています。");
            }
            return ValidationResult.Success;
        }


    }
}
