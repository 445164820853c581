/*
 * Builds the CPU and GPU temperature-to-speed tables for the intelligent fan mode. Device type and
 * charge mode are copied from the shared output collection, and the charge mode is turned into a
 * power-mode label. Reset then either loads the tables from the thermal configuration for that
 * device, selected mode and power label, or, for Z2PlusCYQ, fills fixed tables chosen by charge
 * mode. Open builds the tables once, while Close empties them and forgets the charge mode so it
 * has to be obtained again.
 */
using BLEServiceController.Algorithm;
using BLEServiceController.Options;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using Middleware.Base;
using Middleware.Base.Struct;
using Middleware.Base.Struct.FanSpeed;
using Newtonsoft.Json;

namespace BLEServiceController.Service.Temperature;

public class IntelligentFanSpeedService : FanSpeedDataConverter,
    OpenableService
{
    protected bool isOpened = false;
    public FastChargeMode? ChargeMode = null;
    public string PowerMode = "5v";
    public OutputCollection _output;
    public TestBLEDeviceType DeviceType;

    public IntelligentFanSpeedService(OutputCollection output)
    {
        _output = output;
        UpdateDeviceInfo();
    }

    public void UpdateDeviceInfo()
    {
        DeviceType = _output.ConnectBLEDeviceType;
        ChargeMode = _output.FastChargeMode;
        // Null or any unlisted charge mode maps to 5v; for example, Charge9v gives 9v and null
        // gives 5v.
        PowerMode = ChargeMode switch
        {
            FastChargeMode.Charge5v => "5v",
            FastChargeMode.Charge9v => "9v",
            FastChargeMode.Charge20v => "20v",
            _ => "5v"
        };
    }


    public void Close()
    {
        Clear();
        isOpened = false;
        ChargeMode = null;
    }

    public void Clear()
    {
        cpuRange.Clear();
        gpuRange.Clear();
    }

    public void Reset()
    {
        Clear();
        // The charge mode is kept before Z2PlusCYQ clears it, so the log and the table choice
        // below still see it.
        var currentChargeMode = ChargeMode;
        if (DeviceType == TestBLEDeviceType.Z2PlusCYQ)
        {
            ChargeMode = null;
        }
        StaticLog.Log.Info(this, 0, $"IntelligentFanSpeedService Reset: {DeviceType},ChargeMode:{currentChargeMode}");
        if (DeviceType != TestBLEDeviceType.Z2PlusCYQ)
        {
            UpdateCurve();
        }
        else if (currentChargeMode == null || currentChargeMode == FastChargeMode.Charge5v)
        {
            // Null and Charge5v share this table, which pairs 90 with 2700; every other charge
            // mode takes the table below, identical except that 90 pairs with 3000.
            cpuRange.AddRange(new[]
            {
                (0d, (ushort)1300),
                (50d, (ushort)1700),
                (60d, (ushort)2000),
                (70d, (ushort)2300),
                (80d, (ushort)2500),
                (85d, (ushort)2700),
                (90d, (ushort)2700),
            });
            gpuRange.AddRange(new[]
            {
                (0d, (ushort)1300),
                (50d, (ushort)1700),
                (60d, (ushort)2000),
                (70d, (ushort)2300),
                (80d, (ushort)2500),
                (85d, (ushort)2700),
                (90d, (ushort)2700),
            });
        }
        else
        {
            cpuRange.AddRange(new[] {
                (0d, (ushort)1300),
                (50d, (ushort)1700),
                (60d, (ushort)2000),
                (70d, (ushort)2300),
                (80d, (ushort)2500),
                (85d, (ushort)2700),
                (90d, (ushort)3000),
            });
            gpuRange.AddRange(new[] {
                (0d, (ushort)1300),
                (50d, (ushort)1700),
                (60d, (ushort)2000),
                (70d, (ushort)2300),
                (80d, (ushort)2500),
                (85d, (ushort)2700),
                (90d, (ushort)3000),
            });
        }
    }
    
    
    public void UpdateCurve()
    {
        // Reloads DeviceType, ChargeMode and PowerMode from the output collection first, so a
        // device type set directly on this service beforehand is replaced by the collection's
        // value.
        UpdateDeviceInfo();
        IntelligentThermalConfig config = IntelligentThermalConfig.Instance;
        var deviceName = DeviceType.ToString();
        StaticLog.Log.Info(this, 0, $"IntelligentFanSpeedService Reset deviceName: {deviceName}");
        var modeId = config.GetSelectedMode(deviceName);

        StaticLog.Log.Info(this, 0, $"IntelligentFanSpeedService Reset mode: {modeId}");
        // Both tables use the same device, selected mode and power label, differing only in the
        // cpu or gpu key.
        var cpuPoints = config.GetTempSpeedPoints(deviceName, modeId, PowerMode, "cpu");
        var gpuPoints = config.GetTempSpeedPoints(deviceName, modeId, PowerMode, "gpu");
        StaticLog.Log.Info(this, 0, $"IntelligentFanSpeedService Reset cpuPoints: {JsonConvert.SerializeObject(cpuPoints)}");
        StaticLog.Log.Info(this, 0, $"IntelligentFanSpeedService Reset gpuPoints: {JsonConvert.SerializeObject(gpuPoints)}");
        cpuRange.Clear();
        gpuRange.Clear();
        cpuRange.AddRange(cpuPoints);
        gpuRange.AddRange(gpuPoints);
    }
    

    public bool Open()
    {
        // Only the first Open after construction or Close builds the tables; later calls return
        // true without rebuilding.
        if (!isOpened)
        {
            Reset();
            isOpened = true;
        }
        return isOpened;
    }
}
