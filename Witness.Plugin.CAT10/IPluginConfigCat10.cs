using System.Collections.Generic;
using Witness.Canary.Common.Config;
using Witness.Canary.Common.Interfaces;

namespace Witness.Plugin.CAT10
{
    /// <summary>
    /// Read-only view of the settings except the SIC, which can be changed at runtime.
    /// </summary>
    public interface IPluginConfigCAT10 : IPluginConfig
    {
        int TimerTick { get; }
        int SystemIdentificationCode { get; set; }
        UdpServer UdpServer { get; }
        List<SourcePosition> CAT10SourcePositions { get; }

        /// <summary>
        /// Option to enable/disable CAT10 SENDING
        /// </summary>
        bool SendCAT10 { get; }
        /// <summary>
        /// Option to enable/disable CAT10 RECEIVING
        /// </summary>
        bool ListenCAT10 { get; }


        /// <summary>
        /// Ensures we don't need to process already existing tracks.
        /// </summary>
        bool BufferTracks { get; }
    }
}
