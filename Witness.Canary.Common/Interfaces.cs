using System;
using System.Collections.Generic;
using Witness.Framework.Interfaces;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;

namespace Witness.Canary.Common.Interfaces
{
    /// <summary>
    /// A plug-in of the Canary tracking server.
    /// </summary>
    public interface ICanaryPlugin
    {
        string Name { get; }
        Guid UniqueId { get; }
        void Start();
        void Stop();
        event EventHandler<OnTextMessageEventArgs> OnReportMessage;
    }

    /// <summary>
    /// What the tracking server hands a plug-in when it creates it.
    /// </summary>
    public interface IPluginParameter
    {
        ICanaryPluginServer PluginServer { get; }
    }

    /// <summary>
    /// The tracking server as its plug-ins see it.
    /// </summary>
    public interface ICanaryPluginServer
    {
        event EventHandler<OnNewTrackEventArgs> OnNewTrack;
        void SendTrack(ITrack track);
        bool IsPiccadillyConnected { get; }
    }

    public interface IPluginConfig
    {
        int HeartbeatInterval { get; }
    }

    /// <summary>
    /// A plug-in of the Comms Client: one way of talking to another system.
    /// </summary>
    public interface ICanaryClientPlugin
    {
        string Name { get; }
        /// <summary>The names of the messages GetMessageData can build.</summary>
        IEnumerable<string> MessageTypes { get; }
        /// <summary>The control that edits the plug-in's settings.</summary>
        object SettingsControl { get; }
        event EventHandler<OnConnectionStateChangeEventArgs> OnConnectionStateChanged;
        void Start();
        void Stop();
        void Connect();
        void Disconnect();
        string GetMessageData(string msgType);
        bool SendMessage(string data);
    }

    public interface IClientPluginParameter
    {
        ICanaryClientPluginServer PluginServer { get; }
    }

    /// <summary>
    /// The Comms Client's host of client plug-ins.
    /// </summary>
    public interface ICanaryClientPluginServer
    {
        event EventHandler<OnTextMessageEventArgs> OnReportMessage;
        event EventHandler<OnMessageDataEventArgs> OnNewDataMessage;
        event EventHandler OnPluginsLoaded;
        void LoadModules();
        ICanaryClientPlugin StartModule(string name);
        void StopModule(ICanaryClientPlugin plugin);
        IEnumerable<string> GetPluginNames();
        void ReportMessage(string msg, LogLevel level = LogLevel.Information);
        void ReportIncomingData(string data, MessageDataType msgType);
    }
}
