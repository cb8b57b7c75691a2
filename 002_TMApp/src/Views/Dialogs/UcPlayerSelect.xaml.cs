/*
 * Player selection dialog content whose constructor only loads its XAML; it carries no other
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs
{
    /// <summary>
    /// UcPlayerSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class UcPlayerSelect : UserControl
    {
        public UcPlayerSelect()
        {
            this.InitializeComponent();
        }
    }
}
