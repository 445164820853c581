/*
 * Holds one bindable entry for the keyboard mapping view: a display resource, its mapped display
 * resource, a keyboard string and a selection flag. Each setter stores the value and notifies
 * through BindableBase only when the value really changes, so a view can toggle IsSelected or swap
 * resources without redundant refreshes.
 */
using System;
using Prism.Mvvm;

namespace TorsaRa.Common.Model.UI
{
    /// <summary>
    /// 包含显示资源和映射显示资源的数据类，实现属性变更通知
    /// </summary>
    public class JoyMapKeyboardUIData : BindableBase
    {
        private string showRes;
        /// <summary>
        /// 显示资源信息
        /// </summary>
        public string ShowRes
        {
            get { return showRes; }
            set
            {
                // The comparison is ordinal and case-sensitive; null to null counts as unchanged
                // and raises nothing.
                if (string.Equals(showRes, value, StringComparison.Ordinal))
                {
                    return;
                }

                showRes = value;
                RaisePropertyChanged("ShowRes");
            }
        }

        private string mapShowRes;
        /// <summary>
        /// 映射显示资源信息
        /// </summary>
        public string MapShowRes
        {
            get { return mapShowRes; }
            set
            {
                if (string.Equals(mapShowRes, value, StringComparison.Ordinal))
                {
                    return;
                }

                mapShowRes = value;
                RaisePropertyChanged("MapShowRes");
            }
        }

        private string keyboard;
        /// <summary>
        /// 键盘信息
        /// </summary>
        public string Keyboard
        {
            get { return keyboard; }
            set
            {
                if (string.Equals(keyboard, value, StringComparison.Ordinal))
                {
                    return;
                }
                keyboard = value;
                RaisePropertyChanged("Keyboard");
            }
        }

        private bool _IsSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // Setting IsSelected to its current value returns early, so re-selecting an
                // already selected item raises no event.
                if (_IsSelected== value)
                {
                    return;
                }
                _IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

    }
}
