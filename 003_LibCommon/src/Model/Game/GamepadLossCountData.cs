/*
 * Summarises a counting session. Setting StartTime or EndTime recomputes TotalTime and its text
 * form ShowTotalTime, and CalculateAverageLoss sets AvgLossCount from a list of GamepadCount
 * samples. TotalTime, AvgLossCount and ShowTotalTime notify through BaseDto's OnPropertyChanged.
 * StartTime and EndTime raise no event of their own; they only trigger the recompute.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security;
using System.Collections.ObjectModel;


namespace LibCommon.Model.Game
{
    public class GamepadLossCountData : BaseDto
    {
        private DateTime _startTime;

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                // If StartTime is set while EndTime still holds its default DateTime.MinValue, the
                // end comes before the start, so TotalTime reads zero until EndTime is set.
                UpdateTotalTime(); // 当 StartTime 改变时，更新 TotalTime
            }
        }

        private DateTime _endTime;

        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                UpdateTotalTime(); // 当 EndTime 改变时，更新 TotalTime
            }
        }

        // 计算平均丢包数
        public void CalculateAverageLoss(ObservableCollection<GamepadCount> _nrfLossCountList)
        {
            // Average throws on an empty sequence, so the empty case is handled apart and gives 0.
            if (_nrfLossCountList.Any())
            {
                // The int cast truncates toward zero: losses of 1, 2 and 2 average 1.67 and store
                // 1.
                AvgLossCount = (int)_nrfLossCountList.Average(x => x.PkgLoss);
            }
            else
            {
                AvgLossCount = 0;
            }
        }

        private TimeSpan _TotalTime;
        public TimeSpan TotalTime
        {
            get { return _TotalTime; }
            set
            {
                _TotalTime = value;
                OnPropertyChanged(nameof(TotalTime)); // 通知属性变化
            }
        }

        private int _avgLossCount;

        public int AvgLossCount
        {
            get { return _avgLossCount; }

            set
            {
                _avgLossCount = value;
                OnPropertyChanged(nameof(AvgLossCount));
            }
        }

        private string _ShowTotalTime;

        public string ShowTotalTime
        {
            get { return _ShowTotalTime; }

            set
            {
                _ShowTotalTime = value;
                OnPropertyChanged(nameof(ShowTotalTime));
            }
        }
        private void UpdateTotalTime()
        {
            // Equal start and end times give a zero span through this branch.
            if (_endTime >= _startTime)
            {
                TotalTime = _endTime - _startTime;
            }
            else
            {
                TotalTime = TimeSpan.Zero; // 如果时间不合法，设为零
            }
            // The hh specifier shows only the hours part of the span, from 0 to 23, so 25 hours
            // shows as 01:00:00 and whole days are dropped.
            ShowTotalTime = TotalTime.ToString(@"hh\:mm\:ss");
        }
    }
}
