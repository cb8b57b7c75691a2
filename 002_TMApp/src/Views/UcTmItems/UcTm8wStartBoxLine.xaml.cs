/*
 * Bracket line piece whose only state is a FreeSpace dependency property, set or bound from a
 * parent and readable by the control's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    public partial class UcTm8wStartBoxLine : UserControl
    {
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
