/*
 * Converts temperatures to fan speed from a manual curve that follows either the CPU or the GPU
 * temperature. The current mode state fills a shared map with a percentage-to-speed table and a
 * temperature-to-percentage table. SetValue changes points in that map, and Convert reads it with
 * the temperature that matches the mode. Switching between CPU and GPU reopens the service, which
 * clears the map and refills it from the new state's tables.
 */
using System.Runtime.CompilerServices;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;
using BLEServiceController.Algorithm;
using BLEServiceController.util;
using BLEServiceController.Service.Base;

namespace BLEServiceController.Service.Temperature;

public class ManualFanSpeedService : ModeSwitcher<ManualFanSpeedMode>,
    TemperatureDataConverter,
    OpenableService, ChangeableMap, ConfigurableService
{
    /// <summary>
    /// Rebuilt by Open from the current state's tables and edited through SetValue.
    /// </summary>
    internal PercentageFanSpeedMap cache = new();

    public ManualFanSpeedService()
    {
        this[ManualFanSpeedMode.CPU] = new ManualFanSpeedModeCPUState(this);
        this[ManualFanSpeedMode.GPU] = new ManualFanSpeedModeGPUState(this);
        this.currentMode = this[ManualFanSpeedMode.CPU];
    }

    public ushort Convert(double cpu_temp, double gpu_temp)
    {
        // GPU mode reads the GPU temperature; CPU mode, the default, reads the CPU temperature.
        return (currentMode.Type() == ManualFanSpeedMode.GPU) ? cache.GetFanSpeed(gpu_temp) :
            cache.GetFanSpeed(cpu_temp);
    }

    public bool Open()
    {
        // Both state classes implement PercentageFanSpeedMapSetter, which the cast below relies
        // on; clearing first means earlier SetValue edits are dropped.
        cache.Clear();
        ((PercentageFanSpeedMapSetter)currentMode).SetMap(cache);
        return true;
    }
    
    public void Close()
    {
        cache.Clear();
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool SetValue(double key, double value)
    {
        return cache.SetValue(key, value);
    }
    
    public bool Config(ref InputCollection config)
    {
        var fanSpeedConfig = config.FanSpeedConfig;
        // Switching to the other sub-mode reopens the service and rebuilds the map before the
        // curve points below are applied; staying in the same sub-mode keeps the current map.
        this.SwitchTo(fanSpeedConfig.ManualFanSpeedMode);
        bool res = true;
        // Every point is attempted even after a failure; one rejected point makes the whole result
        // false.
        foreach (var (temp,speed) in fanSpeedConfig.ManualFanSpeedSpecifyCurve)
        {
            if(!this.SetValue(temp, speed))
            {
                res=false;
            }
        }
        return res;
    }

    public void ResetConfig()
    {
        
    }
}

internal class ManualFanSpeedModeCPUState : ModeState<ManualFanSpeedMode>, PercentageFanSpeedMapSetter
{
    public ManualFanSpeedModeCPUState(ManualFanSpeedService switcher) : base(switcher)
    {
    }

    public void SetMap(PercentageFanSpeedMap map)
    {

        map.percentageCache.AddRange(new[]
        {
            (0d,(ushort)0 ),
            (0.1, (ushort)2000),
            (0.2, (ushort)2050),
            (0.3, (ushort)2150),
            (0.4, (ushort)2250),
            (0.5, (ushort)2350),
            (0.6, (ushort)2450),
            (0.7, (ushort)2550),
            (0.8, (ushort)2650),
            (0.9, (ushort)2750),
            (1, (ushort)2850),
        });
        // The fraction grows 0.1 per 10 up to 0.7 at 70 and is 1 from 80; at 50 it is 0.5, which
        // the table above pairs with 2350.
        map.changeablePercentageMap.AddRange(new[]
        {
            (0d,0d ),
            (10d,0.1 ),
            (20d,0.2 ),
            (30d,0.3 ),
            (40d,0.4 ),
            (50d,0.5 ),
            (60d,0.6 ),
            (70d,0.7 ),
            (80d,1 ),
            (90d,1 ),
            (100d,1 ),
        });
    }

    public override ManualFanSpeedMode Type() => ManualFanSpeedMode.CPU;

    public override void SwitchTo(ManualFanSpeedMode mode)
    {
        if (mode == ManualFanSpeedMode.GPU)
        {
            var s = (ManualFanSpeedService)switcher;
            s.currentMode = s[mode];
            s.Open();
        }
    }
}

internal class ManualFanSpeedModeGPUState : ModeState<ManualFanSpeedMode>, PercentageFanSpeedMapSetter
{
    public ManualFanSpeedModeGPUState(ManualFanSpeedService switcher) : base(switcher)
    {
       

       
    }

    public void SetMap(PercentageFanSpeedMap map)
    {
        map.percentageCache.AddRange(new[]
        {
            (0d,(ushort)0 ),
            (0.1, (ushort)2000),
            (0.2, (ushort)2050),
            (0.3, (ushort)2150),
            (0.4, (ushort)2250),
            (0.5, (ushort)2350),
            (0.6, (ushort)2450),
            (0.7, (ushort)2550),
            (0.8, (ushort)2650),
            (0.9, (ushort)2750),
            (1, (ushort)2850),
        });
        // Same percentage table as the CPU state, but this fraction climbs 0.2 per 10 and reaches
        // 1 at 50, paired with 2850, where the CPU state gives 0.5.
        map.changeablePercentageMap.AddRange(new[]
        {
            (0d, 0d),
            (10d, 0.2),
            (20d, 0.4),
            (30d, 0.6),
            (40d, 0.8),
            (50d, 1),
            (60d, 1),
            (70d, 1),
            (80d, 1),
            (90d, 1),
            (100d, 1),
        });
    }

    public override ManualFanSpeedMode Type() => ManualFanSpeedMode.GPU;

    public override void SwitchTo(ManualFanSpeedMode mode)
    {
        if (mode == ManualFanSpeedMode.CPU)
        {
            var s = (ManualFanSpeedService)switcher;
            s.currentMode = s[mode];
            s.Open();
        }
    }
}
