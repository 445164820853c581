/*
 * Describes one key mapping as shown and edited in the UI: the source key and its id, the mapped
 * key or macro key list, macro, turbo and priority settings, display resources and flags for the
 * map editing area. Each property setter returns early on an unchanged value; otherwise it stores
 * the value and raises a change notification through BindableBase. IsShowPic and IsShow are public
 * fields instead, so they raise nothing and bindings do not see their changes. The two DeepCopy
 * methods clone through a Newtonsoft JSON round trip, one converting this object into a
 * KeyMappingBean and one copying any given object.
 */
using Prism.Mvvm;
using System;
using System.Windows.Ink;
using LibCommon.Model.GamepadConfigBean;
using Newtonsoft.Json;
using static LibCommon.Model.GamepadConfigBean.KeyConstannt;
using System.Collections.ObjectModel;
using PropertyChanged;

namespace TorsaRa.Common.Model.UI
{
    /// <summary>
    /// This attribute marks the class for the Fody PropertyChanged weaver, alongside the explicit
    /// RaisePropertyChanged calls inherited from BindableBase.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class KeyMappingUI : BindableBase
    {
        private int keyId;
        private string key;


        private string mapKey;
        private ObservableCollection<string> mapMacroKeyList;

        private OneMacroNewBean oneMacroNewAction;

        private KeyPosTypeEnum keyPosType;

        private int turbo;

        private int turboType;

        private int priority;

        private string mapData;

        private string mapShowRes;

        private int trigMode;

        private bool isTriggerNative;

        private bool isOwn;

        /// <summary>
        /// 是否特权
        /// </summary>
        public bool IsOwn
        {
            get => isOwn;
            set
            {
                if (this.isOwn == value)
                {
                    return;
                }
                isOwn = value;
                RaisePropertyChanged(nameof(IsOwn));
            }
        }


        /// <summary>
        /// 是否是原始宏
        /// </summary>
        public bool IsTriggerNative
        {
            get => isTriggerNative;
            set
            {
                if (this.isTriggerNative == value)
                {
                    return;
                }
                isTriggerNative = value;
                RaisePropertyChanged(nameof(IsTriggerNative));
            }
        }

        /// <summary>
        /// 宏按键的模式
        /// </summary>
        public int TrigMode
        {
            get => trigMode;
            set
            {
                if (this.trigMode == value)
                {
                    return;
                }
                trigMode = value;
                RaisePropertyChanged(nameof(TrigMode));
            }
        }

        /// <summary>
        /// 按键的显示资源
        /// </summary>
        private string showRes;

        /// <summary>
        /// 是否地图编辑区域显示图标
        /// </summary>
        public bool IsShowPic;

        /// <summary>
        /// 是否地图编辑区域显示文字
        /// </summary>
        public bool IsShow;

        private bool isMap;

        private bool isFuncKey;

        public bool IsMap
        {
            get => isMap;
            set
            {
                if (this.isMap == value)
                {
                    return;
                }
                isMap = value;
                RaisePropertyChanged(nameof(IsMap));
            }
        }

        public bool IsFuncKey
        {
            get => isFuncKey;
            set
            {
                if (this.isFuncKey == value)
                {
                    return;
                }
                isFuncKey = value;
                RaisePropertyChanged(nameof(IsFuncKey));
            }
        }

        public string MapKey
        {
            get => mapKey;
            set
            {
                if (string.Equals(mapKey, value, StringComparison.Ordinal))
                {
                    return;
                }

                mapKey = value;
                RaisePropertyChanged(nameof(MapKey));
            }
        }

        public ObservableCollection<string> MapMacroKeyList
        {
            get => mapMacroKeyList;
            set
            {
                // Equals here compares the collection by reference, since ObservableCollection
                // does not override it. Assigning a new collection with identical items still
                // notifies. Adding to or removing from the current one raises only the
                // collection's own CollectionChanged, not MapMacroKeyList.
                if (Equals(mapMacroKeyList, value))
                {
                    return;
                }

                mapMacroKeyList = value;
                RaisePropertyChanged("MapMacroKeyList");
            }
        }

        /// <summary>
        /// 宏连按参数
        /// </summary>
        public OneMacroNewBean OneMacroNewAction
        {
            get => oneMacroNewAction;
            set
            {
                // Whether a new bean with the same contents counts as unchanged depends on
                // OneMacroNewBean's Equals; without an override it is a reference check.
                if (Equals(oneMacroNewAction, value))
                {
                    return;
                }

                oneMacroNewAction = value;
                RaisePropertyChanged(nameof(OneMacroNewAction));
            }
        }

        /// <summary>
        /// 连发频率
        /// </summary>
        public int Turbo
        {
            get => turbo;
            set
            {
                // Numeric settings accept any int and no range is enforced here, so limits such as
                // the Priority values listed above must be kept by callers.
                if (this.turbo == value)
                {
                    return;
                }
                turbo = value;
                RaisePropertyChanged("Turbo");
            }
        }

        /// <summary>
        /// 防抖动时间
        /// </summary>
        public int TurboType
        {
            get => turboType;
            set
            {
                if (this.turboType == value)
                {
                    return;
                }
                turboType = value;
                RaisePropertyChanged("TurboType");
            }
        }

        /// <summary>
        /// 按键优先级
        /// PCB模式 1-高 2-中 3-低
        /// BLE模式 0-低 1-高
        /// </summary>
        public int Priority
        {
            get => priority;
            set
            {
                if (this.priority == value)
                {
                    return;
                }
                priority = value;
                RaisePropertyChanged(nameof(Priority));
            }
        }

        public string MapData
        {
            get => mapData;
            set
            {
                if (string.Equals(mapData, value, StringComparison.Ordinal))
                {
                    return;
                }
                mapData = value;
                RaisePropertyChanged("MapData");
            }
        }

        /// <summary>
        /// This is backed by the mapType field declared further down; the equality check on the
        /// enum skips assignments of the current value.
        /// </summary>
        public KeyMapType MapType
        {
            get => mapType;
            set
            {
                if (mapType == value)
                {
                    return;
                }
                mapType = value;
                RaisePropertyChanged(nameof(MapType));
            }
        }

        /// <summary>
        /// 按键数据
        /// </summary>
        public KeyPosTypeEnum KeyPosType
        {
            get => keyPosType;
            set
            {
                if (keyPosType == value)
                {
                    return;
                }
                keyPosType = value;
                RaisePropertyChanged(nameof(KeyPosType));
            }
        }

        /// <summary>
        /// This is the backing field for MapType; it is private, so the JSON round trip in DeepCopy
        /// carries its value only through the public property.
        /// </summary>
        private KeyMapType mapType;

        public string ShowRes
        {
            get => showRes;
            set
            {
                if (string.Equals(showRes, value, StringComparison.Ordinal))
                {
                    return;
                }
                showRes = value;
                RaisePropertyChanged("ShowRes");
            }
        }

        public string MapShowRes
        {
            get => mapShowRes;
            set
            {
                if (string.Equals(mapShowRes, value, StringComparison.Ordinal))
                {
                    return;
                }

                mapShowRes = value;
                RaisePropertyChanged(nameof(MapShowRes));
            }
        }

        public string Key
        {
            get => key;
            set
            {
                if (string.Equals(key, value, StringComparison.Ordinal))
                {
                    return;
                }

                key = value;
                RaisePropertyChanged(nameof(Key));
            }
        }

        /// <summary>
        /// KeyId and Key are stored independently; nothing here keeps the id and the key string
        /// consistent with each other.
        /// </summary>
        public int KeyId
        {
            get => keyId;
            set
            {
                if (keyId == value)
                {
                    return;
                }
                keyId = value;
                RaisePropertyChanged(nameof(KeyId));
            }
        }


        // 深拷贝内部使用序列化和反序列化实现。
        public KeyMappingBean DeepCopy()
        {
            // Serializes this object's public properties and public fields, including IsShowPic
            // and IsShow, into JSON text.
            string json = JsonConvert.SerializeObject(this);
            // Deserializes into KeyMappingBean rather than KeyMappingUI. Newtonsoft fills the
            // bean's members whose names match JSON properties and ignores JSON properties with no
            // match, so the result shares no references with this object.
            return JsonConvert.DeserializeObject<KeyMappingBean>(json);
        }

        public T DeepCopy<T>(T obj)
        {
            // Works on the argument, not on this instance. A null argument serializes to the JSON
            // literal null and comes back as default(T). Members the serializer cannot write or
            // read are not carried over.
            string json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
