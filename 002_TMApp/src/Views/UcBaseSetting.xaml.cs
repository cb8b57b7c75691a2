/*
 * Code-behind for a navigable view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views;

/// <summary>
/// UcBaseSetting.xaml の相互作用ロジック
/// </summary>
public partial class UcBaseSetting : UserControl
{
    public UcBaseSetting()
    {
        InitializeComponent();
    }
}
