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
    /// 新灯效模式 (NewLedConfigBean, K2 and F3/F4): one LEDModeEnum mode as frames. LedGroup holds the
    /// 16 frames of 10 LEDs that the pad plays from frame 0 to LoopEnd, one every LoopTime; RgbNum
    /// LEDs are used. ColorNum is how many colours the user sets; KeyFrames says in which frame
    /// each of them stands at full strength.
    /// </summary>
    public class NewLedTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public byte MapType { get; set; }
        public byte RgbNum { get; set; }
        public byte LoopEnd { get; set; }
        public byte LoopTime { get; set; } = 10;
        public byte LightScale { get; set; } = 100;
        public bool IsShowAdjustTimeBox { get; set; }
        public bool IsShowAdjustLightBox { get; set; } = true;
        public int ColorNum { get; set; }
        public int[] KeyFrames { get; set; } = { 0 };
        public List<LedGroup> LedGroup { get; set; }
        public ObservableCollection<ColorListModel> ColorList { get; set; }

        private static readonly string[] DefaultColors = { "#FF0000", "#0000FF" };
        private static readonly string[] Rainbow = { "#FF0000", "#FFFF00", "#00FF00", "#00FFFF", "#0000FF", "#FF00FF" };

        public static List<NewLedTypeDto> GetDefaultConfig(int ledNum)
        {
            return Enum.GetValues(typeof(LEDModeEnum)).Cast<LEDModeEnum>().Select(mode =>
            {
                var dto = new NewLedTypeDto
                {
                    Id = (int)mode,
                    Name = GamepadResConverter.ConvertLEDModeToString(mode),
                    RgbNum = (byte)Math.Clamp(ledNum, 1, 10),
                    ColorNum = mode == LEDModeEnum.Gradient ? 2 : mode == LEDModeEnum.Flowinglight || mode == LEDModeEnum.Close ? 0 : 1,
                    KeyFrames = mode == LEDModeEnum.Gradient ? new[] { 0, 7 } : mode == LEDModeEnum.Breathing ? new[] { 7 } : new[] { 0 },
                    IsShowAdjustTimeBox = mode == LEDModeEnum.Flowinglight || mode == LEDModeEnum.Breathing || mode == LEDModeEnum.Gradient,
                    IsShowAdjustLightBox = mode != LEDModeEnum.Close
                };
                dto.LedGroup = dto.GetLedGroupListByCustom(DefaultColors.Take(dto.ColorNum).Select(c => new ColorListModel { Color = c }).ToList());
                return dto;
            }).ToList();
        }

        // The K2 family always has 4 LEDs and the F4 accessory its own count; the modes are the same.
        public static List<NewLedTypeDto> GetDefaultConfigK2(int ledNum) => GetDefaultConfig(ledNum);
        public static List<NewLedTypeDto> GetDefaultConfigK2EVA(int ledNum) => GetDefaultConfig(ledNum);
        public static List<NewLedTypeDto> GetDefaultConfigK2SRS(int ledNum) => GetDefaultConfig(ledNum);
        public static List<NewLedTypeDto> GetDefaultConfigK2GS(int ledNum) => GetDefaultConfig(ledNum);
        public static List<NewLedTypeDto> GetDefaultConfigK2ACC(int ledNum) => GetDefaultConfig(ledNum);
        public static List<NewLedTypeDto> GetDefaultConfigF4ACC(int ledNum) => GetDefaultConfig(ledNum);

        /// <summary>
        /// The user's colours, read from the first LED of each key frame.
        /// </summary>
        public ObservableCollection<ColorListModel> GetColorList()
        {
            var list = new ObservableCollection<ColorListModel>();
            for (int i = 0; i < ColorNum; i++)
            {
                LedUnit unit = LedGroup?.ElementAtOrDefault(KeyFrames[i])?.Units?[0];
                list.Add(new ColorListModel { Color = ConvertUtils.RGBToHex(new int[] { unit?.R ?? 0, unit?.G ?? 0, unit?.B ?? 0 }) });
            }
            return list;
        }
        public ObservableCollection<ColorListModel> GetK2ColorList() => GetColorList();
        public ObservableCollection<ColorListModel> GetK2EVAColorList() => GetColorList();

        /// <summary>
        /// Builds the 16 frames of this mode from the user's colours: one lit frame (steady,
        /// feedback), a fade in and out (breathing), a fade between two colours (gradient), a
        /// rainbow running along the LEDs (flowing light) or all dark (close).
        /// </summary>
        public List<LedGroup> GetLedGroupListByCustom(List<ColorListModel> colors)
        {
            var c = colors.Select(x => ConvertUtils.ColorStringToList(x.Color)).ToList();
            var frames = new List<LedGroup>();
            int count = Id == (int)LEDModeEnum.Breathing || Id == (int)LEDModeEnum.Gradient ? 16 : Id == (int)LEDModeEnum.Flowinglight ? Rainbow.Length : 1;
            for (int f = 0; f < 16; f++)
            {
                var group = new LedGroup();
                double k = f < 8 ? f / 7.0 : (15 - f) / 7.0;
                for (int j = 0; j < group.Units.Length; j++)
                {
                    List<int> rgb = new List<int> { 0, 0, 0 };
                    if (f < count && j < RgbNum)
                    {
                        if (Id == (int)LEDModeEnum.Flowinglight) rgb = ConvertUtils.ColorStringToList(Rainbow[(j + f) % Rainbow.Length]);
                        else if (Id == (int)LEDModeEnum.Breathing) rgb = c[0].Select(v => (int)(v * k)).ToList();
                        else if (Id == (int)LEDModeEnum.Gradient) rgb = c[0].Zip(c[1], (a, b) => (int)(a + (b - a) * k)).ToList();
                        else if (c.Count > 0) rgb = c[0];
                    }
                    group.Units[j] = new LedUnit { R = (byte)rgb[0], G = (byte)rgb[1], B = (byte)rgb[2] };
                }
                frames.Add(group);
            }
            LoopEnd = (byte)(count - 1);
            return frames;
        }
        public List<LedGroup> GetK2LedGroupListByCustom(List<ColorListModel> colors) => GetLedGroupListByCustom(colors);
        public List<LedGroup> GetK2EVALedGroupListByCustom(List<ColorListModel> colors) => GetLedGroupListByCustom(colors);
    }
}
