/*
 * Bracket line piece whose only state is a FreeSpace dependency property, set or bound from a
 * parent and readable by the control's XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    /// <summary>
    /// UcTm8wStartBoxLine.xaml の相互作用ロジック
    /// </summary>
    public partial class UcTm8wStartBoxLine : UserControl
    {
        //　依存プロパティの定義（FreeSpace というプロパティを追加）
        /// <summary>
        /// Reports NotFreeSpace until assigned; no change callback is registered, so assignments
        /// run no code in this class.
        /// </summary>
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                nameof(FreeSpace),
                typeof(FreeSpace),
                typeof(UcTm8wStartBoxLine),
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

        public UcTm8wStartBoxLine()
        {
            InitializeComponent();
        }
    }
}
