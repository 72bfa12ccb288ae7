/*
 * WPF user control for Main.xaml whose constructor does nothing beyond building the layout
 * declared in that markup.
 */
#region Namespaces

using QuaveNex.Core;
using LiveCharts;
using LiveCharts.Helpers;
using LiveCharts.Wpf;
using Microsoft.Win32;
using Rhino;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace QuaveNex.UI
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : UserControl
    {
        public Main()
        {
            // Must run before any code touches elements named in the XAML, since they are null
            // until this call creates them.
            InitializeComponent();
        }
    }
}
