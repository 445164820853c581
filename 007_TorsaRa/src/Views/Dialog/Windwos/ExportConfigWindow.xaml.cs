/*
 * Export dialog that works on a private copy of a game config and lets the user rename it before
 * export. The name box is copied into the copy when it loses focus. Save checks the name against
 * ConfigMigrate in a fixed order: duplicate name, then empty, then too long. It shows the first
 * matching error and stays open. A successful export shows a success message and closes; a failed
 * one shows an error and keeps the window open.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using System.Windows;
using TorsaRa.Common.Model.Game;
using Newtonsoft.Json;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// ExportConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportConfigWindow : Window
    {   
        public GameConfig GameConfig;
        public ExportConfigWindow(GameConfig gameConfig)
        {
            // A JSON round-trip makes a deep copy, so renaming here never changes the caller's
            // config object.
            GameConfig = JsonConvert.DeserializeObject<GameConfig>(JsonConvert.SerializeObject(gameConfig));
            InitializeComponent();
            mNameInputBox.Text = gameConfig.Name;
        }

        /// <summary>
        /// 取消保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancle(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save(object sender, RoutedEventArgs e)
        {
            ConfigMigrate configMigrate = new ConfigMigrate();
            // Checks stop at the first failure, so an empty name is only reported when
            // CheckNameExists returns false for it.
            if (configMigrate.CheckNameExists(GameConfig))
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_config_error_same_name);
                return;
            }
            else if (string.IsNullOrEmpty(GameConfig.Name))
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_config_empty_error_tip);
                return;
            }
            else if (configMigrate.CheckNameLength(GameConfig))
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_config_error_max_limit);
                return;
            }
            // ExportConfig receives the edited copy, not the original passed to the constructor.
            bool isSuc = configMigrate.ExportConfig(GameConfig);
            if (isSuc)
            {
                MainWindowViewModel.GetInstance().ShowSuccess(StrResources.Home_config_Export_Success);
                Close();
            }
            else
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_config_Export_Failed);
            }
        }

        private void InputChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private void TextInputBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The name is taken from the box only here, so Save uses the text as of the last time
            // the box lost focus.
            GameConfig.Name = mNameInputBox.Text;
        }
    }
}
