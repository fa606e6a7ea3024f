using System;
using System.Collections.Generic;
using System.Linq;
using Witness.Framework.Common.Interfaces;
using Witness.Framework.Interfaces;

namespace Witness.Framework.Common.TrackHandling
{
    /// <summary>
    /// Holds the latest update of each track by UniqueId and the time it was added. Thread-safe.
    /// </summary>
    public class TrackBuffer : ITrackBuffer
    {
        private readonly object _lock = new object();
        /// <summary>
        /// One entry per UniqueId. Item2 is the UTC time of the latest Add.
        /// </summary>
        private readonly Dictionary<Guid, Tuple<ITrack, DateTime>> _tracks = new Dictionary<Guid, Tuple<ITrack, DateTime>>();

        public IEnumerable<ITrack> Tracks
        {
            get
            {
                lock (_lock)
                {
                    // Returns a copy, so callers can enumerate outside the lock while others add
                    // and remove.
                    return _tracks.Values.Select(t => t.Item1).ToList();
                }
            }
        }

        public IEnumerable<ITrack> ExpiredTracks
        {
            get
            {
                var now = DateTime.UtcNow;
                lock (_lock)
                {
                    // Expired once more than ExpiryPeriod ms have passed since the last Add. Added
                    // at t=0 with 100 gives expired from t=101 ms. Expired tracks are not removed
                    // here.
                    return _tracks.Values.Where(t => t.Item2.AddMilliseconds(t.Item1.ExpiryPeriod) < now)
                        .Select(t => t.Item1).ToList();
                }
            }
        }

        public void Add(ITrack track)
        {
            lock (_lock)
            {
                // A newer update with the same UniqueId replaces the old one and restarts its
                // expiry.
                _tracks[track.UniqueId] = Tuple.Create(track, DateTime.UtcNow);
            }
        }

        public void Remove(ITrack track)
        {
            lock (_lock)
            {
                // An unknown UniqueId is ignored.
                _tracks.Remove(track.UniqueId);
            }
        }
    }
}
