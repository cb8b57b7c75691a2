/*
 * Code-behind for a view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TMApp.Views;

/// <summary>
/// UcBlank.xaml の相互作用ロジック
/// </summary>
public partial class UcBlank : UserControl
{
    public UcBlank()
    {
        InitializeComponent();
    }
}
