/*
 * User control whose constructor only loads its XAML-defined layout; it keeps no state and handles
 * no events in code.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// JoystickDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class JoystickDisplay : UserControl
    {
        public JoystickDisplay()
        {
            InitializeComponent();
        }
    }
}
