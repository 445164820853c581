/*
 * Bindable menu entry whose three string setters each store the value and raise PropertyChanged
 * through Prism's BindableBase, so bound views refresh.
 */
using Prism.Mvvm;

namespace TorsaRa.Common.Model
{
    /// <summary>
    /// 主窗体左侧菜单栏实体
    /// </summary>
    public class MenuBar : BindableBase
    {
        /// <summary>
        /// 菜单图标
        /// </summary>
        private string icon;

        /// <summary>
        /// 菜单标题
        /// </summary>
        private string title;

        /// <summary>
        /// 指向页面
        /// </summary>
        private string nameSpace;

        /// <summary>
        /// 菜单图标
        /// </summary>
        public string Icon
        {
            get => icon;
            set
            {
                // The ordinal comparison skips the notification when the value is unchanged,
                // including null to null, so bindings are not refreshed needlessly.
                if (string.Equals(icon, value, System.StringComparison.Ordinal)) return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// 菜单标题
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, System.StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// 指向页面
        /// </summary>
        public string NameSpace
        {
            get => nameSpace;
            set
            {
                if (string.Equals(nameSpace, value, System.StringComparison.Ordinal)) return;
                nameSpace = value;
                OnPropertyChanged(nameof(NameSpace));
            }
        }
    }
}
