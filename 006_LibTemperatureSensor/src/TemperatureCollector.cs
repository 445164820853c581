/*
 * Reads CPU and GPU temperatures through LibreHardwareMonitor, keyed by hardware type and sensor
 * name. Callers register names with Add before Open. Open opens the Computer, runs UpdateVisitor
 * once so sensor lists are filled, then binds matching temperature sensors to the registered
 * names. Refresh re-runs the visitor so later GetValue calls read new values. Close releases the
 * Computer and erases every registration, so names must be added again before reopening.
 */
using LibreHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;

namespace LibTemperatureSensor
{
    public class SensorCollection: Dictionary<string, ISensor>
    {

        /// <summary>
        /// Holds the first temperature sensor findSensors meets for this hardware type, whatever
        /// its name; GetValue falls back to it, and it stays null until a temperature sensor is
        /// seen.
        /// </summary>
        public ISensor FirstSensor {set;get;}
    }


    public class SensorConfig
    {
        public Dictionary<HardwareType, SensorCollection> Config = new Dictionary<HardwareType, SensorCollection>();
        /// <summary>
        /// Registers a name with a null placeholder. A duplicate leaves the existing entry,
        /// including a sensor already bound to it. A name added while open stays null, because
        /// findSensors runs only inside Open and Open returns early once open.
        /// </summary>
        public void Add( string name, HardwareType h_type)
        {
            if ( !Config.ContainsKey(h_type) ){
                Config.Add(h_type, new SensorCollection());
            }
            if ( !Config[h_type].ContainsKey(name) ){
                Config[h_type][name] = null;
            }
        }
        /// <summary>
        /// The cast keeps the numeric value, so each FDGHardwareType member selects the
        /// HardwareType with that number.
        /// </summary>
        public void Add( string name, FDGHardwareType h_type){
            Add( name, (HardwareType) h_type);
        }
        public void DebugReport()
        {
            foreach(var kv in Config){
                Console.WriteLine(kv.Key);
                foreach(var kv2 in kv.Value){
                        Console.WriteLine(kv2.Key +" : "+ ( kv2.Value==null?"null" : kv2.Value.Name) );
                }
            }
        }

        public void Clear()
        {
            Config.Clear();
        }
    }


    internal class UpdateVisitor : IVisitor
    {
        public void VisitComputer(IComputer computer)
        {
            computer.Traverse(this);
        }
        /// <summary>
        /// Accept on sub-hardware calls back into this method, so the whole tree is updated
        /// depth-first. An exception stops the rest of this call's loop but is not passed to the
        /// caller.
        /// </summary>
        public void VisitHardware(IHardware hardware)
        {
            try{
                if(hardware == null){
                    return;
                }
                hardware.Update();
                if ( hardware.SubHardware != null ){
                    foreach (IHardware subHardware in hardware.SubHardware){
                        if( subHardware != null ){
                            subHardware.Accept(this);
                        }
                    }
                }
            }catch(Exception){
                // ignore to prevent error
            }
        }
        /// <summary>
        /// Nothing to do per sensor; its value is refreshed by the hardware Update call.
        /// </summary>
        public void VisitSensor(ISensor sensor) { }
        public void VisitParameter(IParameter parameter) { }
    }


    public enum FDGHardwareType
    {
        CPU = 2,
        GPU_INTEL = 6,
        GPU_AMD = 5,
        GPU_NVIDIA = 4
    };



    public class TemperatureCollector: SensorConfig {

        readonly Computer _computor;
        UpdateVisitor _visitor;
        /// <summary>
        /// Set only after Open completes without throwing; Refresh and Close do nothing while it is
        /// false.
        /// </summary>
        bool _is_open;

        public TemperatureCollector()
		{
			_computor = new Computer
				{
					IsCpuEnabled = true,
					IsGpuEnabled = true,
					IsMemoryEnabled = false,
					IsMotherboardEnabled = false,
					IsControllerEnabled = false,
					IsNetworkEnabled = false,
					IsStorageEnabled = false
				};
            _visitor = new UpdateVisitor();
            _is_open = false;
        }
        
        public void Open()
        {
            if ( _is_open ){
                return;
            }
            try{
                _computor.Open();
                _computor.Accept(_visitor);
                findSensors();
                _is_open = true;
            }catch( Exception ){
                _is_open = false;
            }
        }

        public void Refresh(){
            if ( !_is_open ){
                return;
            }
            _computor.Accept(_visitor);
        }

        public void Close()
        {
            try{
                if ( !_is_open ){
                    return;
                }
                _computor?.Close();
                _is_open = false;
                // Clear drops the registered names as well as the bound sensors.
                this.Clear();
            }catch(Exception){
                // ignore to prevent error
            }
        }

        ~TemperatureCollector()
        {
            this.Close();
        }

      	/// <summary>
      	/// Accepts type numbers from GPU_NVIDIA (4) to GPU_INTEL (6) inclusive, so GPU_AMD (5)
      	/// passes too, while CPU (2) gives -1.
      	/// </summary>
      	private int GetGPUType(Hardware h)
        {
            int ht = (int) h.HardwareType;
            if ( ht>=(int)(FDGHardwareType.GPU_NVIDIA)  && ht <=(int)(FDGHardwareType.GPU_INTEL) ){
                return ht;
            }else{
                return -1;
            }
        }

          
        

        private void findSensors(){
            
            // Only top-level hardware of registered types is scanned, so sensors on sub-hardware
            // are never bound.
            foreach ( var hardware in _computor.Hardware) {
                if ( Config.ContainsKey(hardware.HardwareType) ){                    
                    SensorCollection ht = Config[hardware.HardwareType];
                    foreach ( var sensor in hardware.Sensors ){
                        if ( sensor.SensorType == SensorType.Temperature ){
                            if ( Config[hardware.HardwareType].FirstSensor == null ){
                                Config[hardware.HardwareType].FirstSensor = sensor;
                            }   
                            if( ht.ContainsKey(sensor.Name) ){
                                Config[hardware.HardwareType][sensor.Name]= sensor;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An unregistered type gives null. An unregistered or unbound name gives the FirstSensor
        /// value, which is null if none was found. Otherwise it gives the bound sensor's last read
        /// value, which Refresh updates.
        /// </summary>
        public double?  GetValue(HardwareType ht, string name){

            if ( !Config.ContainsKey(ht) ){
                return null;
            }
            if ( !Config[ht].ContainsKey(name) ){
                return Config[ht].FirstSensor?.Value;
            }
            var v = Config[ht][name];
            if ( v == null ){
                return Config[ht].FirstSensor?.Value;
            }
            return v.Value;
        }
        public double?  GetValue(FDGHardwareType ht, string name){
            return this.GetValue((HardwareType) ht, name);
        }
        
        
        public static void Main(  string[] args){
            
            var tm = new TemperatureCollector();
            tm.Add("CPU Package", FDGHardwareType.CPU);
            tm.Add("Core(Tctl/Tdie)", FDGHardwareType.CPU);
            tm.Add("", FDGHardwareType.GPU_INTEL);
            tm.Add("GPU Core", FDGHardwareType.GPU_NVIDIA);
            tm.Add("GPU Core", FDGHardwareType.GPU_AMD);

            tm.Open();
            
            // GetValueOrDefault prints 0 when no reading is available, for example when Open
            // failed.
            Console.WriteLine( tm.GetValue(FDGHardwareType.CPU,"CPU Package").GetValueOrDefault());
        }
    }
}
