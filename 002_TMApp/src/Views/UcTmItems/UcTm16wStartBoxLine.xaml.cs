/*
 * Bracket line piece holding one FreeSpace dependency property, which a parent can set or bind and
 * the control's XAML can read.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    /// <summary>
    /// UcTm16wStartBoxLine.xaml の相互作用ロジック
    /// </summary>
    public partial class UcTm16wStartBoxLine : UserControl
    {
        //　依存プロパティの定義（FreeSpace というプロパティを追加）
        /// <summary>
        /// An instance never assigned reports NotFreeSpace, and since no callback is registered,
        /// changes trigger nothing in this class.
        /// </summary>
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                nameof(FreeSpace),
                typeof(FreeSpace),
                typeof(UcTm16wStartBoxLine),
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

        public UcTm16wStartBoxLine()
        {
            InitializeComponent();
        }
    }
}
