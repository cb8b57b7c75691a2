/*
 * Code-behind for the pattern-name dialog view that only builds its XAML content; Prism's locator
 * attaches the view model.
 */
using Prism.Dialogs;
using SpeakCtrl.ViewModels;
using System.Windows.Controls;

namespace SpeakCtrl.Views
{
    /// <summary>
    /// UcSpeakPatternName.xaml の相互作用ロジック
    /// </summary>
    public partial class UcSpeakPatternName : UserControl
    {
        public UcSpeakPatternName()
        {
            InitializeComponent();
        }
    }
}
