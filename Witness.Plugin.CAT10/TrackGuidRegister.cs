using System;

namespace Witness.Plugin.CAT10
{
    /// <summary>
    /// This class will turn an SIC (40-255), SAC, and TRACK NUM (0 - 4095) into a consistent Guid.
    /// In this way, incoming and outbound CAT10 tracks will immediately be recognized as "this" track to plotting server
    /// (which unless CAT10 formatted, has proper GUIDs for tracks)
    /// </summary>
    public class TrackGuidRegister
    {
        /// <summary>
        /// Packs SAC, SIC and the track number into one int; a negative TrackNum sign-extends over
        /// the SAC and SIC bits.
        /// </summary>
        public int KeysHash => ((Sac << 24) | (Sic << 16) | TrackNum).GetHashCode();
        public byte Sic { get; set; }
        public byte Sac { get; set; }
        public short TrackNum { get; set; }
        public Guid UniqueId { get; set; }
        public DateTime CreatedTime { get; set; }
        public int ExpiryPeriod { get; set; }
    }
}
