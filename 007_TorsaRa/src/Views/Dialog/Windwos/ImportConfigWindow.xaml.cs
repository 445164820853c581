/*
 * Shows the config files found by ConfigMigrate in a list and imports the selected one into the
 * GameConfig object passed in by the caller. SaveCmd reads the file as JSON and copies its Config
 * and Name onto that shared object, so the caller sees the change. It then pushes the config to
 * the gamepad on the UI dispatcher and closes the window. Mouse wheel input over the list is
 * passed on to the outer scroll viewer.
 */
using LibCommon.Utils;
using Newtonsoft.Json;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels.GamePad;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// ImportConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportConfigWindow : Window
    {
        /// <summary>
        /// 当前只有一个
        /// </summary>
        public GameConfig GameConfig { get; set; }

        /// <summary>
        /// SaveCmd indexes this list with the list view's SelectedIndex, so it must stay the same
        /// list that is bound as ItemsSource.
        /// </summary>
        public List<ConfigFileDetails> filesList = new List<ConfigFileDetails>();
        public ImportConfigWindow(GameConfig gameConfig)
        {
            this.GameConfig = gameConfig;
            InitializeComponent();

            ConfigMigrate configMigrate = new ConfigMigrate();
            filesList = configMigrate.GetFilesList();
            if (filesList != null && filesList.Any())
            {
                this.mFilesListView.SelectedIndex = 0;
            }
            this.mFilesListView.ItemsSource = filesList;

            //取消
            btnClose.Click += async (s, e) => { this.Close(); };

            this.mFilesListView.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        private async void SaveCmd(object sender, RoutedEventArgs e)
        {
            FLog.d("mFilesListView SelectedIndex:" + this.mFilesListView.SelectedIndex);
            // If nothing is selected, the handler returns and the window stays open.
            if ((int)this.mFilesListView.SelectedIndex < 0) { return; }

            ConfigFileDetails configFileDetails = this.filesList[this.mFilesListView.SelectedIndex];
            string config = System.IO.File.ReadAllText(configFileDetails.FilePath);
            // An empty file imports nothing, but the window still closes.
            if (!string.IsNullOrEmpty(config))
            {
                GameConfig gameConfig = JsonConvert.DeserializeObject<GameConfig>(config);

                GameConfig.Config = gameConfig.Config;
                GameConfig.Name = gameConfig.Name;
                // This runs after Config has been replaced, so the name is written into the newly
                // imported config object.
                GameConfig.Config.Name = gameConfig.Name;

                // The gamepad update runs on the UI thread, through the local page that opened this
                // window: once the config window has been opened, BaseGamePadModel.GetInstance()
                // is one of its pages, which has no config database.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LocalIndexViewModel.GetInstance().UpdateConfigToGamepad();
                });
            }
            this.Close();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marking the event handled stops the list view from using the wheel itself. A
                // copy of the event is then raised on mGameListViewer, so the enclosing viewer
                // scrolls instead.
                e.Handled = true;

                var eventArg =
                    new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                this.mGameListViewer.RaiseEvent(eventArg);
            }
        }
    }
}
