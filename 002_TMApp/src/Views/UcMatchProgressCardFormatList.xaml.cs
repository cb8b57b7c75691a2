/*
 * Code-behind for a navigable view; the constructor only loads the XAML layout and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.ViewModels;

namespace TMApp.Views;

/// <summary>
/// UcMatchProgressCardFormatList.xaml の相互作用ロジック
/// </summary>
public partial class UcMatchProgressCardFormatList : UserControl
{
    public UcMatchProgressCardFormatList()
    {
        InitializeComponent();
    }
}
