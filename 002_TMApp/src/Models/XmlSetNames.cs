/*
 * Maps the GameInfo section of the settings XML. Each GameFormat carries box trees, a head count,
 * a type given both as a string attribute and as a typed element, and a list of GameMatch entries.
 * A GameMatch holds a games attribute kept as text, a Winners count and GameNumber entries. Each
 * GameNumber describes one match: its number, its two boxes, a next-round line, and the next game
 * and box numbers for the winner and the loser. A box has a BoxNum and Line rectangles. Lists
 * marked XmlElement appear as repeated elements directly under their parent, with no wrapper
 * element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace TMApp.Models
{
    /// <summary>
    /// A rectangle in attribute form, for example &lt;Line X="10" Y="20" W="100" H="2"/&gt;; no
    /// units or drawing meaning are given here.
    /// </summary>
    public class GameInfoLine
    {
        /// <summary>
        /// All four values are attributes. XmlSerializer leaves a missing one at 0 and expects
        /// invariant-culture numbers such as 12.5.
        /// </summary>
        [XmlAttribute("X")]
        public float X { get; set; }

        [XmlAttribute("Y")]
        public float Y { get; set; }

        [XmlAttribute("W")]
        public float W { get; set; }

        [XmlAttribute("H")]
        public float H { get; set; }
    }

    /// <summary>
    /// ボックス
    /// </summary>
    public class GameInfoBox
    {
        /// <summary>
        /// ブロック番号(試合結果以外のMDI子ウインドウで使用します。)
        /// </summary>
        [XmlElement("BoxNum")]
        public int BoxNum { get; set; }

        /// <summary>
        /// ブロック座標データ
        /// </summary>
        [XmlElement("Line")]
        public List<GameInfoLine> Lines { get; set; }
    }


    /// <summary>
    /// 試合番号情報
    /// </summary>
    public class GameInfoGameNumber
    {
        /// <summary>
        /// 試合番号(試合結果MDI子ウインドウで使用します。)
        /// </summary>
        [XmlAttribute("num")]
        public int Num { get; set; }

        /// <summary>
        /// ブロック１情報
        /// </summary>
        [XmlElement("Box1")]
        public GameInfoBox Box1 { get; set; }

        /// <summary>
        /// ブロック２情報
        /// </summary>
        [XmlElement("Box2")]
        public GameInfoBox Box2 { get; set; }

        /// <summary>
        /// 次戦座標
        /// </summary>
        [XmlElement("NextLine")]
        public GameInfoLine NextLine { get; set; }

        /// <summary>
        /// 次戦勝者試合番号(試合結果MDI子ウインドウで使用します)
        /// </summary>
        [XmlElement("NextWinGameNo")]
        public int NextWinGameNo { get; set; }

        /// <summary>
        /// 次戦敗者試合番号(試合結果MDI子ウインドウで使用します。)
        /// </summary>
        [XmlElement("NextLoseGameNo")]
        public int NextLoseGameNo { get; set; }

        /// <summary>
        /// 次戦勝者ボックス番号(試合結果MDI子ウインドウで使用します。)
        /// </summary>
        [XmlElement("NextWinBox")]
        public int NextWinBox { get; set; }

        /// <summary>
        /// 次戦敗者ボックス番号(試合結果MDI子ウインドウで使用します。)
        /// </summary>
        [XmlElement("NextLoseBox")]
        public int NextLoseBox { get; set; }
    }

    /// <summary>
    /// 試合情報
    /// </summary>
    public class GameInfoGameMatch
    {
        /// <summary>
        /// 試合数
        /// </summary>
        [XmlAttribute("games")]
        public string Games { get; set; }
        
        /// <summary>
        /// 勝ち数
        /// </summary>
        [XmlElement("Winners")]
        public int Winners { get; set; }

        /// <summary>
        /// 試合番号情報リスト
        /// </summary>
        [XmlElement("GameNumber")]
        public List<GameInfoGameNumber> GameNumber { get; set; }
    }

    /// <summary>
    /// 種目情報
    /// </summary>
    public class GameInfoGameFormat
    {
        [XmlElement("BoxTree")]
        public List<BoxTree> BoxTree { get; set; }

        [XmlElement("NumberOfPeople")]
        public int NumberOfPeople { get; set; }

        #region Excelバージョンの第2世代関連
        /// <summary>
        /// 設定ファイル調整用
        /// </summary>
        [XmlAttribute("type")]
        public string GameType { get; set; }
        #endregion

        #region ２０１５年９月８日時点のバージョン
        /// <summary>
        /// 種別情報
        /// </summary>
        [XmlElement("Type")]
        public GameType Type { get; set; }
        #endregion

        /// <summary>
        /// 試合情報リスト(Excelバージョンの第2世代関連)
        /// </summary>
        [XmlElement("GameMatch")]
        public List<GameInfoGameMatch> GameMatch { get; set; }
    }

    /// <summary>
    /// Gameinfoであらわしたゲーム情報
    /// </summary>
    public class GameInfo
    {
        /// <summary>
        /// 種目情報リスト
        /// </summary>
        [XmlElement("GameFormat")]
        public List<GameInfoGameFormat> GameFormat { get; set; }

    }
}
