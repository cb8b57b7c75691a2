/*
 * Code-behind for a second match card view; the constructor loads its XAML layout and nothing else
 * runs here.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views
{
    /// <summary>
    /// UcVsCardUseClass.xaml の相互作用ロジック
    /// </summary>
    public partial class UcVsCardUseClass : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; every behaviour lives in the markup and its bindings.
        /// </summary>
        public UcVsCardUseClass()
        {
            InitializeComponent();
        }
    }
}
