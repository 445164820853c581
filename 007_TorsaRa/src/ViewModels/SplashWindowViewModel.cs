/*
 * Declares an empty splash window view model with only a parameterless constructor. It holds no
 * state and has no behaviour to bind to.
 */
using System.Windows;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services.Api;
using TorsaRa.ViewModels;
using LibCommon.Model;
using LibCommon.Utils;
using Middleware;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Assets.Localization.Language;
 
using TorsaRa.Common;

namespace TorsaRa.ViewModels
{
    class SplashWindowViewModel
    {
        public SplashWindowViewModel()
        {

        }

    }
}
