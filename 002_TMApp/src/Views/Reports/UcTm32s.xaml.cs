using System.Windows.Controls;

namespace TMApp.Views.Reports
{
    /// <summary>
    /// Interaction logic for Uctm32s.xaml
    /// </summary>
    public partial class UcTm32s : UserControl
    {
        /// <summary>
        /// Layout, names and labels for this bracket report live in the XAML, so this class only
        /// loads it.
        /// </summary>
        public UcTm32s()
        {
            InitializeComponent();
        }
    }
}
