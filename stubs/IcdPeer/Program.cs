// Stand-in for the ICD001 peer, the system the ICD001Client plug-in talks to. As a TCP server on
// 127.0.0.1 it prints each message it receives and sends each line of its standard input as a
// message, an empty line as a heartbeat; it can instead send the same messages as UDP datagrams to a
// target. It uses the plug-in's ICDMessage framing.
//   IcdPeer icd001 tcp <port>
//   IcdPeer icd001 udp <host> <port>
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
                Serve(int.Parse(args[2]));
            }
            else if (args.Length == 4 && args[0] == "icd001" && args[1] == "udp")
            {
                SendUdp(args[2], int.Parse(args[3]));
            }
            else
            {
                Console.Error.WriteLine("usage: IcdPeer icd001 tcp <port> | icd001 udp <host> <port>");
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Serves one client: its messages are printed on a thread while standard input is sent to
        /// it. The end of standard input closes the connection; the client closing ends the program.
        /// </summary>
        private static void Serve(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Print(string.Format("Listening on 127.0.0.1:{0} (ICD001)", port));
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
                        Print(ReadIcd001(stream));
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
                var bytes = Icd001Bytes(line);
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

        private static string ReadIcd001(Stream stream)
        {
            var header = ReadExactly(stream, ICDMessage.HeaderLength);
            var length = new ICDMessage(header).MessageLength;
            var data = new byte[ICDMessage.HeaderLength + length];
            header.CopyTo(data, 0);
            ReadExactly(stream, length).CopyTo(data, ICDMessage.HeaderLength);
            var message = new ICDMessage(data);
            return string.Format("Received {0} ({1} bytes): {2}", message.MessageType, message.MessageLength,
                                 Encoding.UTF8.GetString(message.Message));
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
