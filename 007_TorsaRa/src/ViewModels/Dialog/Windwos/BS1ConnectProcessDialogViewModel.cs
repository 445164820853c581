/*
 * Shows a modal "connecting" window until BS1ConfigViewModel.IsDeviceOpen turns true, checked by a
 * DispatcherTimer that the constructor starts at half-second ticks. ShowBS1ConnectProcessDialog
 * builds the view and view model, wires CloseRequest to closing the window, raises the main
 * window's mask and then blocks in ShowDialog. A tick that finds the device open clears the mask,
 * navigates to BS1 and raises CloseRequest. Once ticks pass the cancel threshold, the status text
 * changes and Cancel appears; its command clears the mask, calls ForceOutService and closes the
 * window.
 */
using TorsaRa.Common;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.bs1;
using TorsaRa.Views.Dialog.Windwos;
using LibCommon;
using LibCommon.Utils;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Threading;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
	internal partial class BS1ConnectProcessDialogViewModel: BindableBase, IDialogAware
	{
		/// <summary>
		/// With 0.5 s ticks and the test ++timeOutCnt &gt; 20, Cancel first appears on the 21st
		/// tick, about 10.5 s after construction.
		/// </summary>
		private const int EnableCancelMaxCnt = 20;
		string _StatusLog;
		public string StatusLog
		{
			get { return _StatusLog; }
			set
			{
				if (string.Equals(_StatusLog, value, StringComparison.Ordinal)) return;
				SetProperty(ref _StatusLog, value);
			}
		}

		private Visibility _CancelButtonVisibility;

		public Visibility CancelButtonVisibility
		{
			get => _CancelButtonVisibility;
			set
			{
				if (_CancelButtonVisibility == value) return;
				SetProperty(ref _CancelButtonVisibility, value);
			}
		}

		DelegateCommand _CancelConnectCmd;
		public DelegateCommand CancelConnectCmd => _CancelConnectCmd ?? (_CancelConnectCmd = new DelegateCommand(ExecuteCancelConnectCmd));

		public event Action CloseRequest;

		private int timeOutCnt = 0;

		/// <summary>
		/// A DispatcherTimer raises Tick on the dispatcher thread, so TimeOut can set bound
		/// properties and close the window directly.
		/// </summary>
		private DispatcherTimer timer = new DispatcherTimer();

		public BS1ConnectProcessDialogViewModel()
		{
			InitElements();
			timer.Interval = TimeSpan.FromSeconds(0.5);
			timer.Tick += TimeOut;
			timer.Start();
		}
		~BS1ConnectProcessDialogViewModel()
		{
			timer.Stop();
			timer.Tick -= TimeOut;
		}
		private void TimeOut(object sender, EventArgs e)
		{
			if (BS1ConfigViewModel.IsDeviceOpen)
			{
				MainWindowViewModel.GetInstance().IsShowMask = false;
				MainWindowViewModel.GetInstance().NavigateToBS1();

				CloseRequest?.Invoke();
				timer.Stop();
				timer.Tick -= TimeOut;
			}
			// After the threshold, every later tick assigns the same text and visibility again,
			// and the setters' equality checks keep those repeats from raising change
			// notifications.
			if(++timeOutCnt > EnableCancelMaxCnt)
			{
				StatusLog = "连接中，请检查散热底座是否通电开机...";
				CancelButtonVisibility = Visibility.Visible;
			}					
		}

		private void InitElements()
		{
			CancelButtonVisibility = Visibility.Hidden;
			StatusLog = "连接散热底座，请稍后...";			
		}

		/// <summary>
		/// Returns only after the window has closed, and returns true whichever way it closed.
		/// </summary>
		public static bool ShowBS1ConnectProcessDialog(IContainerProvider container)
		{
			var view = container.Resolve<BS1ConnectProcessDialog>();
			var vm = new BS1ConnectProcessDialogViewModel();
			view.DataContext = vm;
			vm.CloseRequest += () =>
			{
				view?.Close();
			};
			view.Topmost = true;
			view.Owner = Application.Current.MainWindow;
			view.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// ShowDialog blocks, so the mask must go up before it; the success tick and the Cancel
			// command are the paths here that lower it again.
			MainWindowViewModel.GetInstance().IsShowMask = true;
			view?.ShowDialog();
			// However the dialog closed (open, Cancel, its X), its timer must not go on to navigate or close it again.
			vm.timer.Stop();
			return true;
		}

		private void ExecuteCancelConnectCmd()
		{
			MainWindowViewModel.GetInstance().IsShowMask = false;
			BS1ConfigViewModel.ForceOutService();
			CloseRequest?.Invoke();
		}

		public event Action<IDialogResult> RequestClose;
	}
}
