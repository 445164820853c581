/*
 * Provides NavigationViewModel, the base for navigable view models. It keeps the container and
 * resolves the event aggregator from it. UpdateLoading publishes a loading show or hide through
 * that aggregator unless flash configuration is being read or operated on. ShopMallViewModel only
 * passes the container to the base.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using LibCommon.Model;
using LibCommon.Utils;
 
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.ViewModels
{
    public class NavigationViewModel : BindableBase
    {
        protected readonly IContainerProvider cp;

        public readonly IEventAggregator aggregator;

        /// <summary>
        /// 跳转导航时，是否保持页面原来状态
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Leaves cp and aggregator null, so UpdateLoading needs an instance built with the
        /// container constructor.
        /// </summary>
        public NavigationViewModel()
        {
        }

        public NavigationViewModel(IContainerProvider containerProvider)
        {
            cp = containerProvider;
            aggregator = containerProvider.Resolve<IEventAggregator>();
        }

    

        /// <summary>
        /// 触发窗口loading操作
        /// </summary>
        /// <param name="IsOpen"></param>
        public void UpdateLoading(bool IsOpen)
        {
            // While configuration is being read or an operation runs, requests are dropped rather
            // than queued.
            if (FlashConfigStatus.IsReadingConfig || FlashConfigStatus.IsOperating)
            {
                return;
            }
            FLog.d("Nav UpdateLoading IsOpen:" + IsOpen.ToString());
            aggregator.UpdateLoading(new UpdateModel()
            {
                IsOpen = IsOpen
            });
        }
    }

    class ShopMallViewModel : NavigationViewModel
    {
        public ShopMallViewModel(IContainerProvider containerProvider) : base(containerProvider)
        {
        }
    }
}
