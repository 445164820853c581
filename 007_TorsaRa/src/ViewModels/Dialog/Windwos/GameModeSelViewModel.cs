/*
 * Backs a window where the user picks a mode. The choice becomes that mode's default config, which
 * is saved for the current game through a CreateConfigHomeViewModel, after which the window raises
 * CloseRequest.
 */
using System;

using TorsaRa.Common;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.bs1;
using TorsaRa.Views.Dialog.Windwos;

using LibCommon.Utils;

using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
    public partial class GameModeSelViewModel : BindableBase, IDialogAware
    {
        public GameModeSelViewModel()
        {
            ThemeModel = ThemeUtils.GetThemeInfo();
        }

        public event Action<IDialogResult> RequestClose;

		private DelegateCommand<string> _SelModeCmd;
		public DelegateCommand<string> SelModeCmd => _SelModeCmd ?? (_SelModeCmd = new DelegateCommand<string>(ExecuteSelModeCmd));

		void ExecuteSelModeCmd(string param)
        {
            // The chosen mode's default config is saved for the current game, as the create-config
            // window's Save does with its template.
            CreateConfigHomeViewModel createConfig = new CreateConfigHomeViewModel();
            // param must be an integer mode tag; int.Parse throws on other text after the helper
            // is built but before anything is saved. The helper's constructor has already read the
            // local configs and run InitDefault, and that template is overwritten here.
            createConfig.SelGameConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo.FirmwareName, "xinput", int.Parse(param));
            // Execute runs ExecuteSaveCmd at once. Nothing subscribes to the helper's
            // CloseRequest, so only this window's own event below closes anything.
            createConfig.SaveCmd.Execute();
            //用户在配置模式选中了模式，关闭窗口
            CloseRequest?.Invoke();
        }

        public event Action CloseRequest;

        private ThemeModel _themeModel;
        public ThemeModel ThemeModel
        {
            get
            {
                return _themeModel;
            }
            set
            {
                if (object.Equals(this._themeModel, value)) return;
                this._themeModel = value;
                RaisePropertyChanged("ThemeModel");
            }
        }
    }
}
