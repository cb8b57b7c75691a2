/*
 * Bracket line piece whose only state is the FreeSpace dependency property, which a parent can set
 * or bind and the control's XAML can read.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    public partial class UcTm16sStartBoxLine : UserControl
    {
        /// <summary>
        /// Defaults to NotFreeSpace; no change callback is registered, so a new value runs no code
        /// here.
        /// </summary>
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                nameof(FreeSpace),
                typeof(FreeSpace),
                typeof(UcTm16sStartBoxLine),
                new FrameworkPropertyMetadata(FreeSpace.NotFreeSpace));

        public FreeSpace FreeSpace
        {
            get => (FreeSpace)GetValue(FreeSpaceProperty);
            set => SetValue(FreeSpaceProperty, value);
        }

        public UcTm16sStartBoxLine()
        {
            InitializeComponent();
        }
    }
}
