/*
 * Code-behind for a second match card view; the constructor loads its XAML layout and nothing else
 * runs here.
 */
using System.Windows;
using System.Windows.Controls;
using static TMApp.ViewModels.MenuViewModel;

namespace TMApp.Views
{
    /// <summary>
    /// UcVsCardUseClass.xaml の相互作用ロジック
    /// </summary>
    public partial class UcVsCardUseClass : UserControl
    {
        public UcVsCardUseClass()
        {
            InitializeComponent();
        }
    }
}
