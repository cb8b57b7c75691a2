using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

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
