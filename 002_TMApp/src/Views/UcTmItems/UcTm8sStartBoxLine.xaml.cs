/*
 * Bracket line piece exposing a FreeSpace dependency property that a parent can set or bind and
 * the control's XAML can read.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    /// <summary>
    /// UcTm8sStartBoxLine.xaml の相互作用ロジック
    /// </summary>
    public partial class UcTm8sStartBoxLine : UserControl
    {
        //　依存プロパティの定義（FreeSpace というプロパティを追加）
        /// <summary>
        /// The default is NotFreeSpace, and because no change callback is registered, assigning a
        /// value runs nothing here.
        /// </summary>
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                nameof(FreeSpace),
                typeof(FreeSpace),
                typeof(UcTm8sStartBoxLine),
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

        public UcTm8sStartBoxLine()
        {
            InitializeComponent();
        }
    }
}
