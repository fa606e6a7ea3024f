using System;
using System.Collections.Generic;
using System.Linq;
using Witness.Framework.Core.Extensions;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;

namespace Witness.Plugin.CAT10
{
    /// <summary>
    /// Builds ASTERIX category 10 datagrams: a 3 byte header (category, then 16 bit big-endian
    /// total length), then records of FSPEC followed by the fields it flags.
    /// </summary>
    public class CAT10Constructor
    {
        private readonly ICAT10HostPlugin _hostPlugin;

        public CAT10Constructor(ICAT10HostPlugin hostPlugin)
        {
            _hostPlugin = hostPlugin;
        }

        //=================================================================================================TRACK
        public List<byte> BuildTrackMessage(ref List<Framework.Interfaces.ITrack> tracks)
        {
            //HEADER (Targeted tracks):                        CAT010 +      3 bytes +
            List<byte> message = GetCat10Header();

            //Stores which tracks were added to the message, to later be removed from tracks.
            var usedTracks = new List<Framework.Interfaces.ITrack>();

            // Tracks are only read here; removal waits until after the loop because changing the
            // list while enumerating it would throw.
            foreach (var track in tracks)
            {
                //For each track, prepare two lists to receive non-unique id information for a message
                var trackMessage = new List<byte>();
                // One flag per FRN, in FRN order; GetFSpecBytes relies on index 0 being FRN 1.
                var trackFrn = new List<bool>();

                //There is a total of 24 FRNs, build each block if they aren't 0.
                for (var counter = 1; counter <= 24; counter++)
                {
                    trackFrn.Add(TrackBlockBuilder(counter, track, ref trackMessage));
                }

                //Properly construct both fspec and processed track information:
                //        HEADER + PADDING BYTES + 2 bytes is the most we can squeeze into a datagram
                if (message.Count + trackMessage.Count <= 65503)
                {
                    // The FSPEC must precede its fields, and only tracks that fit are written, so
                    // a track too large stays in the list for the next message.
                    message.AddRange(GetFSpecBytes(trackFrn));
                    message.AddRange(trackMessage);
                    usedTracks.Add(track);
                }
            }

            //Remove all tracks that were used...
            foreach (var track in usedTracks)
            {
                // Tracks left in the list after this are the ones that did not fit; the caller can
                // send them in a further message.
                tracks.Remove(track);
            }

            //Update header and return message...
            //HEADER    New message data length
            message[1] = Convert.ToByte(Math.DivRem(message.Count, 256, out var remainder));
            // The length counts the whole datagram including the header, e.g. 300 bytes gives 1
            // and 44.
            message[2] = Convert.ToByte(remainder);
            return message;
        }

        /// <summary>
        /// Returns whether FRN i was written, which becomes that FRN's FSPEC bit; FRNs without a
        /// case stay empty and flag false.
        /// </summary>
        private bool TrackBlockBuilder(int i, Framework.Interfaces.ITrack track, ref List<byte> trackMessage)
        {
            switch (i)
            {
                case 1://Data Source Identification                                 2 bytes
                    trackMessage.AddRange(GetDataSourceIdentifierBytes());
                    return true;
                case 2://Message Type                                               1 byte
                    // Message type 1 marks a target report; status messages use 3.
                    trackMessage.Add(1);//Always 1, since these are target reports.
                    return true;
                case 3://Target Report Descriptor                                   1+ bytes
                    trackMessage.AddRange(GetTargetReportDescriptorBytes(track.ClassificationType));
                    return true;
                case 4://Time Of Day                                                3 bytes
                    trackMessage.AddRange(GetTimeOfDayBytes());
                    return true;
                case 5://Position in WGS-84 co-ordinates (geographic)               8 bytes
                    trackMessage.AddRange(GetPositionWgsBytes(track.GeoCoordinates.GetLatitudeInDegrees(), track.GeoCoordinates.GetLongitudeInDegrees()));
                    return true;
                case 6://Position in polar co-ordinates (range bearing)             4 bytes
                    trackMessage.AddRange(GetPositionPolarBytes(track.Position));
                    return true;
                case 7://Calculated Track Position (Cartesian Coordinates)          4 bytes
                    trackMessage.AddRange(GetPositionCartesianBytes(track.Position));
                    return true;
                case 8://Calculated Track velocity in (polar/speed) form            4 bytes
                    trackMessage.AddRange(GetTrackVelocityPolarBytes(track.SpeedMps, track.DirectionRad));
                    return true;
                case 9://Calculated Track velocity in [x,y] vector form             4 bytes
                    trackMessage.AddRange(GetTrackVelocityVectorBytes(track.SpeedMps, track.DirectionRad));
                    return true;
                case 10://Track Number                                              2 bytes
                    trackMessage.AddRange(GetTrackNumberBytes(track.TrackId));
                    return true;
                case 11://Track Status <CNF/TRE> CST MAH TRE GHO SUP FRE             1+ bytes
                    trackMessage.AddRange(GetTrackStatusBytes(track.IsCoasting, track.Status, track.Coasts));
                    return true;
                case 14://Target Identification                                      7 bytes
                    trackMessage.AddRange(GetTargetIdentificationBytes(track.TrackId));
                    return true;
                case 24://Amplitude of Primary Plot                                  1 byte
                    trackMessage.AddRange(GetAmplitudeBytes(track.AdjustedStrength));
                    return true;
                default:
                    return false;
            }
        }
        //In Polar coordinates we are describing a position as Range, Bearing and that's it.
        //In Cartesian Coordinates we are describing a position as Longitudinal and Lateral
        internal static IEnumerable<byte> GetPositionPolarBytes(Vector3 position)
        {
            ushort range; //16 bit range
            // Range is the straight distance from the origin in the position's units, held in 16
            // bits and saturated at 65535.
            if (position.DistanceTo(new Vector3 { X = 0, Y = 0, Z = 0 }) <= 65535)
            {
                range = (ushort)position.DistanceTo(new Vector3 { X = 0, Y = 0, Z = 0 });
            }
            else { range = 65535; }



            // One lsb is 360/65536 degrees, so 90 degrees gives 16384; a result of 360 or more
            // would not fit the ushort cast.
            var azimuth = (ushort)(new Vector3 { X = 0, Y = 0, Z = 0 }.AngleTo(position) / (360 / Math.Pow(2, 16)));

            return new List<byte>
            {
                (byte)((range >> 8) & 0xFF), (byte)(range & 0xFF),
                (byte)((azimuth >> 8) & 0xFF), (byte)(azimuth & 0xFF)
            };
        }

        internal static IEnumerable<byte> GetPositionCartesianBytes(Vector3 position)
        {
            //X always expected between -32768 and 32767
            short longitudinal;
            // Values are clamped to the signed 16 bit range before the cast, so out of range
            // positions saturate rather than wrap.
            if (position.X <= 32767 && position.X >= -32768)
            {
                longitudinal = (short)(position.X);
            }
            else
            {
                if (position.X > 32767)
                {
                    longitudinal = 32767;
                }
                else
                {
                    longitudinal = -32768;
                }
            }
            
            //Y always expected between -32768 and 32767
            short lateral;
            if (position.Y <= 32767 && position.Y >= -32768)
            {
                lateral = (short)(position.Y);
            }
            else
            {
                if (position.Y > 32767)
                {
                    lateral = 32767;
                }
                else
                {
                    lateral = -32768;
                }
            }

            
            return new List<byte>
            {
                (byte)((longitudinal >> 8) & 0xFF), (byte)(longitudinal & 0xFF),
                (byte)((lateral >> 8) & 0xFF), (byte)(lateral & 0xFF)
            };
        }

        internal static IEnumerable<byte> GetTrackVelocityPolarBytes(double speed, double direction)
        {
            // A negative speed is made positive with the heading turned round by pi.
            while (speed < 0)
            {
                speed *= -1;
                direction += Math.PI;
            }

            // Brings the heading into 0 to 2pi so the 16 bit heading cannot go negative.
            while (direction < 0)
            {
               direction += (2 * Math.PI);
            }

            direction %= (2 * Math.PI);


            ushort ground;

            // Speed is in metres per second divided by 1852, then scaled by 2^14; the result
            // saturates at 65535.
            if (((speed / 1852.0) * Math.Pow(2.0, 14.0)) > 65535)
            {
                ground = 65535;
            }
            else
            {
                ground = (ushort)((speed / 1852.0) * Math.Pow(2.0, 14.0));
            }

            //360/(2^16) deg per lsb
            var heading = (ushort)((direction / (2 * Math.PI)) * Math.Pow(2.0, 16.0));

            return new List<byte>
            {
                (byte)((ground >> 8) & 0xFF), (byte)(ground & 0xFF),
                (byte)((heading >> 8) & 0xFF), (byte)(heading & 0xFF)
            };
        }

        /// <summary>
        /// First byte has the extension bit set only when an IFF mode byte follows; unlisted
        /// classifications send no second byte.
        /// </summary>
        internal static IEnumerable<byte> GetTargetReportDescriptorBytes(ClassificationTypes classification)
        {
            //Strictly speaking 0 is just as good to mean unknown, or not supplied
            byte iffMode = 0;

            switch (classification)
                {
                    case ClassificationTypes.FriendlyAir: iffMode = 4; 
                        break;
                    case ClassificationTypes.Foe: iffMode = 2;
                        break;
                }

            var descriptor = new List<byte>
            { Cat10Utilities.BitsToByte(new List<bool> { true, true, true, false, false, false, false, (iffMode > 0) }) };
            if (iffMode > 0) { descriptor.Add(iffMode); }

            return descriptor;
        }

        internal static IEnumerable<byte> GetPositionWgsBytes(double latitude, double longitude)
        {
            // Out-of-range coordinates throw, which aborts the whole message build.
            if ((latitude > 90) || (latitude < -90) || (longitude > 180) || (longitude < -180))
            {
                throw new Exception("Latitude or longitude is out of this world.");
            }
            //180/2^31 angular resolution and two's complement bits
            var latr = (int)(latitude * Math.Pow(2, 29) / 45);
            // One lsb is 180/2^31 degrees, i.e. 45/2^29; 45 degrees gives 2^29.
            var lonr = (int)(longitude * Math.Pow(2, 29) / 45);

            return new List<byte>{
                 (byte)((latr >> 24) & 0xFF), (byte)((latr >> 16) & 0xFF), (byte)((latr >> 8) & 0xFF), (byte)(latr & 0xFF),
                 (byte)((lonr >> 24) & 0xFF), (byte)((lonr >> 16) & 0xFF), (byte)((lonr >> 8) & 0xFF), (byte)(lonr & 0xFF) };
        }

        internal static IEnumerable<byte> GetTrackVelocityVectorBytes(double speed, double direction)
        {
            const double maxBitspeed = 8192; //(13bits)
            const double lsbConversion = 4; //(0.25m/s per lsb)

            // Speed is capped before the x and y split; each component is sin or cos of the
            // heading times speed, at 4 lsb per m/s.
            if (speed > maxBitspeed) { speed = maxBitspeed; }

            var x = (short)(lsbConversion * Math.Sin(direction) * speed);
            var y = (short)(lsbConversion * Math.Cos(direction) * speed);

            return new List<byte>{
                (byte)((x >> 8) & 0xFF), (byte)(x & 0xFF),
                (byte)((y >> 8) & 0xFF), (byte)(y & 0xFF)
            };
        }

        private static IEnumerable<byte> GetTrackNumberBytes(int trackNum)
        {
            // Track numbers are taken modulo 4096 to fit 12 bits; distinct ids can therefore share
            // a number, and a negative id stays negative.
            trackNum %= 4096;

            return new List<byte>{
                (byte)((trackNum >> 8) & 0xFF), (byte)(trackNum & 0xFF)
            };
        }

        internal static IEnumerable<byte> GetTrackStatusBytes(bool coasting, TrackStatus status, int coasts)
        {//see CAT010 1.1 P40/91
            // Coasting bits are raised together; when cohTerminated is set the extension bit is
            // true so a second byte follows.
            var cohTerminated = coasts > 1 || !coasting && coasts > 0;
            var terminationCondition = status == TrackStatus.New || status == TrackStatus.Deleted || status == TrackStatus.Dead;


            var statusBytes = new List<byte>
            {
                Cat10Utilities.BitsToByte(new List<bool>
                {false, terminationCondition, coasting, coasting, false, false, false, cohTerminated})
            };

            if (cohTerminated)
            {
                statusBytes.Add(Cat10Utilities.BitsToByte(new List<bool> { false, false, true, true, false, false, false, false }));
            }
            return statusBytes;
        }

        /// <summary>
        /// Only the last 8 decimal digits of the track id are sent, 6 bits each, padded with zeros
        /// to 48 bits.
        /// </summary>
        internal static IEnumerable<byte> GetTargetIdentificationBytes(int trackNum)
        {
            //IE. Track number 3255495 ->
            var trackNumText = trackNum.ToString(); //3255495

            //As we can only send 8 characters of track number, only deal with the least significant characters the target has
            if (trackNumText.Length > 8) { trackNumText = trackNumText.Substring(trackNumText.Length - 8, 8); }

            //Since we can't send ascii characters, we need 6 bit encode them so they are 6 bit readable
            var bits = new List<bool>();
            foreach (var ch in trackNumText.ToCharArray())
            {
                bits.AddRange(Cat10Utilities.Icao6BitEncoder(ch));
            }
            //Pad the encoded characters to 48 bits
            while (bits.Count < 48) { bits.Add(false); }


            //First byte carries the STI bits, followed by 6 bytes holding the 48 character bits.
            return new List<byte>
            { Cat10Utilities.BitsToByte(new List<bool>{false, true, false, false, false, false, false, false}), //STI = 1 (track number)
                Cat10Utilities.BitsToByte(bits.GetRange(0, 8)), Cat10Utilities.BitsToByte(bits.GetRange(8, 8)), //24 (3*8) bits TCN (this is the characters)
                Cat10Utilities.BitsToByte(bits.GetRange(16, 8)), Cat10Utilities.BitsToByte(bits.GetRange(24, 8)), 
                Cat10Utilities.BitsToByte(bits.GetRange(32, 8)), Cat10Utilities.BitsToByte(bits.GetRange(40, 8)) }; //24 (3*8) bits TCN
        }

        internal static IEnumerable<byte> GetAmplitudeBytes(uint signalStrength)
        {
            // Strength saturates at 255 so the single byte conversion cannot overflow.
            if (signalStrength > 255){ signalStrength = 255;}

            return new List<byte>{
                Convert.ToByte(signalStrength)
            };
        }



        //================================================================================STATUS
        public List<byte> BuildStatusMessage()
        {
            // The status message carries FRNs 1, 2, 4 and 20, so its FSPEC is three bytes.
            List<byte> message = GetCat10Header();
            List<byte> status = new List<byte>();
            List<bool> frn = new List<bool>();


            //There is a total of 20 FRNs, build each block if they aren't 0.
            for (var i = 1; i <= 20; i++)
            {
                frn.Add(StatusBlockBuilder(i, ref status));
            }

            //Properly construct both fspec and processed track information:
            //         fspec +(20 blocks)
            message.AddRange(GetFSpecBytes(frn));
            message.AddRange(status);


            //Update header and return message...
            //HEADER    New message data length
            message[1] = Convert.ToByte(Math.DivRem(message.Count, 256, out var remainder));
            message[2] = Convert.ToByte(remainder);
            return message;
        }

        private bool StatusBlockBuilder(int i, ref List<byte> statusMessage)
        {
            switch (i)
            {
                case 1://Data Source Identification                                 2 bytes
                    statusMessage.AddRange(GetDataSourceIdentifierBytes());
                    return true;
                case 2://Message Type 3 (periodic status see 5.1.2.1.4 for other types)  1 byte
                    statusMessage.Add(3);
                    return true;
                case 4://Time Of Day                                                3 bytes
                    statusMessage.AddRange(GetTimeOfDayBytes());
                    return true;
                case 20://System Status (NOGO, OVERLOAD STATE, TSV, DIV, TIME) 1 byte
                    statusMessage.AddRange(GetSystemStatusBytes());
                    return true;
                default:
                    return false;
            }
        }

        private IEnumerable<byte> GetSystemStatusBytes()
        {
            // Zero is sent only when the host is a CAT10 plugin whose server reports the
            // connection; otherwise 128 sets the top bit.
            if (_hostPlugin is CAT10 plugin && plugin.CanaryPluginServer.IsPiccadillyConnected)
            {
                return new List<byte> { 0 };
            }

            return new List<byte> { 128 };
        }


        //================================================================COMMON
        private static List<byte> GetCat10Header()
        {
            return new List<byte> { 10, 0, 0 };
        }

        //=========================================================FIELD/s
        internal IEnumerable<byte> GetDataSourceIdentifierBytes()
        {
            // The SIC must fit one byte; the SAC byte is always zero.
            if (_hostPlugin.Config.SystemIdentificationCode > 255 || _hostPlugin.Config.SystemIdentificationCode < 0)
            {
                throw new Exception("Config SIC value out of range. Should be 0 -> 255");
            }

            return new List<byte>
            {
                0, Convert.ToByte(_hostPlugin.Config.SystemIdentificationCode)
            };
        }

        /// <summary>
        /// Seven FRN flags per FSPEC byte with the last bit as extension, set only when more flags
        /// follow; at most four bytes, so FRNs past 28 are dropped. The list passed in is padded in
        /// place.
        /// </summary>
        internal static IEnumerable<byte> GetFSpecBytes(List<bool> frns)
        {
            if (frns.Count == 0)
            {
                throw new Exception("FSPEC generation failed - message has no content?");
            }
            var fspec = new List<byte>();
            for (var i = 0; i < 4; i++)
            {
                if (frns.Count <= i * 7)
                {
                    continue;
                }

                while (frns.Count < ((i + 1) * 7))
                {
                    frns.Add(false);
                }

                var frn = frns.GetRange(i * 7, 7);
                frn.Add((frns.Count > ((i + 1) * 7)));

                fspec.Add(Cat10Utilities.BitsToByte(frn));
            }
            return fspec;
        }

        /// <summary>
        /// Time of day in 1/128 s since UTC midnight, kept to its low 24 bits.
        /// </summary>
        private static IEnumerable<byte> GetTimeOfDayBytes()
        {
            //Time since last midnight in UTC (GMT)
            var curTime = DateTime.UtcNow.TimeOfDay;

            //Seconds since last midnight * 128 (L.S.B = 1/128s)
            var encodedTime = (UInt32)(curTime.TotalSeconds * 128);


            return new List<byte>
            {
                (byte)((encodedTime >> 16) & 0xFF), (byte)((encodedTime >> 8) & 0xFF), (byte)(encodedTime & 0xFF),
            };
        }
    }
}
