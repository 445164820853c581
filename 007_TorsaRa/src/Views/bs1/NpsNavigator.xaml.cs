/*
 * A clickable banner that shows a survey title for a device type and opens that device's survey
 * page in a browser. Device entries live in NpsDeviceInfoDict, and each holds a title and a link
 * as ZnEnSwitchString pairs resolved by App.lang. The static UpdateDisplay and InitInfo share the
 * static info and inst fields. So the selected entry and the title shown follow the control that
 * was constructed most recently.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.bs1
{
    /// <summary>
    /// NpsNavigator.xaml 的交互逻辑
    /// </summary>
    public partial class NpsNavigator : UserControl
    {
        private static NpsDeviceInfo info;
        /// <summary>
        /// Each constructor sets this. The finalizer clears it only while it still points at that
        /// instance, so a newer control is not unset.
        /// </summary>
        private static NpsNavigator inst;
        public string DeviceType
        {
            get { return (string)GetValue(DeviceTypeProperty); }
            set { SetValue(DeviceTypeProperty, value); }
        }

        public NpsNavigator()
        {
            InitializeComponent();
            inst = this;
            UpdateDisplay();
            SubTitle.Text = new ZnEnSwitchString("问卷调查", "SURVEY").Get();
        }

        ~NpsNavigator()
        {
            System.Threading.Interlocked.CompareExchange(ref inst, null, this);
        }

        public static readonly DependencyProperty DeviceTypeProperty =
            DependencyProperty.Register("DeviceType", typeof(string), typeof(NpsNavigator), new PropertyMetadata(String.Empty));

        public static void UpdateDisplay(string deviceType = "")
        {
            // Invoke runs the work synchronously on the UI thread, so callers on other threads can
            // still update the TextBlock.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (info == null)
                {
                    InitInfo(deviceType);
                }

                // When a control exists, InitInfo runs again even if it has just run, so each call
                // picks up a changed argument or DeviceType.
                if (info != null && inst != null)
                {
                    InitInfo(deviceType);
                    inst.ResNameTitle.Text = info.Title.Get();
                }
            });
        }

        public static void InitInfo(string deviceType = "")
        {
            string devType = string.Empty;
            try
            {
                devType = deviceType;
                // An explicit argument wins. Otherwise the control's DeviceType is lowercased to
                // match the dictionary keys. The argument itself is not lowercased, so passing
                // "BS2" directly falls back to Default.
                if (string.IsNullOrEmpty(devType) && inst?.DeviceType != null)
                {
                    devType = inst?.DeviceType.ToLower();
                }
            }
            catch (Exception)
            {
            }
            // Rebuilt on each call. Keys compare case-sensitively, and any unknown type, such as
            // "bs3", maps to Default.
            NpsDeviceInfoDict availTypes = new NpsDeviceInfoDict();
            if (devType == null) { devType = "Default"; }
            devType = availTypes.ContainsKey(devType) ? devType : "Default";
            info = availTypes[devType];
        }
        
        private void UsrControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any failure while opening the link, including info still being null, is
                // swallowed, so a click never throws.
                LibCommon.Utils.Link.OpenInBrowser(info.Uri.Get());
            }
            catch (Exception)
            {
            }
        }
    }

    class NpsDeviceInfoDict : Dictionary<string, NpsDeviceInfo>
    {
        public NpsDeviceInfoDict()
        {
            Add("Default",  "空间站", "SpaceStation", "https://survey.example/form/space-station-zh", "https://survey.example/form/space-station-en");
            Add("bs1",      "BS1",    "BS1",         "https://survey.example/form/bs1", "https://survey.example/form/bs1");
            Add("bs2",      "BS2",    "BS2",         "https://survey.example/form/bs2", "https://survey.example/form/bs2");
            Add("bs2pro",   "BS2Pro", "BS2Pro",      "https://survey.example/form/bs2", "https://survey.example/form/bs2");
        }
        private void Add(string resName, string titleZh, string titleEn, string uriZh, string uriEn)
        {
            // Id takes Count before the entry is inserted, so entries are numbered 0 to 3 in the
            // order they are added.
            Add(resName, new NpsDeviceInfo() { Id = Count, Title = new ZnEnSwitchString(titleZh, titleEn), Uri = new ZnEnSwitchString(uriZh, uriEn) });
        }
    }

    class NpsDeviceInfo
    {
        public int Id { get; set; }
        public ZnEnSwitchString Title { get; set; }
        public ZnEnSwitchString Uri { get; set; }
    }

    class ZnEnSwitchString
    {
        private string Zh;
        private string En;

        public ZnEnSwitchString(string zh, string en)
        {
            Zh = zh;
            En = en;
        }

        public string Get()
        {
            // Only an exact "zh" selects the Chinese text. Every other value, including null, gets
            // English.
            if ((App.lang != "zh")) return En;
            else return Zh;
        }        
    }
}
