// Stand-in for the ICD001 and ICD002 peers, the systems the ICD001Client and ICD002Client plug-ins
// talk to. As a TCP server on 127.0.0.1 it prints each message it receives and sends each line of
// its standard input as a message, an empty line as a heartbeat; for ICD001 it can instead send
// the same messages as UDP datagrams to a target. ICD001 uses the plug-in's ICDMessage framing;
// ICD002 frames each message as a 4-byte big-endian length then that many bytes of UTF-8 XML, with
// length 0 as a heartbeat.
//   IcdPeer icd001 tcp <port>
//   IcdPeer icd001 udp <host> <port>
//   IcdPeer icd002 <port>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Witness.Plugin.ICD001Interface;

namespace Witness.Stubs.IcdPeer
{
    internal static class Program
    {
        private static volatile bool _closing;

        private static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "icd001" && args[1] == "tcp")
            {
                Serve(int.Parse(args[2]), true);
            }
            else if (args.Length == 4 && args[0] == "icd001" && args[1] == "udp")
            {
                SendUdp(args[2], int.Parse(args[3]));
            }
            else if (args.Length == 2 && args[0] == "icd002")
            {
                Serve(int.Parse(args[1]), false);
            }
            else
            {
                Console.Error.WriteLine("usage: IcdPeer icd001 tcp <port> | icd001 udp <host> <port> | icd002 <port>");
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Serves one client: its messages are printed on a thread while standard input is sent to
        /// it. The end of standard input closes the connection; the client closing ends the program.
        /// </summary>
        private static void Serve(int port, bool icd001)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Print(string.Format("Listening on 127.0.0.1:{0} ({1})", port, icd001 ? "ICD001" : "ICD002"));
            var client = listener.AcceptTcpClient();
            listener.Stop();
            Print("Client connected.");
            var stream = client.GetStream();

            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Print(icd001 ? ReadIcd001(stream) : ReadIcd002(stream));
                    }
                }
                catch (Exception e)
                {
                    if (!_closing)
                    {
                        Print("Connection closed: " + e.Message);
                        Environment.Exit(0);
                    }
                }
            }) {IsBackground = true}.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var bytes = icd001 ? Icd001Bytes(line) : Icd002Bytes(line);
                stream.Write(bytes, 0, bytes.Length);
                Print(string.Format("Sent {0} ({1} bytes).", line.Length == 0 ? "heartbeat" : "message", bytes.Length));
            }
            Print("End of input: closing the connection.");
            _closing = true;
            client.Close();
        }

        private static void SendUdp(string host, int port)
        {
            using (var udp = new UdpClient())
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var bytes = Icd001Bytes(line);
                    udp.Send(bytes, bytes.Length, host, port);
                    Print(string.Format("Sent {0} datagram to {1}:{2} ({3} bytes).",
                                        line.Length == 0 ? "heartbeat" : "message", host, port, bytes.Length));
                }
            }
        }

        private static void Print(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
        }

        private static byte[] Icd001Bytes(string line)
        {
            var message = new ICDMessage(line);
            if (line.Length == 0)
            {
                message.MessageType = ICDMessage.MessageTypes.Heartbeat;
            }
            return message.TotalBytes();
        }

        private static byte[] Icd002Bytes(string line)
        {
            var body = Encoding.UTF8.GetBytes(line);
            var bytes = new byte[4 + body.Length];
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length)).CopyTo(bytes, 0);
            body.CopyTo(bytes, 4);
            return bytes;
        }

        private static string ReadIcd001(Stream stream)
        {
            var header = new ICDMessage(ReadExactly(stream, ICDMessage.HeaderLength));
            return string.Format("Received {0} ({1} bytes): {2}", header.MessageType, header.MessageLength,
                                 Encoding.UTF8.GetString(ReadExactly(stream, header.MessageLength)));
        }

        private static string ReadIcd002(Stream stream)
        {
            var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadExactly(stream, 4), 0));
            return length == 0
                       ? "Received heartbeat."
                       : string.Format("Received message ({0} bytes): {1}", length,
                                       Encoding.UTF8.GetString(ReadExactly(stream, length)));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(data, read, count - read);
                if (n == 0)
                {
                    throw new IOException("closed by the client.");
                }
                read += n;
            }
            return data;
        }
    }
}
