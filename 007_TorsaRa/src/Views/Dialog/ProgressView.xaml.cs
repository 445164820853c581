/*
 * Progress control that keeps its latest instance in a static field so other code can reach it
 * through GetCurrentInstance. That code can then change the shown message with UpdateMsg from any
 * thread.
 */
using TorsaRa.Common.Event;
using TorsaRa.ViewModels.Dialog;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LibCommon.Utils;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// ProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressView : UserControl  
    {
        public static ProgressView mProgressView = null;
        public ProgressView(UpdateModel udModel)
        {
            mProgressView = this;
            InitializeComponent();
            // The message text is shown only when a model with a non-empty Msg is passed;
            // otherwise mTextBlock keeps its XAML visibility.
            if (udModel != null) {
                if (!string.IsNullOrEmpty(udModel.Msg)) { 
                    mTextBlock.Visibility = Visibility.Visible;
                    mTextBlock.Text = udModel.Msg;
                }
            }
        }

        public ProgressView()
        {
            mProgressView = this;
        }

        public static ProgressView GetCurrentInstance()
        {
            // Creates an instance lazily only when no constructor has run yet; otherwise every
            // constructor has already overwritten the field with itself.
            if (mProgressView == null)
            {
                mProgressView = new ProgressView();
            }
            return mProgressView;
        }

        public void UpdateMsg(string msg) {
            // Dispatcher.Invoke runs the update synchronously on the UI thread, so callers on
            // background threads can use this.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // An instance built by the parameterless constructor never runs
                // InitializeComponent, so mTextBlock can be null and the update is then skipped.
                if (mTextBlock != null) { 
                    mTextBlock.Text = msg;
                }
            }));
        }
        
    }

}
