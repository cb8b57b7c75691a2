/*
 * Code-behind for the main tournament view; its only work is loading the XAML layout in the
 * constructor.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using TMApp.ViewModels;

namespace TMApp.Views
{
    /// <summary>
    /// UcTmMain.xaml の相互作用ロジック
    /// </summary>
    public partial class UcTmMain : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; all behaviour is in the markup and bindings.
        /// </summary>
        public UcTmMain()
        {
            InitializeComponent();
        }
    }
}
