using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Witness.Canary.Client;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;

namespace Witness.Tests
{
    /// <summary>
    /// A client plug-in loaded and started by CanaryClientPluginServer as the client does, with its
    /// reports, incoming data and connection states collected.
    /// </summary>
    public abstract class ClientPluginTest : IDisposable
    {
        protected readonly CanaryClientPluginServer Server = new CanaryClientPluginServer();
        protected readonly ICanaryClientPlugin Plugin;
        protected readonly BlockingCollection<string> Messages = new BlockingCollection<string>();
        protected readonly BlockingCollection<OnMessageDataEventArgs> Data = new BlockingCollection<OnMessageDataEventArgs>();
        protected readonly BlockingCollection<ConnectionState> States = new BlockingCollection<ConnectionState>();

        protected ClientPluginTest(string name)
        {
            // Attached before loading and starting, so their reports are collected too.
            Server.OnReportMessage += (s, e) => Messages.Add(e.Message);
            Server.OnNewDataMessage += (s, e) => Data.Add(e);
            Server.LoadModules();
            Plugin = Server.StartModule(name);
            // Attached after StartModule, so states raised during start are not collected.
            Plugin.OnConnectionStateChanged += (s, e) => States.Add(e.State);
        }

        public virtual void Dispose()
        {
            Server.StopModule(Plugin);
        }

        /// <summary>The settings object the settings panel is bound to.</summary>
        protected T Settings<T>()
        {
            // Takes the binding source of the TxtPort box as the settings object, so every plug-in
            // tested this way needs that box.
            return (T)((Control)Plugin.SettingsControl).Controls["TxtPort"].DataBindings["Text"].DataSource;
        }

        /// <summary>Connects the plug-in to a listener of the test's own and returns the peer's end.</summary>
        protected static TcpClient ConnectTo(ICanaryClientPlugin plugin, int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            // Set before Start so the port can be listened on again soon after an earlier test.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // Listening before Connect, so the plug-in's attempt finds the listener.
            listener.Start();
            try
            {
                plugin.Connect();
                var peer = listener.AcceptTcpClient();
                // A missing reply then fails with an IOException after 3 s instead of hanging.
                peer.ReceiveTimeout = 3000;
                return peer;
            }
            finally
            {
                // Only one connection is accepted. The listener stops whether or not it came.
                listener.Stop();
            }
        }

        protected static byte[] Read(Stream stream, int count)
        {
            var data = new byte[count];
            for (var read = 0; read < count;)
            {
                // Read may return fewer bytes than asked, so it loops; 0 means the peer closed.
                var n = stream.Read(data, read, count - read);
                if (n == 0)
                {
                    throw new IOException("closed");
                }
                read += n;
            }
            return data;
        }

        protected static int BigEndian(byte[] data, int index)
        {
            // Reads four bytes in network order: 00 00 01 02 gives 258.
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, index));
        }

        protected static byte[] BigEndian(int value)
        {
            // Inverse of the above: 258 gives 00 00 01 02.
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
        }

        /// <summary>The next item that matches, waiting a few seconds at most.</summary>
        protected static T Next<T>(BlockingCollection<T> items, Func<T, bool> match)
        {
            T item;
            // Waits up to 3 s per item. Items that do not match are discarded and cannot be found
            // by a later call.
            while (items.TryTake(out item, 3000))
            {
                if (match(item))
                {
                    return item;
                }
            }
            throw new TimeoutException("Nothing matching arrived.");
        }
    }
}
