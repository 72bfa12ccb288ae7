/*
 * A user control holding a metric's value, unit and name as dependency properties for markup to
 * set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaveNex.UI.UserControls
{
    public partial class MetricBox : UserControl
    {
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            // Rounds to one decimal, 12.34 to 12.3, only when set through this property in code;
            // bindings and XAML call SetValue directly and keep the full value.
            set { SetValue(ValueProperty, System.Math.Round(value, 1)); }
        }

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public string MetricName
        {
            get { return (string)GetValue(MetricNameProperty); }
            set { SetValue(MetricNameProperty, value); }
        }

        public MetricBox()
        {
            InitializeComponent();
        }

        // Dependency Properties
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(MetricBox), new PropertyMetadata(0.0));

        /// <summary>
        /// Defaults must match the registered type, which is why Value's default is 0.0 rather than
        /// 0 and the strings default to string.Empty.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(string), typeof(MetricBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MetricNameProperty =
            DependencyProperty.Register("MetricName", typeof(string), typeof(MetricBox), new PropertyMetadata(string.Empty));
    }
}
