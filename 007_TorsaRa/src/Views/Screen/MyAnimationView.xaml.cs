/*
 * User control for the user's animations; its hyperlink opens a video tutorial page in the browser
 * through Link.OpenInBrowser.
 */
using LibCommon.Utils;
using System.Windows.Controls;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// MyAnimationView.xaml 的交互逻辑
    /// </summary>
    public partial class MyAnimationView : UserControl
    {
        public MyAnimationView()
        {
            InitializeComponent();
        }

        private void Hyperlink_VideoTutorial_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Link.OpenInBrowser("https://forum.example/topicDetail?id=71943");
        }

    }
}
