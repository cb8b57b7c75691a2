/*
 * Code-behind for a match card view; the constructor only loads its XAML layout and adds no
 * behavior.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views
{
    /// <summary>
    /// UcVsCard.xaml の相互作用ロジック
    /// </summary>
    public partial class UcVsCard : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; all behaviour is in the markup and bindings.
        /// </summary>
        public UcVsCard()
        {
            InitializeComponent();
        }
    }
}
