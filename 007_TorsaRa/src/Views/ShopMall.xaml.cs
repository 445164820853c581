using System.Windows.Controls;

namespace TorsaRa.Views
{
    /// <summary>
    /// The shop page of the menu bar; its view model, ShopMallViewModel, adds nothing to show.
    /// </summary>
    public partial class ShopMall : UserControl
    {
        public ShopMall()
        {
            InitializeComponent();
        }
    }
}
