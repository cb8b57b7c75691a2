/*
 * Bracket line piece whose single piece of state is the FreeSpace dependency property, settable or
 * bindable from a parent and readable by its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    /// <summary>
    /// UcTm32sStartBoxLine.xaml の相互作用ロジック
    /// </summary>
    public partial class UcTm32sStartBoxLine : UserControl
    {
        //　依存プロパティの定義（FreeSpace というプロパティを追加）
        /// <summary>
        /// Unset instances report NotFreeSpace; the metadata has no change callback, so setting a
        /// value runs no code here.
        /// </summary>
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                nameof(FreeSpace),
                typeof(FreeSpace),
                typeof(UcTm32sStartBoxLine),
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

        public UcTm32sStartBoxLine()
        {
            InitializeComponent();
        }
    }
}
