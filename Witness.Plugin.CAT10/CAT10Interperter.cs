/*
 * Decodes CAT-10 surveillance byte messages into TrackBase objects, sending status text and
 * diagnostics to the host plugin's log. AttemptToReadCat10 checks the category byte and the length
 * header, then calls TryReadNextChunk once per record. Each record's FSPEC bitmap is turned into a
 * list of field numbers by GetFSpecValues, and each field is handed to a reader that advances a
 * shared readIndex. Track numbers are mapped to stable Guids through TrackGuidDictionary. Entries
 * are added when a new positioned track appears, refreshed on lookup, removed when a track is
 * reported free, and purged by CleanTrackGuidRegister once their expiry period passes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Witness.Framework.Common.Galvaza;
using Witness.Framework.Core;
using Witness.Framework.Core.Common;
using Witness.Framework.Core.Utility;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;

namespace Witness.Plugin.CAT10
{
  public class CAT10Interperter
  {
    /// <summary>
    /// Format strings whose placeholders take the sac, the sic and then either the status text or
    /// the track number.
    /// </summary>
    public const String StatusReceived =
      "CAT-10 status received from: {0},{1} status: {2}";
    public const String TrackReceived =
      "CAT-10 track received from: {0},{1} Track: {2}";

    internal const String OwnReceived =
      "CAT-10 message with same id detected. Ignoring as own.";
    internal const String MessageLengthMismatch =
      "CAT-10 message reported length does not match actual message length";
    internal const String TrackContainsStatus =
      "CAT-10 tracks message incorrectly contains a status segment.";
    /// <summary>
    /// Each status fragment starts with a space so that ReadStatus can join several of them end to
    /// end.
    /// </summary>
    internal const String StatusAllGreen = " All Green.";
    internal const String StatusTargetFail = " Test target fail.";
    internal const String StatusDiversityDegraded = " Diversity degraded.";
    internal const String StatusInvalidTime = " Invalid time source.";
    internal const String StatusOverloaded = " Overloaded.";
    internal const String StatusSystemDegraded = " System degraded.";
    internal const String StatusNoGo = " No Go.";

    private const String ParsingError = "CAT-10 chunk parsing stopping on Error: {0}";
    private const String TrackNumException = "Insufficient TrackNum segment size";

    internal const String FspecException = "FSPEC read error.";
    private const String CartesianVelocityException = "Insufficient cartesian velocity segment size";
    private const String PolarVelocityException = "Insufficient polar velocity segment size";
    private const String CartesianCoordinateException = "Insufficient catersian coordinate segment size";

    internal const String DiscardNoPos = "Discarding CAT-10 track message with no position.";
    internal const String IgnoreTest = "Ignoring CAT-10 provisional or test message.";

    private readonly ICAT10HostPlugin _hostPlugin;

    /// <summary>
    /// Maps an int key built from sac, sic and track number to the register holding the Guid issued
    /// for that track.
    /// </summary>
    internal readonly ConcurrentDictionary<int, TrackGuidRegister> TrackGuidDictionary;

    public CAT10Interperter(ICAT10HostPlugin cat10Plugin)
    {
      _hostPlugin = cat10Plugin;
      TrackGuidDictionary = new ConcurrentDictionary<int, TrackGuidRegister>();
    }

    public void CleanTrackGuidRegister()
    {
      // An entry expires once CreatedTime plus ExpiryPeriod milliseconds lies in the past. For
      // example, an entry created at 12:00:00 with ExpiryPeriod 5000 is removed by the first call
      // after 12:00:05. ReadTrackNumToId refreshes CreatedTime on every lookup, so the expiry
      // counts from the last sighting. Keys are copied to a list before any removal.
      var itemsToRemove = TrackGuidDictionary.Where(x => x.Value.CreatedTime.AddMilliseconds(x.Value.ExpiryPeriod) < DateTime.UtcNow)
        .Select(x => x.Key)
        .ToList();

      foreach (var item in itemsToRemove)
      {
        TrackGuidRegister trash;
        // TryRemove simply returns false if the entry has already gone.
        TrackGuidDictionary.TryRemove(item, out trash);
      }
    }

    /// <summary>
    /// Returns false only when the category byte is not 10. Every other message returns true, even
    /// if a record fails to parse, and tracks then holds whatever was decoded before the failure.
    /// </summary>
    public bool AttemptToReadCat10(Byte[] messageBytes, out List<TrackBase> tracks)
    {
      tracks = new List<TrackBase>();
      if (messageBytes[0] != 10)
      {
        return false;
      }
      // Bytes 1 and 2 hold a big-endian length, so 0x00, 0x2A gives 42. A mismatch is only logged,
      // and parsing runs over the real array length.
      var msgLen = messageBytes[1] * 256 + messageBytes[2];
      if (msgLen != messageBytes.Length)
      {
        _hostPlugin.ReportLogMessage(MessageLengthMismatch, LogLevel.Warning);
      }
      // Records begin after the three-byte category and length header.
      var readIndex = 3;
      var readError = false;

      // Each pass consumes one record, and the loop stops at the end of the array or at the first
      // record that throws.
      while (readIndex <= messageBytes.Length - 1 && !readError)
      {
        readError = !TryReadNextChunk(messageBytes, ref tracks, ref readIndex);
      }

      return true;
    }

    /// <summary>
    /// Reads one record starting at readIndex and leaves readIndex just past it. Any exception is
    /// logged and turned into false, which ends the caller's loop. Records that are ignored or
    /// logged still return true.
    /// </summary>
    private bool TryReadNextChunk(Byte[] messageBytes, ref List<TrackBase> tracks, ref int readIndex)
    {
      try
      {
        var fspec = GetFSpecValues(messageBytes, ref readIndex);
        // Guid.Empty marks a track whose identity is not yet known; it is filled in from the
        // register or with a new Guid later.
        var track = new TrackBase { UniqueId = Guid.Empty, SourceType = TrackSourceType.External, Threat = new ThreatBase() };
        bool isTrack = false;
        // 0 means a normal record, 1 means our own system's record (sac 0 and the configured sic),
        // and 2 means a test or provisional record.
        int ownMessage = 0;
        bool positionSet = false;
        bool velocitySet = false;

        byte sac = 0;
        byte sic = 0;
        // -1 means the record had no track-number field, and registry updates below require a
        // value of 0 or more.
        short trackNum = -1;

        String status = "";


        // Field numbers arrive in ascending order, matching the order on the wire. Every case must
        // consume exactly its field's bytes, or all later fields are read from the wrong offset.
        foreach (var spec in fspec)
        {
          switch (spec)
          {
            case 1:
              sac = messageBytes[readIndex++];
              sic = messageBytes[readIndex++];
              if (sac == 0 && sic == _hostPlugin.Config.SystemIdentificationCode)
              {
                ownMessage = 1;
              }
              break;
            case 2:
              isTrack = ReadMessageType(messageBytes, ref readIndex);
              break;
            case 3:
              if (ownMessage == 0)
              {
                // ReadFirstEnd at readIndex serves as the descriptor's byte length, both for the
                // slice passed in and for the advance below. The descriptor is skipped for own
                // messages so that ownMessage stays 1.
                ownMessage = ReadReportDescriptor(messageBytes.SubArray(readIndex, messageBytes.ReadFirstEnd(readIndex)), ref track);
              }
              readIndex += messageBytes.ReadFirstEnd(readIndex);
              break;
            case 4:
              // A fresh GalvazaClock supplies the current UTC date to which the time of day is
              // added.
              track.RecordedTime = ReadTimeStamp(messageBytes, ref readIndex, new GalvazaClock());
              break;
            case 5:
              ReadAndSetWgsPosition(messageBytes, ref track, ref readIndex);
              positionSet = true;
              break;
            case 6:
              // A WGS position from field 5 wins over this one, but the 4 bytes are consumed
              // either way.
              if (!positionSet)
              {
                ReadAndSetPolarPosition(messageBytes.SubArray(readIndex, 4), sac, sic,
                  ref track);
                positionSet = true;
              }
              readIndex += 4;
              break;
            case 7:
              if (!positionSet)
              {
                // Used only when neither field 5 nor field 6 gave a position; the 4 bytes are
                // always skipped.
                ReadAndSetCartesianPosition(messageBytes.SubArray(readIndex, 4), sac, sic,
                  ref track);
                positionSet = true;
              }
              readIndex += 4;
              break;
            case 8:
              ReadAndSetPolarVelocity(messageBytes, ref track, ref readIndex);
              velocitySet = true;
              break;
            case 9:
              // The polar velocity from field 8 takes precedence, and the 4 bytes are consumed
              // regardless.
              if (!velocitySet)
              {
                ReadAndSetCartesianVelocity(messageBytes.SubArray(readIndex, 4), ref track);
                velocitySet = true;
              }
              readIndex += 4;
              break;
            case 10:
              // Returns the registered Guid, or Guid.Empty if this sac, sic and track number have
              // not been seen or have expired.
              track.UniqueId = ReadTrackNumToId(messageBytes, sic, sac, out trackNum, ref readIndex);
              break;
            case 11:
              // ReadTrackStatus does not move readIndex, so the variable-length advance happens
              // here.
              ReadTrackStatus(messageBytes, readIndex, ref track);
              readIndex += messageBytes.ReadFirstEnd(readIndex);
              break;
            case 12:
              // Fields that are read over without being decoded are skipped by their fixed byte
              // length.
              readIndex += 2;
              break;
            case 13:
              readIndex += 3;
              break;
            case 14:
              track.Tag = ReadTrackIdentification(messageBytes, ref readIndex);
              break;
            case 15:
              // A count byte followed by that many 8-byte items, so a count of 2 skips 17 bytes.
              readIndex += 1 + messageBytes[readIndex] * 8;
              break;
            case 16:
              // The mere presence of this field classifies the track as Ground.
              track.ClassificationType = ClassificationTypes.Ground;
              track.ClassificationProbability = 1;
              readIndex += 1;
              break;
            case 17:
              readIndex += 2;
              break;
            case 18:
              readIndex += 2;
              break;
            case 19:
              readIndex += messageBytes.ReadFirstEnd(readIndex);
              break;
            case 20:
              status = ReadStatus(messageBytes[readIndex], isTrack, ref readIndex);
              break;
            case 21:
              readIndex += 1;
              break;
            case 22:
              readIndex += 4;
              break;
            case 23:
              // A count byte followed by 2-byte items, so a count of 3 skips 7 bytes.
              readIndex += 1 + messageBytes[readIndex] * 2;
              break;
            case 24:
              track.Strength = messageBytes[readIndex];
              readIndex += 1;
              break;
            case 25:
              readIndex += 2;
              break;
            case 26:
            // Variable-length fields are skipped using ReadFirstEnd.
            case 27:
            case 28:
              readIndex += messageBytes.ReadFirstEnd(readIndex);
              break;
          }
        }

        // Only target reports that are neither own nor test, and that carry a position, are
        // returned as tracks.
        if (isTrack && ownMessage == 0)
        {
          if (positionSet)
          {
            if (track.UniqueId == Guid.Empty)
            {
              track.UniqueId = Guid.NewGuid();
              // A new Guid is registered only when a track number was read and the track is not
              // free, so that later records for the same number reuse it.
              if (trackNum >= 0 && track.Status != TrackStatus.Free)
              {
                var registry = new TrackGuidRegister
                {
                    Sic = sic, Sac = sac, CreatedTime = DateTime.UtcNow,
                    UniqueId = track.UniqueId, TrackNum = trackNum, ExpiryPeriod = track.ExpiryPeriod
                };
                TrackGuidDictionary[registry.KeysHash] = registry;
              }
            }
            else if (track.Status == TrackStatus.Free && trackNum >= 0)
            {
              // A free track with a known Guid has its mapping dropped. A register holding only
              // the key fields is enough to compute KeysHash, and the track is still returned this
              // one last time.
              var trash = new TrackGuidRegister { Sic = sic, Sac = sac, TrackNum = trackNum };
              TrackGuidDictionary.TryRemove(trash.KeysHash, out trash);
            }
            tracks.Add(track);
          }
        }
        // Exactly one log line per record, chosen in priority order: own, test, status message,
        // missing position, then track.
        if(ownMessage == 1)
        {
          _hostPlugin.ReportLogMessage(OwnReceived, LogLevel.Info);
        }
        else if (ownMessage == 2)
        {
          _hostPlugin.ReportLogMessage(IgnoreTest, LogLevel.Info);
        }
        else if (!isTrack)
        {
          _hostPlugin.ReportLogMessage(String.Format(StatusReceived, sac, sic, status), LogLevel.Info);
        }
        else if (!positionSet)
        {
          _hostPlugin.ReportLogMessage(DiscardNoPos, LogLevel.Error);
        }
        else
        {
          _hostPlugin.ReportLogMessage(String.Format(TrackReceived, sac, sic, trackNum), LogLevel.Info);
        }
      }
      catch (Exception err)
      {
        // Only the exception message is kept, and at Debug level.
        _hostPlugin.ReportLogMessage(String.Format(ParsingError, err.Message), LogLevel.Debug);
        return false;
      }
      return true;
    }

    /// <summary>
    /// A type byte of 1 means a target report; any other value is treated as a status message.
    /// </summary>
    private static bool ReadMessageType(Byte[] messageBytes, ref int readIndex)
    {

      var isTargetReport = messageBytes[readIndex] == 1;
      readIndex += 1;
      return isTargetReport;
    }

    /// <summary>
    /// Three big-endian bytes count 1/128 s since midnight, so 0x00, 0x00, 0x80 is 128, giving 1 s
    /// after midnight.
    /// </summary>
    internal static DateTime ReadTimeStamp(Byte[] messageBytes, ref int readIndex, IClock clock)
    {
      if (messageBytes.Length < readIndex + 3)
      {
        throw new Exception("Insufficient Time segment size");
      }
      uint time = (uint)messageBytes[readIndex] << 16 | (uint)messageBytes[readIndex + 1] << 8 | messageBytes[readIndex + 2];
      var timeAfterMidnight = TimeSpan.FromSeconds(time / 128.0);
      // The 24-bit maximum of about 131072 s exceeds one day, so larger values are rejected;
      // exactly 24 hours is still accepted.
      if (timeAfterMidnight > TimeSpan.FromDays(1))
      {
        throw new Exception("Time of day should be within 24 hours");
      }

      var dateTime = clock.UtcNow.Date.Add(timeAfterMidnight);
      // A 23:xx stamp read while the clock is already in hour 0 belongs to the previous day. For
      // example, 23:59:59 received at 00:00:02 is dated yesterday.
      if (dateTime.Hour >= 23)
      {
        if (clock.UtcNow.Hour == 0)
        {
          dateTime = dateTime.AddDays(-1);
        }
      }

      readIndex += 3;
      return dateTime;
    }

    internal static void ReadAndSetWgsPosition(Byte[] messageBytes, ref TrackBase track, ref int readIndex)
    {
      if (messageBytes.Length < readIndex + 8)
      {
        throw new Exception("Insufficient WGS coordinate segment size");
      }
      // The first byte shifted into an int keeps its top bit as the sign, so southern latitudes
      // and western longitudes come out negative. For example, 0x40000000 scales by 180/2^31 to 90
      // degrees.
      Int32 encodedLatitude = (messageBytes[readIndex] << 24) |
                      (messageBytes[readIndex + 1] << 16) |
                      (messageBytes[readIndex + 2] << 8) |
                      messageBytes[readIndex + 3];
      double latitude = encodedLatitude / Math.Pow(2, 31) * 180;
      Int32 encodedLongitude = (messageBytes[readIndex + 4] << 24) |
                               (messageBytes[readIndex + 5] << 16) |
                               (messageBytes[readIndex + 6] << 8) |
                               messageBytes[readIndex + 7];
      double longitude = encodedLongitude / Math.Pow(2, 31) * 180;
      // Polar range and azimuth are cleared because this position is absolute rather than relative
      // to a sensor.
      track.AzimuthDegrees = 0;
      track.RangeMetres = 0;
      track.Position = GeoUtility.FromLatLong(latitude, longitude, FrameworkGlobals.Origin);
      // GeoCoordinates hold radians, unlike the degree values passed to GeoUtility.
      track.GeoCoordinates = new Coordinates { Latitude = latitude / 180 * Math.PI, Longitude = longitude / 180 * Math.PI };
      readIndex += 8;
    }

    /// <summary>
    /// Skips the segment's first byte, collects the next 48 bits most significant first, decodes
    /// eight 6-bit characters, and trims trailing spaces.
    /// </summary>
    internal static String ReadTrackIdentification(Byte[] messageBytes, ref int readIndex)
    {
      if (messageBytes.Length < readIndex + 7)
      {
        throw new Exception("Identification segment too short");
      }
      readIndex += 1;
      //6 bit grid
      //8 characters in total, space my substitution
      List<bool> bitList = new List<bool>();
      for (int wordsRead = 1; wordsRead < 7; wordsRead++) // 48 bits in a 7 byte segment - 1 byte used for padding
      {
        for (int bit = 0; bit < 8; bit++)
        {
          bitList.Add((messageBytes[readIndex] >> (7 - bit) & 1) == 1);
        }
        readIndex += 1;
      }
      String id = "";
      for (int item = 0; item < 8; item++)
      {
        id += Cat10Utilities.Icao6BitDecoder(bitList.GetRange(item * 6, 6));
      }
      id = id.TrimEnd(' ');
      return id;
    }

    /// <summary>
    /// Gets a 4-byte slice. The unsigned 16-bit range is used directly as metres, and the azimuth
    /// is scaled by 360/2^16, so 0x4000 gives 90 degrees. Both, with the sensor origin, go to
    /// SetGlobalPosition.
    /// </summary>
    internal void ReadAndSetPolarPosition(Byte[] messageBytes, int sac, int sic,
      ref TrackBase track)
    {
      if (messageBytes.Length < 4)
      {
        throw new Exception("Insufficient polar coordinate segment size");
      }

      Vector3 origin = new Vector3();
      if (_hostPlugin.Config != null && _hostPlugin.Config.CAT10SourcePositions != null)
      {
        // When several configured sources match, the last one sets the origin; with none, the
        // origin stays at (0,0).
        foreach (var sourceItem in _hostPlugin.Config.CAT10SourcePositions.Where(sourceItem => sourceItem.Sac == sac && sourceItem.Sic == sic))
        {
          origin.X = sourceItem.X;
          origin.Y = sourceItem.Y;
        }
      }

      var encodedRange = (UInt16)(messageBytes[0] << 8 | messageBytes[1]);
      var encodedAzimuth = (messageBytes[2] << 8 | messageBytes[3]);
      var azimuthDegrees = (encodedAzimuth / Math.Pow(2, 16)) * 360;
      track.AzimuthDegrees = azimuthDegrees;
      track.RangeMetres = encodedRange;
      track.SetGlobalPosition(origin, 0, FrameworkGlobals.Origin);
    }

    internal void ReadAndSetCartesianPosition(Byte[] messageBytes, int sac, int sic,
      ref TrackBase track)
    {
      if (messageBytes.Length < 4)
      {
        throw new Exception(CartesianCoordinateException);
      }
      Vector3 origin = new Vector3();
      if (_hostPlugin.Config != null && _hostPlugin.Config.CAT10SourcePositions != null)
      {
        foreach (var sourceItem in _hostPlugin.Config.CAT10SourcePositions.Where(sourceItem => sourceItem.Sac == sac && sourceItem.Sic == sic))
        {
          origin.X = sourceItem.X;
          origin.Y = sourceItem.Y;
        }
      }
      // Signed 16-bit offsets, where bytes FF,FF give -1, added to the configured source origin.
      var xCoordinate = (Int16)(messageBytes[0] << 8 | messageBytes[1]);
      var yCoordinate = (Int16)(messageBytes[2] << 8 | messageBytes[3]);
      origin.X += xCoordinate;
      origin.Y += yCoordinate;
      track.AzimuthDegrees = 0;
      track.RangeMetres = 0;
      track.SetGlobalPosition(origin, 0, FrameworkGlobals.Origin);
    }

    internal static void ReadAndSetPolarVelocity(Byte[] messageBytes, ref TrackBase track, ref int readIndex)
    {
      if (messageBytes.Length < readIndex + 4)
      {
        throw new Exception(PolarVelocityException);
      }
      var encodedGroundSpeed = (UInt16)(messageBytes[readIndex] << 8 | messageBytes[readIndex + 1]);
      var encodedHeading =
        (UInt16)(messageBytes[readIndex + 2] << 8 | messageBytes[readIndex + 3]);
      // Speed uses 2^-14 nautical miles per second per unit times 1852 metres, e.g. 16384 gives
      // 1852 m/s.
      track.SpeedMps = encodedGroundSpeed / Math.Pow(2, 14) * 1852;
      // The heading is a fraction of a full turn over 2^16, so 0x8000 gives π radians or 180
      // degrees.
      track.DirectionRad = encodedHeading / Math.Pow(2, 16) * Math.PI * 2;
      track.DirectionDegrees = encodedHeading / Math.Pow(2, 16) * 360;
      readIndex += 4;
    }

    /// <summary>
    /// Gets a 4-byte slice of signed x and y components, each counted in quarter units. Speed is
    /// the magnitude of the vector. Direction is π/2 − atan2(y, x), wrapped into [0, 2π), which
    /// measures clockwise from +Y. For example, x=4, y=0 gives speed 1 at 90 degrees, and x=-4, y=0
    /// gives 270 degrees.
    /// </summary>
    internal static void ReadAndSetCartesianVelocity(Byte[] messageBytes, ref TrackBase track)
    {
      if (messageBytes.Length < 4)
      {
        throw new Exception(CartesianVelocityException);
      }
      var encodedXVelocity = (Int16)(messageBytes[0] << 8 | messageBytes[1]);
      var encodedYVelocity = (Int16)(messageBytes[2] << 8 | messageBytes[3]);
      track.SpeedMps = Math.Sqrt(Math.Pow(encodedXVelocity / 4.0f, 2) + Math.Pow(encodedYVelocity / 4.0f, 2));
      track.DirectionRad = (Math.PI / 2) - Math.Atan2(encodedYVelocity, encodedXVelocity);
      if (track.DirectionRad < 0)
      {
        track.DirectionRad += Math.PI * 2;
      }
      track.DirectionDegrees = (track.DirectionRad / Math.PI) * 180;
    }

    internal Guid ReadTrackNumToId(Byte[] messageBytes, byte sic, byte sac,
      out short trackNum, ref int readIndex)
    {
      if (messageBytes.Length < readIndex + 2)
      {
        throw new Exception(TrackNumException);
      }
      // Read as a short, so track numbers with the top bit set become negative and are never
      // registered.
      trackNum = (short)(messageBytes[readIndex] << 8 | messageBytes[readIndex + 1]);
      readIndex += 2;
      TrackGuidRegister registered;
      // The lookup key is sac, sic and track number packed into one int; an int's GetHashCode is
      // its own value.
      if (!TrackGuidDictionary.TryGetValue((sac << 24 | sic << 16 | trackNum).GetHashCode(),
        out registered))
      {
        return Guid.Empty;
      }
      // A hit refreshes CreatedTime, which keeps active tracks from being purged by
      // CleanTrackGuidRegister.
      registered.CreatedTime = DateTime.UtcNow;
      return registered.UniqueId;
    }

    /// <summary>
    /// Returns 2 when bit 0x80 or 0x40 of the second byte is set, and 0 otherwise. A descriptor
    /// shorter than two bytes always gives 0 and no classification. Fixed is tested before Ground.
    /// </summary>
    internal static int ReadReportDescriptor(Byte[] messageBytes, ref TrackBase track)
    {
      if (messageBytes.Length >= 2)
      {
        if ((messageBytes[1] & 0x80) == 0x80 || (messageBytes[1] & 0x40) == 0x40)
        {
          return 2; // Ignore test and provisional messages. 
        }
        if ((messageBytes[1] & 0x02) == 0x02)
        {
          track.ClassificationType = ClassificationTypes.Fixed;
          track.ClassificationProbability = 1;
        }
        else if ((messageBytes[1] & 0x04) == 0x04)
        {
          track.ClassificationType = ClassificationTypes.Ground;
          track.ClassificationProbability = 1;
        }
      }
      return 0;
    }

    internal static void ReadTrackStatus(Byte[] messageBytes, int readIndex, ref TrackBase track)
    {
      // Any bit in 0x30 marks the track as coasting, and bit 0x40 marks it Free; otherwise Status
      // is left unchanged.
      track.IsCoasting = (messageBytes[readIndex] & 0x30) != 0x00;

      if ((messageBytes[readIndex] & 0x40) == 0x40)
      {
        track.Status = TrackStatus.Free;
      }
    }

    
    /// <summary>
    /// Appends one fragment per set bit from 0x80 down to 0x04, so 0xA0 gives " No Go.
    /// Overloaded.". No set bits gives All Green, and the two lowest bits are ignored. A status
    /// field inside a track is logged but still decoded.
    /// </summary>
    internal String ReadStatus(byte messageByte, bool isTrack, ref int readIndex)
    {
      if (isTrack)
      {
        _hostPlugin.ReportLogMessage(TrackContainsStatus, LogLevel.Info);
      }
      String output = String.Empty;
      if ((messageByte & 0x80) == 0x80)
      {
        output += (StatusNoGo);
      }
      if ((messageByte & 0x40) == 0x40)
      {
        output += (StatusSystemDegraded);
      }
      if ((messageByte & 0x20) == 0x20)
      {
        output += (StatusOverloaded);
      }
      if ((messageByte & 0x10) == 0x10)
      {
        output += (StatusInvalidTime);
      }
      if ((messageByte & 0x08) == 0x08)
      {
        output += (StatusDiversityDegraded);
      }
      if ((messageByte & 0x04) == 0x04)
      {
        output += (StatusTargetFail);
      }
      if (output == String.Empty)
      {
        output = StatusAllGreen;
      }
      readIndex += 1;
      return output;
    }

    /// <summary>
    /// Each FSPEC byte flags seven fields from its most significant bit down, and the low bit says
    /// another byte follows. For example, 0xC1 then 0x80 yields fields 1, 2 and 8. A fifth byte,
    /// which would start at field 29, throws.
    /// </summary>
    private static IEnumerable<int> GetFSpecValues(Byte[] messageBytes, ref int readIndex)
    {
      var fspec = new List<int>();
      var baseValue = 1;
      var continuePrimary = true;
      while (continuePrimary)
      {
        if (baseValue > 22)
        {
          throw new Exception(FspecException);
        }
        for (var i = 0; i <= 6; i++)
        {
          if ((messageBytes[readIndex] & 1 << (7 - i)) == (1 << (7 - i)))
          {
            fspec.Add(baseValue + i);
          }
        }
        continuePrimary = (messageBytes[readIndex] & 0x01) == 0x01;
        readIndex++;
        baseValue += 7;
      }
      return fspec;
    }
  }
}
