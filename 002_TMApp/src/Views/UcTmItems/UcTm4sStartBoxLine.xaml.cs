/*
 * Bracket line piece carrying a FreeSpace dependency property, which a parent can set or bind and
 * the control's XAML can read.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    /// <summary>
    /// UcTm4sStartBoxLine.xaml の相互作用ロジック
    /// </summary>
    public partial class UcTm4sStartBoxLine : UserControl
    {
        //　依存プロパティの定義（FreeSpace というプロパティを追加）
        /// <summary>
        /// Falls back to NotFreeSpace when never set; with no change callback registered, a new
        /// value triggers no code in this class.
        /// </summary>
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                nameof(FreeSpace),
                typeof(FreeSpace),
                typeof(UcTm4sStartBoxLine),
                new FrameworkPropertyMetadata(FreeSpace.NotFreeSpace));

        /// <summary>
        /// Bindable FreeSpace value for this bracket start line; it is FreeSpace.NotFreeSpace
        /// unless set, so the XAML can bind to or style it.
        /// </summary>
        public FreeSpace FreeSpace
        {
            get => (FreeSpace)GetValue(FreeSpaceProperty);
            set => SetValue(FreeSpaceProperty, value);
        }

        public UcTm4sStartBoxLine()
        {
            InitializeComponent();
        }
    }
}
