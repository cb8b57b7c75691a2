/*
 * Code-behind for a match card view; the constructor only loads its XAML layout and adds no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;
using static TMApp.ViewModels.MenuViewModel;

namespace TMApp.Views
{
    /// <summary>
    /// UcVsCard.xaml の相互作用ロジック
    /// </summary>
    public partial class UcVsCard : UserControl
    {
        public UcVsCard()
        {
            InitializeComponent();
        }
    }
}
