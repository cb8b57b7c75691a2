/*
 * Code-behind for a report user control; its constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace TMApp.Views.Reports;

public partial class UcTm16s : UserControl
{
    public UcTm16s() { InitializeComponent(); }
}
