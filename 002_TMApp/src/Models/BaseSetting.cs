/*
 * Holds a tournament's base settings as a bindable, validatable object: names, dates, match
 * format, group and remaining counts, table prefix, ordering and class options, and the win point.
 * Properties with DataAnnotations attributes call validation in their setters, and the rest only
 * notify. Remainings is derived by multiplying two counts, and GameFormatNum maps each format code
 * to a number. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TMApp.Models;
using TMApp.Models.Database;
using TMApp.Extentions;
using TMApp.ViewModels;
using TMApp.Behaviors;

namespace TMApp.Models
{
    public class BaseSetting : ValidateableBase, IBaseSetting
    {
        /// <summary>
        /// 大会名
        /// </summary>
        public string GameName { 
            get => _gameName; 
            set => SetProperty(ref _gameName, value);
        }

        private string _gameName;

        /// <summary>
        /// ホール名
        /// </summary>
        public string HoleName
        {
            get => _holeName;
            set => SetProperty(ref _holeName, value);
        }
        private string _holeName;


        /// <summary>
        /// 開始日
        /// </summary>
        public DateTime FromDay
        {
            get => _fromDay;
            set => SetProperty(ref _fromDay, value);
        }
        private DateTime _fromDay = DateTime.Now;

        /// <summary>
        /// 終了日
        /// </summary>
        public DateTime ToDay
        {
            get => _toDay;
            set => SetProperty(ref _toDay, value);
        }
        private DateTime _toDay = DateTime.Now;

        /// <summary>
        /// 試合形式
        /// </summary>
        [Required(ErrorMessage = "試合形式を選択してください。")]
        public string GameFormat
        {
            get => _gameFormat;
            set
            {
                SetProperty(ref _gameFormat, value);
                // Validation runs on every assignment after the value is stored, even when
                // SetProperty finds no change, so errors are rechecked each time.
                ValidateProperty(value, nameof(GameFormat));
            }
        }
        private string _gameFormat = "2S";

        /// <summary>
        /// 組数
        /// </summary>
        [Required(ErrorMessage = "組数を入力してください。")]
        [Range(1, 99, ErrorMessage = "1以上の値を入力してください。")]
        public int? Groups
        {
            get => _groups;
            set
            {
                SetProperty(ref _groups, value);
                ValidateProperty(value, nameof(Groups));
            }
        }
        private int? _groups = 1;

        /// <summary>
        /// 残り人数
        /// </summary>
        [Required(ErrorMessage = "残り人数を選択してください。")]
        public int? Remaining
        {
            get => _remaining;
            set
            {
                SetProperty(ref _remaining, value);
                ValidateProperty(value, nameof(Remaining));
            }
        }
        private int? _remaining = 1;

        /// <summary>
        /// 滞在人数
        /// </summary>
        public int Remainings => (Remaining ?? 0) * (Groups ?? 0);

        /// <summary>
        /// テーブル名
        /// </summary>
        public List<string> Tables { get; } = new();

        /// <summary>
        /// テーブル頭文字
        /// </summary>
        [RegularExpression("[a-zA-Z]+", ErrorMessage = "半角英字のみで入力してください。")]
        public string TablePrefix
        {
            get => _tablePrefix;
            set
            {
                SetProperty(ref _tablePrefix, value);
                ValidateProperty(value, nameof(TablePrefix));
            }
        }
        private string _tablePrefix = "TNo";

        /// <summary>
        /// 場所指定
        /// </summary>
        public string PlaceName
        {
            get => placeName;
            set=> SetProperty(ref placeName, value);
        }

        /// <summary>
        /// 試合順序
        /// </summary>
        public GameMatchOrderPriority GameMatchOrder { 
            get => gameMatchOrder; 
            set=> SetProperty(ref gameMatchOrder, value); 
        }

        /// <summary>
        /// クラス優先設定
        /// </summary>
        public UseClassStatus UseClass { 
            get=> useClass; 
            set=> SetProperty(ref useClass, value);
        }

        /// <summary>
        /// クラス設定誤り
        /// </summary>
        public bool ClassHasError
        {
            get => classHasError;
            set => SetProperty(ref classHasError, value);
        }

        /// <summary>
        /// 決勝進出者
        /// </summary>
        [RegularExpression("[0-9]+",ErrorMessage = "半角数字を入力してください。")]
        [Range(0, 9999, ErrorMessage = "0～9999までの値を入力してください。")]
        public int? WinPoint
        {
            get => winPoint;
            set
            {

                // A null int? prints as an empty string, so null becomes 0 here and any number is
                // kept; storage and validation never see null from this setter.
                value = string.IsNullOrEmpty(value.ToString()) ? 0 : value;

                SetProperty(ref winPoint, value);
                ValidateProperty(value, nameof(WinPoint));
            }
        }

        public int W1MaxKumiOfNumber
        {
            get => w1MaxKumiOfNumber;
            set => SetProperty(ref w1MaxKumiOfNumber, value);
        }
        public  PlayoffStatus Playoff { get; set; }

        /// <summary>
        /// 選手情報編集状態
        /// false:Leaveしていない
        /// True:Leaveした
        /// </summary>
        public bool PlayerInfoLeave { get; set; } = false;

        /// <summary>
        /// Maps each format code to its number, for example "16W" gives 16, and the default
        /// GameFormat "2S" is one of the keys; indexing with an unlisted code throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<string, int> GameFormatNum { get; } = new()
                    {
                        { "2S", 2 },
                        { "4S", 4 },
                        { "8S", 8 },
                        { "16S", 16 },
                        { "32S", 32 },
                        { "8W", 8 },
                        { "16W", 16 }

                    };
        private string placeName;
        private GameMatchOrderPriority gameMatchOrder;
        /// <summary>
        /// Class use starts as NotUse, and the other option fields start at their type defaults.
        /// </summary>
        private UseClassStatus useClass = UseClassStatus.NotUse;
        private bool classHasError;
        private int? winPoint=0;
        private int w1MaxKumiOfNumber;


        /// <summary>
        /// MemberwiseClone copies fields one level deep: strings, numbers and dates become
        /// independent, but the Tables list and the GameFormatNum dictionary stay shared with the
        /// original.
        /// </summary>
        public IBaseSetting Clone()
        {
            return (IBaseSetting)this.MemberwiseClone();
        }


    }
}
