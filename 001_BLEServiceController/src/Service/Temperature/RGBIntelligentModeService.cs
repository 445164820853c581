/*
 * Maps CPU and GPU temperatures to an RGB intelligent lighting level and remembers the previous
 * level so callers can detect a change. Each Convert picks the table of whichever temperature is
 * higher and stores the result through the CurrentMode setter, which moves the old value into
 * LastMode; ModeChanged compares the two. Open fills the tables once, and Close empties them.
 */
using System;
using Middleware.Base.Struct.RGB;
using BLEServiceController.Algorithm;
using BLEServiceController.Service.Base;

namespace BLEServiceController.Service.Temperature;
public class RGBIntelligentModeService : OpenableService
{
    private RGBIntelligentMode currentMode;
    public RGBIntelligentMode CurrentMode {
        get => currentMode;
        set {
            // Every assignment, even of an unchanged value, moves the old value into LastMode, so
            // ModeChanged reflects only the last assignment.
            LastMode = currentMode;
            currentMode = value;
        }
    }
    
    public RGBIntelligentMode LastMode { get; private set; }

    protected FuzzyDict<RGBIntelligentMode> cpuRange = new();
    protected FuzzyDict<RGBIntelligentMode> gpuRange = new();

    protected bool isOpened = false;

    public RGBIntelligentModeService()
    {
        LastMode = RGBIntelligentMode.Normal;
        CurrentMode = RGBIntelligentMode.Normal;
    }


    public RGBIntelligentMode Convert(RGBMode mode, double cpu_temp, double gpu_temp)
    {
        // Ties go to the GPU table: with cpu 70 and gpu 70, gpuRange is searched with 70; any
        // non-intelligent RGB mode yields Normal.
        CurrentMode = mode switch
        {
            RGBMode.Intelligent => gpu_temp < cpu_temp ? cpuRange.Find(cpu_temp) : gpuRange.Find(gpu_temp),
            _ => RGBIntelligentMode.Normal
        };
        return CurrentMode;
    }
    
    public RGBIntelligentMode ConvertBS2(BS2RGBMode mode, double cpu_temp, double gpu_temp)
    {
        CurrentMode = mode switch
        {
            BS2RGBMode.Intelligent => gpu_temp < cpu_temp ? cpuRange.Find(cpu_temp) : gpuRange.Find(gpu_temp),
            _ => RGBIntelligentMode.Normal
        };
        return CurrentMode;
    }


    public bool Open()
    {
        if (!isOpened)
        {


            cpuRange.AddRange(new[]
            {
                (0d, RGBIntelligentMode.MiddleIntelligent),
                (60d, RGBIntelligentMode.UpIntelligent),
                (85d, RGBIntelligentMode.UpUpIntelligent),
                (90d, RGBIntelligentMode.FullBlown)
            });
            // The GPU table reaches its higher levels earlier than the CPU one, at 76 and 80
            // instead of 85 and 90.
            gpuRange.AddRange(new[]
            {
                (0d, RGBIntelligentMode.MiddleIntelligent),
                (60d, RGBIntelligentMode.UpIntelligent),
                (76d, RGBIntelligentMode.UpUpIntelligent),
                (80d, RGBIntelligentMode.FullBlown)
            });



            isOpened = true;
        }
        return isOpened;
    }
    public void Close()
    {
        cpuRange.Clear();
        gpuRange.Clear();
        isOpened = false;
    }
    public bool ModeChanged()
    {
        return CurrentMode != LastMode;
    }
}
