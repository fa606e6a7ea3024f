using System;
using System.Net.Sockets;
using Witness.Framework.Interfaces.Common;

namespace Witness.Framework.Core
{
    public static class FrameworkGlobals
    {
        /// <summary>
        /// The geographic origin that local positions are measured from.
        /// </summary>
        public static Coordinates Origin { get; set; } = new Coordinates();
    }
}

namespace Witness.Framework.Core.Common
{
    /// <summary>
    /// Turns latitude and longitude into metres east and north of an origin and back, on a local
    /// flat-earth projection.
    /// </summary>
    public static class GeoUtility
    {
        private const double EarthRadiusMetres = 6378137;

        public static Vector3 FromLatLong(double latitudeDegrees, double longitudeDegrees, Coordinates origin)
        {
            var latitude = latitudeDegrees * Math.PI / 180;
            var longitude = longitudeDegrees * Math.PI / 180;
            return new Vector3
            {
                X = (longitude - origin.Longitude) * Math.Cos(origin.Latitude) * EarthRadiusMetres,
                Y = (latitude - origin.Latitude) * EarthRadiusMetres
            };
        }

        internal static Coordinates ToCoordinates(Vector3 position, Coordinates origin)
        {
            return new Coordinates
            {
                Latitude = origin.Latitude + position.Y / EarthRadiusMetres,
                Longitude = origin.Longitude + position.X / (Math.Cos(origin.Latitude) * EarthRadiusMetres)
            };
        }
    }
}

namespace Witness.Framework.Core.Extensions
{
    public static class Vector3Extensions
    {
        public static double DistanceTo(this Vector3 from, Vector3 to)
        {
            var dx = to.X - from.X;
            var dy = to.Y - from.Y;
            var dz = to.Z - from.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// The bearing from one position to another in degrees, clockwise from north, in [0, 360).
        /// </summary>
        public static double AngleTo(this Vector3 from, Vector3 to)
        {
            var degrees = Math.Atan2(to.X - from.X, to.Y - from.Y) * 180 / Math.PI;
            return degrees < 0 ? degrees + 360 : degrees;
        }
    }
}

namespace Witness.Framework.Core.Utility
{
    public static class Utility
    {
        /// <summary>
        /// Reverses the byte order, between host and network order on a little-endian machine.
        /// </summary>
        public static int SwapInt32(int value)
        {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }
    }
}

namespace Witness.Framework.Core.Network
{
    /// <summary>
    /// A TcpClient whose connect gives up after a timeout.
    /// </summary>
    public class ASyncTcpClient : TcpClient
    {
        public void Connect(string host, int port, int timeoutMs)
        {
            var result = BeginConnect(host, port, null, null);
            if (!result.AsyncWaitHandle.WaitOne(timeoutMs))
            {
                Close();
                throw new TimeoutException(string.Format("Connecting to {0} on port {1} timed out.", host, port));
            }
            EndConnect(result);
        }
    }
}

namespace Witness.Framework.Core.Network.TcpNetworkData
{
    public class RawMessageData
    {
        public RawMessageData(byte[] rawData)
        {
            RawData = rawData;
        }

        public byte[] RawData { get; private set; }
    }
}
