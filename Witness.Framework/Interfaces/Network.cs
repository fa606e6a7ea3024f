/*
 * Declares a UDP endpoint that is started and stopped, sends raw message data, and raises
 * OnNewData with each received payload wrapped in UDPClientReadDataEventArgs, with text reports
 * raised through OnReportMessage.
 */
using System;
using Witness.Framework.Core.Network.TcpNetworkData;
using Witness.Framework.Interfaces.EventArgs;

namespace Witness.Framework.Interfaces.Network
{
    /// <summary>
    /// A UDP socket that both sends to IpAddress:Port and receives on InterfaceIpAddress:Port.
    /// </summary>
    public interface IUDPClientServer
    {
        string IpAddress { get; set; }
        string InterfaceIpAddress { get; set; }
        int Port { get; set; }
        bool IsRunning { get; }
        void Start();
        void Stop();
        void SendData(RawMessageData data);
        event EventHandler<UDPClientReadDataEventArgs> OnNewData;
        event EventHandler<OnTextMessageEventArgs> OnReportMessage;
    }

    public class UDPClientReadDataEventArgs : System.EventArgs
    {
        public UDPClientReadDataEventArgs(RawMessageData data)
        {
            // Data can only be set here, so handlers get the payload that the endpoint passed in.
            Data = data;
        }

        public RawMessageData Data { get; private set; }
    }
}
