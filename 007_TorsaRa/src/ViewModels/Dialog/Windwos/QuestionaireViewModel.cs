/*
 * Backs a recommendation survey dialog. The Mark score picks which of the follow-up questions Q2
 * to Q4 are shown. The score and the follow-up answers are stored in a QuestionaireInformation
 * object rather than in fields of this class. Submitting shows a success notice through the main
 * window view model, runs Info.PostEventUrl on the UI dispatcher and then raises CloseRequest.
 * Closing raises CloseRequest only. The first question's title is built once, in the constructor,
 * from the selected device's display name.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.ComponentModel;
using System.Windows;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
    class QuestionaireViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title => string.Empty;

        /// <summary>
        /// 状态性
        /// </summary>
        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// 是否可以关闭
        /// </summary>
        /// <returns></returns>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// 对话框关闭
        /// </summary>
        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// 对话框打开
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        /// <summary>
        /// Being static, one instance is created when the type is first used and is shared by every
        /// dialog instance.
        /// </summary>
        public static Common.Model.NPSLogic logic = new Common.Model.NPSLogic();

        private DelegateCommand submitQuestionaire;
        public DelegateCommand SubmitQuestionaire
        {
            get
            {
                return submitQuestionaire;
            }
            private set
            {
                if (object.Equals(submitQuestionaire, value)) return;
                submitQuestionaire = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubmitQuestionaire)));
            }
        }

        private DelegateCommand closeQuestionaire;
        public DelegateCommand CloseQuestionaire
        {
            get
            {
                return closeQuestionaire;
            }
            private set
            {
                if (object.Equals(closeQuestionaire, value)) return;
                closeQuestionaire = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CloseQuestionaire)));
            }
        }

        /// <summary>
        /// Holds the answers; Mark, Q2Text, Q3Text and Q4Text read and write straight into it, so
        /// it must exist before the view binds to those properties.
        /// </summary>
        private QuestionaireInformation Info;
        public QuestionaireViewModel()
        {
            SubmitQuestionaire = new DelegateCommand(SubmitQuestionaireCmd);

            CloseQuestionaire = new DelegateCommand(CloseQuestionaireCmd);
            
            Info = new QuestionaireInformation();


            // Q1文本更改
            string devicename = Common.DataManager.UniqueData.SelFDGDeviceInfo == null ? "该设备" : Common.DataManager.UniqueData.SelFDGDeviceInfo.ShowGameHadleName;
            Q1Title = $"您向朋友推荐【{devicename}】的可能性有多大？";
            base.RaisePropertyChanged(); // 触发 NotifyPropertyChanged
        }

        public event Action CloseRequest;
        public void SubmitQuestionaireCmd()
        {
            // Dispatcher.Invoke blocks until PostEventUrl returns, so CloseRequest is raised only
            // after the post call has finished, while the success notice is already shown.
            MainWindowViewModel.GetInstance().ShowSuccess("提交成功");
            Application.Current.Dispatcher.Invoke(() => Info.PostEventUrl());
            CloseRequest?.Invoke();
        }

        /// <summary>
        /// Closes without touching Info, so nothing is posted for a dismissed survey.
        /// </summary>
        public void CloseQuestionaireCmd()
        {
            CloseRequest?.Invoke();
        }

        /// <summary>
        /// Like Q3Text and Q4Text, it has no backing field of its own; the ordinal check against
        /// the stored value skips both the write and the change notification when the text is
        /// identical.
        /// </summary>
        public string Q2Text
        {
            get
            {
                return Info.Q2Text;
            }
            set
            {
                if (string.Equals(Q2Text, value, StringComparison.Ordinal))
                    return;
                Info.Q2Text = value;
                base.RaisePropertyChanged();
            }
        }
        public string Q3Text
        {
            get
            {
                return Info.Q3Text;
            }
            set
            {
                if (string.Equals(Q3Text, value, StringComparison.Ordinal))
                    return;
                Info.Q3Text = value;
                base.RaisePropertyChanged();
            }
        }
        public string Q4Text
        {
            get
            {
                return Info.Q4Text;
            }
            set
            {
                if (string.Equals(Q4Text, value, StringComparison.Ordinal))
                    return;
                Info.Q4Text = value;
                base.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the answer properties, the title lives in this class and not in Info, so it is
        /// not part of what is posted.
        /// </summary>
        private string q1Title;
        public string Q1Title
        {
            get
            {
                return q1Title;
            }
            set 
            { 
                if(string.Equals(q1Title, value, StringComparison.Ordinal)) return;
                q1Title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Q1Title)));
            }
        }

        public int Mark
        {
            get
            {
                return Info.Mark;
            }
            set
            {
                // The visibility is recomputed even when the same score is picked again, so a
                // first pick that equals the default score still shows its follow-up questions.
                UpdateQuestionVisibility(value);
                // Equal scores stop here, so neither Info nor listeners of Mark see a change,
                // although the visibilities above have already been refreshed.
                if (Mark == value)
                    return;
                Info.Mark = value;
                base.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Scores up to 6 show Q3 and Q4, 7 and 8 show no follow-up, 9 and above show Q2 and Q4.
        /// For example, 6 shows Q3 and Q4, 8 hides all three, and 9 shows Q2 and Q4. Negative
        /// values fall into the first branch.
        /// </summary>
        private void UpdateQuestionVisibility(int mark)
        {
            if (mark <= 6)
            {
                Q2Visibility = Visibility.Collapsed;
                Q3Visibility = Visibility.Visible;
                Q4Visibility = Visibility.Visible;
            }
            else if (mark <= 8)
            {
                Q2Visibility = Visibility.Collapsed;
                Q3Visibility = Visibility.Collapsed;
                Q4Visibility = Visibility.Collapsed;
            }
            else
            {
                Q2Visibility = Visibility.Visible;
                Q3Visibility = Visibility.Collapsed;
                Q4Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// All three start collapsed, so no follow-up question is visible until a score is set.
        /// </summary>
        private Visibility q2Visibility = Visibility.Collapsed;

        public Visibility Q2Visibility
        {
            get 
            {
                return q2Visibility;
            }
            private set
            { 
                // The setters are private, so visibility changes only through
                // UpdateQuestionVisibility, and repeated identical values raise no notification.
                if(q2Visibility == value) return;
                q2Visibility = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Q2Visibility)));
            }
        }

        private Visibility q3Visibility = Visibility.Collapsed;

        public Visibility Q3Visibility
        {
            get
            {
                return q3Visibility;
            }
            private set
            {
                if (q3Visibility == value) return;
                q3Visibility = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Q3Visibility)));
            }
        }


        private Visibility q4Visibility = Visibility.Collapsed;

        public Visibility Q4Visibility
        {
            get
            {
                return q4Visibility;
            }
            private set
            {
                if (q4Visibility == value) return;
                q4Visibility = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Q4Visibility)));
            }
        }

    }
}
