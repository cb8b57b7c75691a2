using System.Windows.Controls;

namespace TMApp.Views.Reports
{
    /// <summary>
    /// Interaction logic for Uctm4s.xaml
    /// </summary>
    public partial class UcTm4s : UserControl
    {
        /// <summary>
        /// Layout, names and labels for this bracket report live in the XAML, so this class only
        /// loads it.
        /// </summary>
        public UcTm4s()
        {
            InitializeComponent();
        }
    }
}
