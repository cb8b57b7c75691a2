using System.Windows;

namespace TMApp.Models
{
    /// <summary>
    /// Holds the text, icon and buttons for a message box request.
    /// </summary>
    public class MessageWindow : IMessageWindow
    {
        /// <summary>
        /// メッセージ
        /// </summary>
        public string MessageString { get; set; }

        /// <summary>
        /// アイコン
        /// </summary>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// ボタン
        /// </summary>
        public MessageBoxButton Button { get; set; }
    }
}
