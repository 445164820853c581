/*
 * Describes a store platform for data binding and keeps a fixed table of four platforms keyed by a
 * lowercase id. Each setter returns early when the value is unchanged, so PropertyChanged is
 * raised only on a real change. Strings are compared ordinally, so a change in letter case still
 * counts as a change. GetPlatforms hands out the instances held in the table itself, so setting
 * IsSelected or any other property on a returned object is seen by every later caller.
 */
using Prism.Mvvm;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection.Metadata.Ecma335;
using System.Security.Claims;

namespace TorsaRa.ViewModels.GamePad.Config
{
    public class ModPlatformInfo : BindableBase
    {
        private int _index;
        /// <summary>
        /// 号码
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                // An equal value returns before the field is written, so bindings get no
                // notification for it.
                if (_index == value)
                    return;
                _index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }
        private string _platform;
        public string Platform
        {
            get { return _platform; }
            set
            {
                if (string.Equals(_platform, value, System.StringComparison.Ordinal))
                    return;
                _platform = value;
                RaisePropertyChanged(nameof(Platform));
            }
        }
        private string _showName;
        /// <summary>
        /// 展示的值
        /// </summary>
        public string ShowName
        {
            get { return _showName; }
            set
            {
                if (string.Equals(_showName, value, System.StringComparison.Ordinal))
                    return;
                _showName = value;
                RaisePropertyChanged(nameof(ShowName));
            }
        }
        private bool _IsSelected;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { 
                if (_IsSelected == value)
                    return;
                _IsSelected = value;

                this.RaisePropertyChanged("IsSelected");
            }
        }

        public ModPlatformInfo()
        {
        }
    }

    public static class ModPlatformDic
    {
        /// <summary>
        /// Returns null for an unknown key instead of throwing. Keys match case-sensitively under
        /// the default string comparer, so "Steam" finds nothing, and a null key makes ContainsKey
        /// throw ArgumentNullException.
        /// </summary>
        public static ModPlatformInfo GetPlatforms(string key)
        {
            if (Platforms.ContainsKey(key))
            {
                return Platforms[key];
            }

            return null;
        }

        /// <summary>
        /// Index runs 1 to 4 in insertion order, and each entry's Platform equals its key.
        /// </summary>
        public static readonly Dictionary<string, ModPlatformInfo> Platforms = new Dictionary<string, ModPlatformInfo>()
        {
            {"steam",new ModPlatformInfo{ ShowName = "Steam", Platform = "steam",Index = 1} },
            {"epic",new ModPlatformInfo{ ShowName = "Epic" ,Platform = "epic",Index = 2} },
            {"xbox",new ModPlatformInfo{ ShowName = "微软商店" ,Platform = "xbox",Index = 3} },
            {"ubisoft",new ModPlatformInfo{ ShowName = "Ubisoft" ,Platform = "ubisoft",Index = 4} }
        };
    }
}
