/*
 * Code-behind for the pop-up window whose text elements PopUpViewModel's static methods fill;
 * construction also creates a new view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaveNex.UI
{
    /// <summary>
    /// Interaction logic for TestPopUp.xaml
    /// </summary>
    public partial class TestPopUp : Window
    {
        public PopUpViewModel ViewModel { get; set; }
        public TestPopUp()
        {
            InitializeComponent();
            ViewModel = new PopUpViewModel();

        }
    }
}
