using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// The controller test page (PrismManager.GamePadTestView).
    /// </summary>
    public partial class GamepadTestView : UserControl
    {
        public GamepadTestView()
        {
            InitializeComponent();
        }
    }
}
