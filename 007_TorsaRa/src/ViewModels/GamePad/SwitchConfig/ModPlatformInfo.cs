/*
 * Describes the game store platforms a mod can come from and supplies a fixed lookup of them.
 * ModPlatformInfo is a bindable item whose setters raise a change notification only when the value
 * really changes. ModPlatformDic holds one shared ModPlatformInfo per lowercase key, and
 * GetPlatforms hands out that shared instance, so an IsSelected change made by one caller is seen
 * by every other caller.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class ModPlatformInfo : BindableBase
    {
        /// <summary>
        /// Ordering number of the platform; the table below numbers its entries 1 to 4 in insertion
        /// order.
        /// </summary>
        public int Index
        {
            get => _index;
            set
            {
                if (_index == value) return;
                _index = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
            }
        }

        /// <summary>
        /// Compared ordinally, so a change of letter case counts as a new value; in the table it
        /// always equals the dictionary key.
        /// </summary>
        public string Platform
        {
            get => _platform;
            set
            {
                if (string.Equals(_platform, value, StringComparison.Ordinal)) return;
                _platform = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Platform)));
            }
        }

        public string ShowName
        {
            get => _showName;
            set
            {
                if (string.Equals(_showName, value, StringComparison.Ordinal)) return;
                _showName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowName)));
            }
        }

        /// <summary>
        /// Selection flag for a bound list; unlike the other setters it notifies through
        /// RaisePropertyChanged with a literal property name.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if ( _IsSelected == value) return;
                _IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int _index;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _platform;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _showName;
        private bool _IsSelected;
        
    }

    public static class ModPlatformDic
    {
      /// <summary>
      /// Returns the shared entry for an exact, case-sensitive key such as "steam", or null for any
      /// key not in the table; a null key makes ContainsKey throw ArgumentNullException.
      /// </summary>
      public static   ModPlatformInfo GetPlatforms(string key)
        {
            if (Platforms.ContainsKey(key))
            {
                return Platforms[key];
            }

            return null;
        }
        /// <summary>
        /// readonly only fixes the field reference; the entries and their properties can still be
        /// changed at run time.
        /// </summary>
        public static readonly Dictionary<string, ModPlatformInfo> Platforms = new ()
        {
            {
                "steam",
                new ModPlatformInfo()
                {
                    ShowName = "Steam",
                    Platform = "steam",
                    Index = 1
                }
            },
            {
                "epic",
                new ModPlatformInfo()
                {
                    ShowName = "Epic",
                    Platform = "epic",
                    Index = 2
                }
            },
            {
                "xbox",
                new ModPlatformInfo()
                {
                    ShowName = "微软商店",
                    Platform = "xbox",
                    Index = 3
                }
            },
            {
                "ubisoft",
                new ModPlatformInfo()
                {
                    ShowName = "Ubisoft",
                    Platform = "ubisoft",
                    Index = 4
                }
            }
        };
    }
}
