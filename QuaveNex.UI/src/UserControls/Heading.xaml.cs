/*
 * A user control exposing one string dependency property, HeadingText, so markup can set or bind
 * it; it defaults to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaveNex.UI.UserControls
{

    public partial class Heading : UserControl
    {
        public static readonly DependencyProperty HeadingTextProperty = DependencyProperty.Register("HeadingText", typeof(string), typeof(Heading), new PropertyMetadata(""));
        public string HeadingText
        {
            // The wrapper only forwards to GetValue and SetValue, since bindings bypass it.
            get { return (string)GetValue(HeadingTextProperty); }
            set { SetValue(HeadingTextProperty, value); }
        }

        public Heading()
        {
            InitializeComponent();
        }
    }
}
