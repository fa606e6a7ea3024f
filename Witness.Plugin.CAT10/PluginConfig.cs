/*
 * Default CAT10 plugin settings, and a struct holding a source's SIC, SAC and X/Y position.
 */
using System.Collections.Generic;
using Witness.Canary.Common.Config;
using Witness.Canary.Common.Interfaces;

namespace Witness.Plugin.CAT10
{
    public class PluginConfig : IPluginConfigCAT10
    {
        public PluginConfig()
        {
            TimerTick = 500;
            // GetDataSourceIdentifierBytes throws for values outside 0 to 255, so this default
            // must stay in that range.
            SystemIdentificationCode = 1;
            UdpServer = new UdpServer
            {
                Enabled = true,
                Port = 8600,
                RemoteIPAddress = "239.192.86.0"
            };
            SendCAT10 = true;
            ListenCAT10 = true;
            CAT10SourcePositions = new List<SourcePosition>();
            // Tracks are not buffered unless configuration turns this on.
            BufferTracks = false;
        }
        public int TimerTick { get; set; }
        public int SystemIdentificationCode { get; set; }
        public UdpServer UdpServer { get; set; }
        public bool SendCAT10 { get; set ; }
        public bool ListenCAT10 { get; set; }
        public bool BufferTracks { get; set; }
        public List<SourcePosition> CAT10SourcePositions { get; set; }
        /// <summary>
        /// Not set in the constructor, so it starts at 0.
        /// </summary>
        public int HeartbeatInterval { get; set; }
    }

    /// <summary>
    /// As a struct, copies taken from the list are changed independently of the stored entries.
    /// </summary>
    public struct SourcePosition
    {
        public int Sic { get; set; }
        public int Sac { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

}
