/*
 * Code-behind for a report user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace TMApp.Views.Reports
{
    public partial class UcTm8w : UserControl
    {
        public UcTm8w()
        {
            InitializeComponent();
        }
    }
}
