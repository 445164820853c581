/*
 * Holds one advertisement's image and click targets, counting it valid while current Unix seconds
 * satisfy StartTime <= now < EndTime.
 */
using LibCommon.Utils;


namespace TorsaRa.Common.Model;

class Advertise
{
    public string ImageUrl { get; set; }
    public string ClickUrl { get; set; }
    public long StartTime { get; set; }
    public long EndTime { get; set; }

    public bool TimeValid()
    {
        // verify time by unix timestamp
        var now = TimeUtils.GetCurrentUnixTimestampSecond();
        return now >= StartTime && now < EndTime;
    }
}
