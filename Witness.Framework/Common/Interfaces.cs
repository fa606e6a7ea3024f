using System.Collections.Generic;
using System.Threading;
using Witness.Framework.Interfaces;

namespace Witness.Framework.Common.Interfaces
{
    public interface ITimer
    {
        /// <summary>What each tick calls.</summary>
        TimerCallback Callback { get; set; }
        void Change(int dueTime, int period);
    }

    public interface ITrackBuffer
    {
        /// <summary>The latest update of each track.</summary>
        IEnumerable<ITrack> Tracks { get; }
        /// <summary>The tracks whose expiry period has passed since their last update.</summary>
        IEnumerable<ITrack> ExpiredTracks { get; }
        void Add(ITrack track);
        void Remove(ITrack track);
    }
}
