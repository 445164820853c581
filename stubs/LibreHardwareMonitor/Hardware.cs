// Stand-in for LibreHardwareMonitorLib (a Windows hardware sensor library that needs its kernel
// driver; not served). Only the members 006 TemperatureCollector calls. It reads no hardware: a
// Computer lists no devices, so every temperature lookup finds no sensor.
using System.Collections.Generic;

namespace LibreHardwareMonitor.Hardware
{
    public enum HardwareType
    {
        Motherboard,
        SuperIO,
        Cpu,
        Memory,
        GpuNvidia,
        GpuAmd,
        GpuIntel,
        Storage,
        Network,
        Cooler,
        EmbeddedController,
        Psu,
        Battery
    }

    public enum SensorType
    {
        Voltage,
        Current,
        Power,
        Clock,
        Temperature,
        Load,
        Frequency,
        Fan,
        Flow,
        Control,
        Level,
        Factor,
        Data,
        SmallData,
        Throughput,
        TimeSpan,
        Energy,
        Noise
    }

    public interface IVisitor
    {
        void VisitComputer(IComputer computer);
        void VisitHardware(IHardware hardware);
        void VisitSensor(ISensor sensor);
        void VisitParameter(IParameter parameter);
    }

    public interface IParameter
    {
    }

    public interface ISensor
    {
        string Name { get; }
        SensorType SensorType { get; }
        float? Value { get; }
    }

    public interface IHardware
    {
        HardwareType HardwareType { get; }
        IHardware[] SubHardware { get; }
        ISensor[] Sensors { get; }
        void Update();
        void Accept(IVisitor visitor);
    }

    public interface IComputer
    {
        void Traverse(IVisitor visitor);
    }

    public abstract class Hardware : IHardware
    {
        public abstract HardwareType HardwareType { get; }
        public IHardware[] SubHardware { get; } = new IHardware[0];
        public ISensor[] Sensors { get; } = new ISensor[0];
        /// <summary>
        /// Update reads nothing here, so values never change; in the library it refreshes readings
        /// from the hardware.
        /// </summary>
        public virtual void Update() { }
        public void Accept(IVisitor visitor) => visitor.VisitHardware(this);
    }

    public class Computer : IComputer
    {
        public bool IsCpuEnabled { get; set; }
        public bool IsGpuEnabled { get; set; }
        public bool IsMemoryEnabled { get; set; }
        public bool IsMotherboardEnabled { get; set; }
        public bool IsControllerEnabled { get; set; }
        public bool IsNetworkEnabled { get; set; }
        public bool IsStorageEnabled { get; set; }

        public IList<IHardware> Hardware { get; } = new List<IHardware>();

        /// <summary>
        /// Open detects nothing, so Hardware stays empty and Traverse visits nothing; the library's
        /// Open fills Hardware for each enabled type.
        /// </summary>
        public void Open() { }
        public void Close() { }
        public void Accept(IVisitor visitor) => visitor.VisitComputer(this);

        public void Traverse(IVisitor visitor)
        {
            foreach (var hardware in Hardware)
                hardware.Accept(visitor);
        }
    }
}
