/*
 * Bracket line piece whose single piece of state is the FreeSpace dependency property, settable or
 * bindable from a parent and readable by its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.UcTmItems
{
    public partial class UcTm32sStartBoxLine : UserControl
    {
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
