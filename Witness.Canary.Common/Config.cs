namespace Witness.Canary.Common.Config
{
    /// <summary>
    /// The UDP settings a plug-in reads. The tests put a broadcast address in RemoteIPAddress.
    /// </summary>
    public class UdpServer
    {
        public bool Enabled { get; set; }
        public int Port { get; set; }
        public string RemoteIPAddress { get; set; }
    }
}
