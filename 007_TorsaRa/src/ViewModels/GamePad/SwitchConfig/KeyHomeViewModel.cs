/*
 * Declares KeyHomeViewModel, a class with no members, base type or behavior, alongside the key
 * dialog view models.
 */
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Services;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.SwitchConfig;
using MaterialDesignThemes.Wpf;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class KeyHomeViewModel 
    {
    }


    
}
