/*
 * Each field is one shared, prebuilt PropertyChangedEventArgs whose PropertyName equals the
 * field's own name, so a view model raising a change notice passes the matching field instead of
 * building new event args on every raise. The class is static and internal, so these instances
 * live for the whole process and are reachable only from this assembly.
 */
using System.ComponentModel;

namespace TorsaRa.ViewModels
{
    /// <summary>
    /// Cached PropertyChangedEventArgs for the view models' OnPropertyChanged calls.
    /// </summary>
    internal static class PropertyChangedArgs
    {
        /// <summary>
        /// PropertyChangedEventArgs exposes its name only as a read-only property, so one instance
        /// can go to every subscriber of every view model; the string must equal the bound
        /// property's name exactly, case included, or WPF bindings listening for that property will
        /// not refresh.
        /// </summary>
        public static readonly PropertyChangedEventArgs AddCommand = new PropertyChangedEventArgs("AddCommand");
        public static readonly PropertyChangedEventArgs AdjustCurveCommand = new PropertyChangedEventArgs("AdjustCurveCommand");
        public static readonly PropertyChangedEventArgs AdjustRightCurveCommand = new PropertyChangedEventArgs("AdjustRightCurveCommand");
        /// <summary>
        /// Only the string ties a notice to a property, not the field name, so renaming a bound
        /// property means renaming this string as well.
        /// </summary>
        public static readonly PropertyChangedEventArgs BasicMotorList = new PropertyChangedEventArgs("BasicMotorList");
        public static readonly PropertyChangedEventArgs DragCompletedCommand = new PropertyChangedEventArgs("DragCompletedCommand");
        public static readonly PropertyChangedEventArgs DragDeltaCommand = new PropertyChangedEventArgs("DragDeltaCommand");
        public static readonly PropertyChangedEventArgs DragDeltaPoint1Command = new PropertyChangedEventArgs("DragDeltaPoint1Command");
        public static readonly PropertyChangedEventArgs DragDeltaRightPoint1Command = new PropertyChangedEventArgs("DragDeltaRightPoint1Command");
        public static readonly PropertyChangedEventArgs DragDeltaRightPoint2Command = new PropertyChangedEventArgs("DragDeltaRightPoint2Command");
        public static readonly PropertyChangedEventArgs DragRightPoint2CompletedCommand = new PropertyChangedEventArgs("DragRightPoint2CompletedCommand");
        public static readonly PropertyChangedEventArgs FailedInfo = new PropertyChangedEventArgs("FailedInfo");
        /// <summary>
        /// Matching is ordinal, so this notice reaches only a property spelled IsHideCLoseButton,
        /// with the capital L.
        /// </summary>
        public static readonly PropertyChangedEventArgs IsHideCLoseButton = new PropertyChangedEventArgs("IsHideCLoseButton");
        public static readonly PropertyChangedEventArgs IsLoading = new PropertyChangedEventArgs("IsLoading");
        public static readonly PropertyChangedEventArgs IsShowError = new PropertyChangedEventArgs("IsShowError");
        public static readonly PropertyChangedEventArgs IsShowFailedInfo = new PropertyChangedEventArgs("IsShowFailedInfo");
        public static readonly PropertyChangedEventArgs IsShowProcess = new PropertyChangedEventArgs("IsShowProcess");
        public static readonly PropertyChangedEventArgs IsShowSuccess = new PropertyChangedEventArgs("IsShowSuccess");
        public static readonly PropertyChangedEventArgs IsShowSuccessInfo = new PropertyChangedEventArgs("IsShowSuccessInfo");
        public static readonly PropertyChangedEventArgs IsShowUpgrade = new PropertyChangedEventArgs("IsShowUpgrade");
        /// <summary>
        /// A null or empty name would tell WPF that every property changed; none of these fields
        /// does that, as each names exactly one property.
        /// </summary>
        public static readonly PropertyChangedEventArgs JoyDirectLeftCmd = new PropertyChangedEventArgs("JoyDirectLeftCmd");
        public static readonly PropertyChangedEventArgs JoyDirectRightCmd = new PropertyChangedEventArgs("JoyDirectRightCmd");
        public static readonly PropertyChangedEventArgs JoyKeySettingCommand = new PropertyChangedEventArgs("JoyKeySettingCommand");
        public static readonly PropertyChangedEventArgs JoyMapList = new PropertyChangedEventArgs("JoyMapList");
        public static readonly PropertyChangedEventArgs JoyZoneEdgeCompletedCmd = new PropertyChangedEventArgs("JoyZoneEdgeCompletedCmd");
        public static readonly PropertyChangedEventArgs PointSliderDragCompletedCommand = new PropertyChangedEventArgs("PointSliderDragCompletedCommand");
        public static readonly PropertyChangedEventArgs ShowAutoTriggerPopBox = new PropertyChangedEventArgs("ShowAutoTriggerPopBox");
        public static readonly PropertyChangedEventArgs ShowPopBox4 = new PropertyChangedEventArgs("ShowPopBox4");
        public static readonly PropertyChangedEventArgs SliderDragCompletedCommand = new PropertyChangedEventArgs("SliderDragCompletedCommand");
        public static readonly PropertyChangedEventArgs SubCommand = new PropertyChangedEventArgs("SubCommand");
        public static readonly PropertyChangedEventArgs SuccessInfo = new PropertyChangedEventArgs("SuccessInfo");
        /// <summary>
        /// The fields are kept in alphabetical order by name; nothing looks them up by position, so
        /// the order only helps a reader find an entry.
        /// </summary>
        public static readonly PropertyChangedEventArgs UpdateCommand = new PropertyChangedEventArgs("UpdateCommand");
    }
}
