/*
 * WPF user control whose code-behind only builds the visual tree declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using LiveCharts;
using LiveCharts.Wpf;


namespace QuaveNex.UI
{
    /// <summary>
    /// Interaction logic for LVCTest.xaml
    /// </summary>
    public partial class LVCTest : UserControl
    {
        public LVCTest()
        {
            InitializeComponent();
        }
    }
}
