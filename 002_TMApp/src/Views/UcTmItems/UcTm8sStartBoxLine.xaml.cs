/*
 * Bracket line piece exposing a FreeSpace dependency property that a parent can set or bind and
 * the control's XAML can read.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    public partial class UcTm8sStartBoxLine : UserControl
    {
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
