using System.Threading.Tasks;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Model;
using LibCommon.Services;
using LibCommon.Utils;

namespace TorsaRa.Common.Services;

public class TCPClient
{
    public static bool IsTCPServiceSuccess = true;
    private SocketClient _client;
    private static System.Timers.Timer timer;

    public async void Start()
    {
        SocketClientManager.FindAvailablePort();
        int port = SocketClientManager.ReadPort();
        _client = new SocketClient("127.0.0.1", port + 1, port);
        // ReceiveData runs on a pool thread and is not awaited, so Start returns at once. Only
        // messages whose Key equals the passthrough module number, written as a decimal string,
        // reach FDGTransData; the rest are only printed.
        Task.Run(() => _client.ReceiveData((msg) =>
        {
            System.Console.WriteLine(msg.Body + ":" +
                                     DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString());
            string process = msg.Key;
            if (process == ((ushort)SocketClient.MOUDLE.MOUDLE_PASSTHROUGH).ToString())
            {
                FDGTransData.ProcessReceiveData(msg.Body);
            }
        }));
        timer = new System.Timers.Timer(5000);
        timer.Elapsed += (s, x) =>
        {
            byte[] heartCmd = DataTransCommandBuilder.BuildHeartCmd();
            _client?.Send(heartCmd);
        };
        timer.Enabled = true;
        timer.Start();
        GamePadInfoService.GetGamepadInfo();
    }

    public void SendMsg(string message)
    {
        byte[] cmd = DataTransCommandBuilder.BuildMsgCmd(message);
        // _client is used without a null check, so calling this before Start throws. SendEventMsg
        // instead skips silently when there is no client and swallows any send error.
        _client.Send(cmd);
    }

    /// <summary>
    /// 发送事件给后台
    /// </summary>
    /// <param name="message"></param>
    public void SendEventMsg(string message)
    {
        try
        {
            byte[] cmd = DataTransCommandBuilder.BuildEventMsgCmd(message);
            _client?.Send(cmd);
        }
        catch (System.Exception)
        {
        }
    }
}
