/*
 * Main shell window; its constructor limits WPF animation trace output to errors before it loads
 * the XAML layout.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Prism.Ioc;
using TMApp.Models;
using TMApp.ViewModels;

namespace TMApp.Views;

/// <summary>
/// MainWindow.xaml の相互作用ロジック
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        // WPF off evidence suppression
        PresentationTraceSources.AnimationSource.Switch.Level =
          SourceLevels.Error;

        InitializeComponent();
    }
}
