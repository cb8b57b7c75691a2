/*
 * Bracket line piece carrying a FreeSpace dependency property, which a parent can set or bind and
 * the control's XAML can read.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    public partial class UcTm4sStartBoxLine : UserControl
    {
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
