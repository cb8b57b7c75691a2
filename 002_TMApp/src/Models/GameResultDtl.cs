/*
 * Holds one side of a match: its box, its player and the entered point, plus display strings
 * derived from them on each read. Point is stored exactly as given; clamping and range checks
 * happen in GameResult's monitoring setters.
 */
using Prism.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;
using TMApp.Behaviors;
using TMApp.Extentions;

namespace TMApp.Models
{
    public class GameResultDtl : ValidateableBase , IGameResultDtl
    {

        private IBoxData boxData;

        public IBoxData BoxData
        {
            get { return boxData; }
            set { SetProperty(ref boxData, value); }
        }
        private IPlayerData playerData;

        public IPlayerData PlayerData
        {
            get { return playerData; }
            set { SetProperty(ref playerData, value); }
        }
        private int? point;

        public int? Point
        {
            get { return point; }
            set { SetProperty(ref point, value); }
        }

        #region 漢字氏名
        /// <summary>
        /// A box that is not FreeSpace.NotFreeSpace shows the fixed bye label, so PlayerData is only read
        /// for a player box; BoxData must be set first or this throws.
        /// </summary>
        public string PlayerNameKanji
        {
            get {
                return BoxData.FreeSpace == FreeSpace.NotFreeSpace ?
                    PlayerData.KanjiSei + " " + PlayerData.KanjiMei :
                    "（不戦枠）";
            }
        }
        #endregion

        #region 全角スペースで結合させたフリガナ
        public string PlayerNameKana
        {
            get
            {
                // Surname and given name are joined with an ideographic space; PlayerData must be
                // set before this is read.
                return PlayerData.KanaSei + "\u3000" + PlayerData.KanaMei;
            }
        }
        #endregion

        #region 所属名
        public string HomeNameString
        {
            get
            {
                // A null, empty or blank home name gives string.Empty; otherwise the untrimmed
                // name is wrapped, so " X " becomes "[ X ]".
                var s = PlayerData.HomeName;

                return (s?.Trim().IsNullOrEmpty() ?? true) == false ? 
                    "[" + PlayerData.HomeName + "]" :
                    string.Empty;
            }
        }
        #endregion

        #region 段級位ポイント
        /// <summary>
        /// Reads the field directly, so PlayerData must be set. With no rank both parts are null
        /// and the result is a single space.
        /// </summary>
        public string PlayerLankVsCard => playerData.PlayerLank?.ClassName + " " + playerData.PlayerLank?.PointDisp;
        #endregion

        #region 検証エラー定義
        public ErrorsContainer<string> Errors { get => ErrorsContainer; }
        #endregion

    }

}
