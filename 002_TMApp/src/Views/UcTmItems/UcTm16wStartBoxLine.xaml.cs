/*
 * Bracket line piece holding one FreeSpace dependency property, which a parent can set or bind and
 * the control's XAML can read.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    public partial class UcTm16wStartBoxLine : UserControl
    {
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
