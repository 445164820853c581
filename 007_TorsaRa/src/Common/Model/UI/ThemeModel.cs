/*
 * Holds the current theme's values as bindable strings: the home and test page resources, the
 * panel colour, the hover colour and the background colour, plus the IsIP flag. Every setter
 * returns early when the value is unchanged, using an ordinal comparison for strings and == for
 * the flag. Otherwise it calls BindableBase's RaisePropertyChanged with the property name. Nothing
 * here parses or checks the colour or resource strings, so whatever is assigned reaches the
 * bindings as given.
 */
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.CompilerServices;

namespace TorsaRa.Common.Model.UI
{
    public class ThemeModel : BindableBase
    {
        /// <summary>
        /// 测试页面背景
        /// </summary>
        private string themeTestResource;

        /// <summary>
        /// 是否国际版
        /// </summary>
         private bool isIP;


        /// <summary>
        /// 首页背景
        /// </summary>
        private string themeHomeResource;

        /// <summary>
        /// 测试页冀板颜色
        /// </summary>
        private string themeFrColor;

        /// <summary>
        /// 测试页冀板hover 颜色
        /// </summary>
        private string themeFrHoverColor;

        /// <summary>
        /// Backing field for ThemeBgColor; like the other strings, it starts as null.
        /// </summary>
        private string themeBgColor;


        public string ThemeTestResource
        {
            get => themeTestResource;
            set
            {
                // Because the comparison is ordinal, a change in letter case alone, for example
                // "#FFFFFF" to "#ffffff", still raises a notification.
                if (string.Equals(themeTestResource, value, StringComparison.Ordinal)) return;
                themeTestResource = value;
                RaisePropertyChanged(nameof(ThemeTestResource));
            }
        }

        public string ThemeHomeResource
        {
            get => themeHomeResource;
            set
            {
                if (string.Equals(themeHomeResource, value, StringComparison.Ordinal)) return;
                themeHomeResource = value;
                RaisePropertyChanged(nameof(ThemeHomeResource));
            }
        }


        public string ThemeFrColor
        {
            get => themeFrColor;
            set
            {
                if (string.Equals(themeFrColor, value, StringComparison.Ordinal)) return;
                themeFrColor = value;
                RaisePropertyChanged(nameof(ThemeFrColor));
            }
        }

        public string ThemeFrHoverColor
        {
            get => themeFrHoverColor;
            set
            {
                if (string.Equals(themeFrHoverColor, value, StringComparison.Ordinal)) return;
                themeFrHoverColor = value;
                RaisePropertyChanged(nameof(ThemeFrHoverColor));
            }
        }

        public string ThemeBgColor
        {
            get => themeBgColor;
            set
            {
                if (string.Equals(themeBgColor, value, StringComparison.Ordinal)) return;
                themeBgColor = value;
                RaisePropertyChanged(nameof(ThemeBgColor));
            }
        }

        public bool IsIP
        {
            get => isIP;
            set
            {
                // The flag starts false, so setting it to false the first time raises nothing.
                if (isIP == value) return;
                isIP = value;
                RaisePropertyChanged(nameof(IsIP));
            }
        }
    }
}
