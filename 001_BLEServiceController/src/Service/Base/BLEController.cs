/*
 * Declares the connection kinds and the lifecycle interfaces a service can implement: open and
 * close, configure from an input collection, and run to produce output.
 */
using System.Reflection.Metadata.Ecma335;
using BLEServiceController.Service.Base;

using Middleware.Base;
using Newtonsoft.Json;


namespace BLEServiceController.Service.Base
{
    public enum ConnectWayType
    {
        BLE,
        HID,
    }

    public interface OpenableService
    {
        bool Open();
        void Close();
    }


    public interface ConfigurableService
    {
        bool Config(ref InputCollection config);
        void ResetConfig();
    }

    public interface RunnableService
    {
        bool Run(ref OutputCollection output);
    }
}
