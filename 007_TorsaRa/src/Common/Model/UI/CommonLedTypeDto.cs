using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LibCommon.Model.GamepadConfigBean;
using TorsaRa.Common.Model.IndexModel;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Model.UI
{
    /// <summary>
    /// 灯效模式 of the older LED config (LedBean, K1 and other pads): the LEDModeEnum modes; the pad
    /// plays them itself from Mode, RgbColor0 and RgbColor1. ColorNum is how many of the two colours
    /// the mode uses.
    /// </summary>
    public class CommonLedTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ColorNum { get; set; }
        public bool IsShowTimeAdjustBox { get; set; }
        public ObservableCollection<ColorListModel> ColorList { get; set; }

        private static readonly string[] DefaultColors = { "#FF0000", "#0000FF" };

        public static List<CommonLedTypeDto> GetDefaultConfig()
        {
            return Enum.GetValues(typeof(LEDModeEnum)).Cast<LEDModeEnum>().Select(mode => new CommonLedTypeDto
            {
                Id = (int)mode,
                Name = GamepadResConverter.ConvertLEDModeToString(mode),
                ColorNum = mode == LEDModeEnum.Gradient ? 2 : mode == LEDModeEnum.Flowinglight || mode == LEDModeEnum.Close ? 0 : 1,
                IsShowTimeAdjustBox = mode == LEDModeEnum.Flowinglight || mode == LEDModeEnum.Breathing || mode == LEDModeEnum.Gradient
            }).ToList();
        }

        public ObservableCollection<ColorListModel> GetColorList()
        {
            return new ObservableCollection<ColorListModel>(DefaultColors.Take(ColorNum).Select(c => new ColorListModel { Color = c }));
        }

        /// <summary>
        /// The colours stored in the config; a missing one takes the default.
        /// </summary>
        public ObservableCollection<ColorListModel> GetColorList(LedBean led)
        {
            var stored = new[] { led?.RgbColor0, led?.RgbColor1 };
            var list = GetColorList();
            for (int i = 0; i < list.Count; i++)
            {
                if (stored[i]?.Count == 3) list[i].Color = ConvertUtils.RGBToHex(stored[i].ToArray());
            }
            return list;
        }
    }
}
