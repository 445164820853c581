/*
 * Holds SwitchConfigId, a process-wide static value that starts at zero.
 */
namespace TorsaRa.Common.DataManager;

internal class GlbData
{
    public static uint SwitchConfigId = 0;
}
