/*
 * Maps the settings XML whose root element is Tournament, holding game layout data under GameInfo
 * and database login values under DbInfo. BoxInfo is recursive: each node has a BoxNum and a
 * ChildBox wrapper element of Box children, nesting as deep as the XML does.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace TMApp.Models
{
    /// <summary>
    /// 表示する大会に関する情報
    /// </summary>
    public class BoxInfo
    {
        /// <summary>
        /// ブロック番号
        /// </summary>
        [XmlElement("BoxNum")]
        public int BoxNum { get; set; }
        /// <summary>
        /// 子ブロック情報
        /// </summary>
        [XmlArray("ChildBox"), XmlArrayItem("Box")]
        public List<BoxInfo> ChildBox { get; set; }
    }

    /// <summary>
    /// Pairs a zone name with the single root Box of its tree; deeper boxes nest inside that Box.
    /// </summary>
    public class BoxTree
    {
        /// <summary>
        /// ゾーン名
        /// </summary>
        [XmlElement("Zone")]
        public string Zone { get; set; }
        /// <summary>
        /// ブロック番号
        /// </summary>
        [XmlElement("Box")]
        public BoxInfo Box { get; set; }
    }

    /// <summary>
    /// データベースに接続する時の左記セット
    /// </summary>
    public class DbInfo
    {
        /// <summary>
        /// Both values are read straight from the UserId and Passwd elements, with no handling in
        /// this class.
        /// </summary>
        [XmlElement("UserId")]
        public string UserId { get; set; }

        [XmlElement("Passwd")]
        public string Passwd { get; set; }
    }

    /// <summary>
    /// 大会情報
    /// </summary>
    [XmlRoot("Tournament")]
    public class TournamentInfo
    {
        /// <summary>
        /// 試合セット情報
        /// </summary>
        [XmlElement("GameInfo")]
        public GameInfo GameInfo { get; set; }

        /// <summary>
        /// 大会DB接続先情報
        /// </summary>
        [XmlElement("DbInfo")]
        public DbInfo DbInfo { get; set; }
    }
}
