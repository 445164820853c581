/*
 * Declares an empty view-model with no state or behaviour; its constructor does nothing.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Utils;
using System.Windows;

namespace TorsaRa.ViewModels.GamePad.Config
{
    class KeyHomeViewModel
    {
        public KeyHomeViewModel()
        {
        }
    }
}
