/*
 * Defines the XML shape of the application settings document, rooted at TM-App-Settings: recently
 * used file paths, default player classes with points, and the speech guidance options. Every list
 * and child object starts non-null, so code can add to them right after construction.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TMApp.Models
{
    public class ClassItem 
    {
        [XmlElement("ClassName")]
        public string? ClassName { get; set; }

        [XmlElement("ClassPoint")]
        public int ClassPoint { get; set; }
    }

    public class ClassItems
    {

        /// <summary>
        /// An empty name falls back to the property name, and XmlElement on a list writes each item
        /// as a sibling ClassItem element straight inside DefaultPlayerClass, with no extra wrapper
        /// element.
        /// </summary>
        [XmlElement("")]
        public List<ClassItem> ClassItem { get; set; } = new();
    }

    /// <summary>
    /// アプリケーション設定クラス
    /// </summary>
    [XmlRoot("TM-App-Settings")]
    public class AppSettings
    {
        [XmlElement("UsedFiles")]
        public FilePaths UsedFiles { get; set; } = new();

        [XmlElement("DefaultPlayerClass")]
        public ClassItems DefaultClass { get; set; } = new();
        
        [XmlElement("SpeakInfo")]
        public SpeakInfo SpeakInfo { get; set; } = new();

    }

    /// <summary>
    /// ユーザー画面の音声案内関連の設定情報
    /// </summary>
    public class SpeakInfo
    {
        /// <summary>
        /// 音声案内でTrue、音声案内しないでFalse
        /// </summary>
        [XmlElement("SpeakOnFlag")]
        public bool SpeakOnFlag { get; set; } 

        public int PatternNamesIndex { get; set; }
    }

    public class FilePaths
    {
        /// <summary>
        /// 最近使用したファイル
        /// </summary>
        [XmlElement("FilePath")]
        public List<string> FilePath { get; set; } = new();

    }


}
