/*
 * Code-behind for the voice settings panel; it only builds the XAML content.
 */
using System.Windows.Controls;

namespace SpeakCtrl.Views
{
    /// <summary>
    /// UcSpeakSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class UcSpeakSetting : UserControl
    {
        public UcSpeakSetting()
        {
            InitializeComponent();
        }
    }
}
