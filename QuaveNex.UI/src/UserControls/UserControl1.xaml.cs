using System.Windows;
using System.Windows.Controls;
namespace QuaveNex.UI.UserControls
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Placeholder control whose XAML holds only an empty grid.
        /// </summary>
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
