/*
 * One key-mapping entry: the source key, its mapped key or macro, turbo settings, exclusivity
 * priority, display resources and trigger mode. Only MapMacroKeyList, Turbo, TurboType, ShowRes,
 * MapShowRes, MapData and MapType raise change notification through the inherited
 * OnPropertyChanged. The other properties change silently, so a bound view shows later changes to
 * them only if it reloads. DeepCopy makes an independent copy through a Json.NET round trip.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using LibCommon.Model.ProtocolModel;

namespace LibCommon.Model.GamepadConfigBean
{
    [global::System.Serializable]
    public class KeyMappingBean : BaseDto
    {

        /// <summary>
        /// KeyId starts at 0 and every other member at its type's default, so MapMacroKeyList and
        /// OneMacroNewAction start null.
        /// </summary>
        private int keyId = 0;
        /// <summary>
        /// ID
        /// </summary>
        public int KeyId
        {
            get { return keyId; }
            set { keyId = value; }
        }

        private string key;

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        private string mapKey;

        public string MapKey
        {
            get { return mapKey; }
            set { mapKey = value; }
        }

        private ObservableCollection<string> mapMacroKeyList;
        public ObservableCollection<string> MapMacroKeyList
        {
            get { return mapMacroKeyList; }
            set { mapMacroKeyList = value; OnPropertyChanged("MapMacroKeyList"); }
        }

        /// <summary>
        /// Holds one OneMacroNewBean by reference; assigning it raises no notification.
        /// </summary>
        private OneMacroNewBean oneMacroNewAction;

        public OneMacroNewBean OneMacroNewAction
        {
            get { return oneMacroNewAction; }
            set { oneMacroNewAction = value; }
        }
        private int turbo;

        public int Turbo
        {
            get { return turbo; }
            set { turbo = value; OnPropertyChanged("Turbo"); }
        }

        private int turboType;
        /// <summary>
        /// 连发类型 3-常规  1-持续
        /// </summary>
        public int TurboType
        {
            get { return turboType; }
            set { turboType = value; OnPropertyChanged("TurboType"); }
        }

        private int priority;
        /// <summary>
        /// 独占优先级，数字越小越高
        /// </summary>
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }
        private int listPriority;
        /// <summary>
        /// 在listview里面的独占优先级
        /// </summary>
        public int ListPriority
        {
            get { return listPriority; }
            set { listPriority = value; }
        }

        private bool isOwn;
        /// <summary>
        /// 是否独占
        /// </summary>
        public bool IsOwn
        {
            get { return isOwn; }
            set { isOwn = value; }
        }

        private bool isMap;
        /// <summary>
        /// 是否在键位映射里面
        /// </summary>
        public bool IsMap
        {
            get { return isMap; }
            set { isMap = value; }
        }

        private bool isFuncKey;
        /// <summary>
        /// 是否为功能键
        /// </summary>
        public bool IsFuncKey
        {
            get { return isFuncKey; }
            set { isFuncKey = value; }
        }

        private string showRes;
        /// <summary>
        /// 这个是显示手柄图片的属性
        /// </summary>
        public string ShowRes
        {
            get { return showRes; }
            set
            {
                showRes = value;
                OnPropertyChanged("ShowRes");
            }
        }

        /// <summary>
        /// 这个是显示手柄映射按键图片的属性
        /// </summary>
        public bool IsShowPic = false;
        /// <summary>
        /// IsShowPic and IsShow are public fields, not properties, so they never raise
        /// notification; Json.NET still writes and reads public fields, so DeepCopy keeps them.
        /// </summary>
        public bool IsShow;
        private string mapShowRes;
        public string MapShowRes
        {
            get { return mapShowRes; }
            set
            {
                mapShowRes = value;
                OnPropertyChanged("MapShowRes");
            }
        }

        private KeyPosTypeEnum keyPosType;
        /// <summary>
        /// 按键位置类型
        /// </summary>
        public KeyPosTypeEnum KeyPosType
        {
            get { return keyPosType; }
            set { keyPosType = value; }
        }

        private bool isTriggerNative;
        public bool IsTriggerNative
        {
            get { return isTriggerNative; }
            set { isTriggerNative = value; }
        }

        private int trigMode;
        /// <summary>
        /// 扳机映射模式
        /// 0-正常模式,1-按键模式
        /// </summary>
        public int TrigMode
        {
            get { return trigMode; }
            set { trigMode = value; }
        }

        /// <summary>
        /// Stored as a string whatever the map type; the setter stores it without checking it.
        /// </summary>
        private string mapData;
        /// <summary>
        /// 映射类型的数值
        /// </summary>
        public string MapData
        {
            get { return mapData; }
            set
            {
                mapData = value;
                OnPropertyChanged("MapData");
            }
        }

        private KeyMapType mapType;
        /// <summary>
        /// 映射类型
        /// </summary>
        public KeyMapType MapType
        {
            get { return mapType; }
            set
            {
                mapType = value;
                OnPropertyChanged("MapType");
            }
        }

        private MenuFuncEnum menuFuncData;

        public MenuFuncEnum MenuFuncData
        {
            get { return menuFuncData; }
            set { menuFuncData = value; }
        }

        /// <summary>
        /// Returns a separate copy of this entry, so edits to the copy leave the original
        /// unchanged.
        /// </summary>
        public KeyMappingBean DeepCopy()
        {
            return DeepCopy(this);
        }
        /// <summary>
        /// Serializes obj to JSON text and parses it back as T; the copy shares no objects with
        /// obj, and members Json.NET does not write come back with their defaults. It works on any
        /// object passed, not only this one.
        /// </summary>
        public T DeepCopy<T>(T obj)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        }
    }
}
