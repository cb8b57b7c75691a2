/*
 * A user control whose FreeSpace value is a dependency property, so XAML bindings and styles can
 * set it.
 */
using TMApp.Models;
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.UcTmItems;

public partial class UcTmBoxLine : UserControl
{
    /// <summary>
    /// Until a binding, style or local value sets it, the property reads FreeSpace.NotFreeSpace.
    /// </summary>
    public static readonly DependencyProperty FreeSpaceProperty =
        DependencyProperty.Register(nameof(FreeSpace), typeof(FreeSpace),
            typeof(UcTmBoxLine), new FrameworkPropertyMetadata(FreeSpace.NotFreeSpace));
    public FreeSpace FreeSpace { get => (FreeSpace)GetValue(FreeSpaceProperty); set => SetValue(FreeSpaceProperty, value); }

    public UcTmBoxLine() { InitializeComponent(); }
}
