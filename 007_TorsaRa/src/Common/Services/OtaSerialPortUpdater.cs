using System;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using LibCommon.Utils;

namespace TorsaRa.Common.Services;

/// <summary>
/// Sends a screen firmware file to the K2 LCD over its serial OTA port, in blocks of BlockSize
/// bytes; the screen answers each block with one byte. Progress goes to OnOutputReceived as a bare
/// percentage, failures as the text the LCD window looks for ("No serial data received").
/// </summary>
public class OtaSerialPortUpdater
{
    public static event Action<string> OnOutputReceived;

    private const int BlockSize = 1024;
    private readonly string portName;

    public OtaSerialPortUpdater(string portName)
    {
        this.portName = portName;
    }

    public void Start(string binPath)
    {
        Task.Run(() =>
        {
            try
            {
                var data = File.ReadAllBytes(binPath);
                using var port = new SerialPort(portName, 115200) { ReadTimeout = 3000, WriteTimeout = 3000 };
                port.Open();
                for (int offset = 0; offset < data.Length; offset += BlockSize)
                {
                    port.Write(data, offset, Math.Min(BlockSize, data.Length - offset));
                    port.ReadByte();
                    OnOutputReceived?.Invoke((Math.Min(offset + BlockSize, data.Length) * 100 / data.Length).ToString());
                }
            }
            catch (TimeoutException)
            {
                OnOutputReceived?.Invoke("No serial data received");
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                OnOutputReceived?.Invoke(ex.Message);
            }
        });
    }
}
