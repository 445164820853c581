/*
 * Carries one loss sample: a package index, a PkgLoss total and ten FrqNLoss counters. Only
 * DataVersionNew notifies, through BaseDto's OnPropertyChanged. The counters are plain
 * auto-properties, so changing them refreshes no bound view.
 */
using System.Net.NetworkInformation;
using System.Security;

namespace LibCommon.Model.Game
{
    public class GamepadCount : BaseDto
    {
        private bool _DataVersionNew;

        public bool DataVersionNew
        {
            get { return _DataVersionNew; }
            set { _DataVersionNew = value; OnPropertyChanged(nameof(DataVersionNew)); }
        }
        public int PkgIndex { get; set; }
        /// <summary>
        /// PkgLoss is the value that GamepadLossCountData.CalculateAverageLoss averages over a list
        /// of these samples.
        /// </summary>
        public int PkgLoss { get; set; }
        public int Frq1Loss { get; set; }
        public int Frq2Loss { get; set; }
        public int Frq3Loss { get; set; }
        public int Frq4Loss { get; set; }
        public int Frq5Loss { get; set; }
        public int Frq6Loss { get; set; }
        public int Frq7Loss { get; set; }
        public int Frq8Loss { get; set; }
        public int Frq9Loss { get; set; }
        public int Frq10Loss { get; set; }

    }
}
