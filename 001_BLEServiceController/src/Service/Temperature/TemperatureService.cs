/*
 * Reads CPU and GPU temperatures from the collector and publishes them into the output collection.
 * Open registers the CPU package sensor and the GPU core sensor for both NVIDIA and AMD before
 * opening the collector; each Run refreshes and copies the latest readings.
 */
using System.Runtime.CompilerServices;
using Middleware.Base;
using LibTemperatureSensor;
using BLEServiceController.Service.Base;

namespace BLEServiceController.Service.Temperature;

public class TemperatureService : OpenableService, RunnableService
{

    TemperatureCollector tc;

    public double LastRecordCPUTemperature { get; private set; }
    
    public double LastRecordGPUTemperature { get; private set; }

    public FDGHardwareType GPUType { get; private set; }
    
    public TemperatureService(TemperatureCollector tc)
    {
        this.tc = tc;
    }

    public bool Open()
    {
        SensorConfig sensors = tc;
        sensors.Add("CPU Package", FDGHardwareType.CPU);
        sensors.Add("GPU Core", FDGHardwareType.GPU_NVIDIA);
        sensors.Add("GPU Core", FDGHardwareType.GPU_AMD);
        tc.Open();
        return true;
    }

    public void Close()
    {


        tc.Close();

    }
    
    public void UpdateTemperature()
    {
        tc.Refresh();
        LastRecordCPUTemperature = tc.GetValue(FDGHardwareType.CPU, "CPU Package") ?? 0;
        // NVIDIA is tried before AMD, and with neither the CPU value is reused; for example, a CPU
        // reading of 55 with no GPU sensor reports 55 for the GPU, and a missing CPU reading
        // becomes 0.
        LastRecordGPUTemperature = tc.GetValue(FDGHardwareType.GPU_NVIDIA, "GPU Core") ??
                                   tc.GetValue(FDGHardwareType.GPU_AMD, "GPU Core") ??
                                   LastRecordCPUTemperature;
    }

    public bool Run(ref OutputCollection output)
    {
        UpdateTemperature();
        output.CPUTemperature = LastRecordCPUTemperature;
        output.GPUTemperature = LastRecordGPUTemperature;
        return true;
    }
}
