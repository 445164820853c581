/*
 * Survey link banner that shows a title for the selected device and opens that device's survey
 * address in a browser on click. The static info and inst fields are shared: the constructor
 * records the newest instance, and UpdateDisplay reloads info from the selected device, then sets
 * the title on inst through the application dispatcher. NpsDeviceInfoDict maps lower-cased handle
 * names to titles and addresses, falling back to "Default" for unknown ones. ZnEnSwitchString
 * picks the Chinese or English text from App.lang.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace TorsaRa.Common.Controls
{
    public partial class NpsNavigator : UserControl
    {
        /// <summary>
        /// Shared by every instance. It holds the entry picked by the last InitInfo call and is
        /// read by the click handler.
        /// </summary>
        private static NpsDeviceInfo info = null;
        /// <summary>
        /// The most recently constructed navigator. UpdateDisplay writes its title here, not into
        /// any other instance.
        /// </summary>
        private static NpsNavigator inst = null;

        public NpsNavigator()
        {
            InitializeComponent();
            // Recorded before UpdateDisplay runs, so the static call writes into this new
            // instance.
            inst = this;
            UpdateDisplay();
            SubTitle.Text = new ZnEnSwitchString("问卷调查", "SURVEY").Get();
        }
        ~NpsNavigator()
        {
            // Clears inst only if it still refers to this object, so a newer instance that
            // replaced it is left in place.
            Interlocked.CompareExchange(ref inst, null, this);
        }

        /// <summary>
        /// Static, so code elsewhere can refresh the title after the selected device changes.
        /// Dispatcher.Invoke runs the text update on the UI thread from any caller thread.
        /// </summary>
        public static void UpdateDisplay()
        {
            InitInfo();
            if (info is not null)
            {
                Application.Current.Dispatcher.Invoke(() => inst.ResNameTitle.Text = info.Title.Get());
            }
        }

        private static void InitInfo()
        {
            // Example: a handle named "K2" becomes "k2". With no selected device the key is
            // "Default".
            string resName = DataManager.UniqueData.SelFDGDeviceInfo == null ? "Default" : DataManager.UniqueData.SelFDGDeviceInfo.GameHadleName.ToLower();
            // A fresh dictionary is built on each call, which also makes the entries' Id values 0
            // to 8 in insertion order.
            NpsDeviceInfoDict infoDict = new();
            if (resName is not null)
            {
                // Any key missing from the table falls back to the "Default" entry. For example,
                // "x9" maps to Default.
                resName = infoDict.ContainsKey(resName) ? resName : "Default";
                info = infoDict[resName];
            }
        }

        private void UsrControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the address for the current language of the entry chosen by the last InitInfo.
            LibCommon.Utils.Link.OpenInBrowser(info.Uri.Get());
        }
    }
    
    /// <summary>
    /// Lookup table from handle name to display title and survey address, each held as a Chinese
    /// and English pair.
    /// </summary>
    class NpsDeviceInfoDict : Dictionary<string, NpsDeviceInfo>
    {
        public NpsDeviceInfoDict()
        {
            this.Add("Default", "空间站",      "SpaceStation", "http://links.example/api/web/link?u=1736389353&type=space",  "http://links.example/api/web/link?u=1736389412&type=space");
            this.Add("k1",      "八爪鱼3",      "Apex 3",       "http://links.example/api/web/link?u=1736389519&type=k1",     "http://links.example/api/web/link?u=1736389558&type=k1");
            this.Add("k2",      "八爪鱼4",      "Apex 4",       "http://links.example/api/web/link?u=1736389896&type=k2",     "http://links.example/api/web/link?u=1736389945&type=k2");
            this.Add("fp2",     "冰原狼2",      "DireWolf",     "http://links.example/api/web/link?u=1736390017&type=fp2",    "http://links.example/api/web/link?u=1736390062&type=fp2");
            this.Add("f3",      "黑武士3",      "Vader 3",      "http://links.example/api/web/link?u=1736390118&type=f3",     "http://links.example/api/web/link?u=1736390164&type=f3");
            this.Add("f3p",     "黑武士3 Pro",  "Vader 3 Pro",  "http://links.example/api/web/link?u=1736390204&type=f3p",    "http://links.example/api/web/link?u=1736390389&type=f3p");
            this.Add("f4",      "黑武士4 Pro",  "Vader 4 Pro",  "http://links.example/api/web/link?u=1736390447&type=f4p",    "http://links.example/api/web/link?u=1736390507&type=f4p");
            this.Add("fp3",     "冰原狼3",      "DireWolf 3",   "http://links.example/api/web/link?u=1736390557&type=fp3",    "http://links.example/api/web/link?u=1736390771&type=fp3");
            this.Add("m1",      "沙漠狐",       "Dune Fox",     "http://links.example/api/web/link?u=1736390814&type=m1",     "http://links.example/api/web/link?u=1736390852&type=m1");
        }

        /// <summary>
        /// Sets Id to the count before insertion, so each entry's Id is its position in the table.
        /// </summary>
        private void Add(string resName, string titleZh, string titleEn, string uriZh, string uriEn)
        {
            this.Add(resName, new NpsDeviceInfo { Id = this.Count, Title = new ZnEnSwitchString(titleZh, titleEn), Uri = new ZnEnSwitchString(uriZh, uriEn) });
        }
    }

    class NpsDeviceInfo
    {
        public int Id { get; set; }
        public ZnEnSwitchString Title { get; set; }
        public ZnEnSwitchString Uri {  get; set; }
    }

    /// <summary>
    /// Holds one Chinese and one English string and returns the one for the current UI language.
    /// </summary>
    class ZnEnSwitchString
    {
        private string Zh;
        private string En;
        public ZnEnSwitchString(string zh, string en)
        {
            this.Zh = zh; this.En = en;
        }
        public string Get()
        {
            // Only an exact "zh" selects Chinese. Any other value, including null, returns
            // English.
            if (App.lang != "zh")
                return En;
            return Zh;
        }
    }
}
