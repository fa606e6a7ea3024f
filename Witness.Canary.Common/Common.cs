using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;

namespace Witness.Canary.Common.Common
{
    public class ClientPluginParameter : IClientPluginParameter
    {
        public ICanaryClientPluginServer PluginServer { get; set; }
    }

    /// <summary>
    /// Base of the client plug-ins: reports and incoming data go to the plug-in server.
    /// </summary>
    public abstract class CanaryClientPlugin : ICanaryClientPlugin
    {
        private readonly ICanaryClientPluginServer _pluginServer;

        protected CanaryClientPlugin(IClientPluginParameter pluginParameter)
        {
            _pluginServer = pluginParameter.PluginServer;
        }

        public event EventHandler<OnConnectionStateChangeEventArgs> OnConnectionStateChanged;

        /// <summary>
        /// The class name, which is also the name the plug-in is exported under.
        /// </summary>
        public string Name
        {
            get { return GetType().Name; }
        }

        public IEnumerable<string> MessageTypes { get; protected set; }

        public object SettingsControl { get; protected set; }

        public virtual void Start()
        {
            ReportMessage(Name + " started.");
        }

        public virtual void Stop()
        {
            ReportMessage(Name + " stopped.");
        }

        public virtual void Connect()
        {
            SetConnectionState(ConnectionState.Connected);
        }

        public virtual void Disconnect()
        {
            SetConnectionState(ConnectionState.Disconnected);
        }

        public abstract string GetMessageData(string msgType);

        public abstract bool SendMessage(string data);

        protected virtual void SetConnectionState(ConnectionState state)
        {
            OnConnectionStateChanged?.Invoke(this, new OnConnectionStateChangeEventArgs(state));
        }

        protected void ReportMessage(string text, LogLevel level = LogLevel.Info)
        {
            _pluginServer.ReportMessage(text, level);
        }

        protected void ReportIncomingData(string text, MessageDataType type)
        {
            _pluginServer.ReportIncomingData(text, type);
        }
    }

    /// <summary>
    /// Base of the tracking server's plug-ins. The settings are kept as XML in the current folder,
    /// in a file named after the plug-in's UniqueId.
    /// </summary>
    public abstract class CanaryPlugin : ICanaryPlugin
    {
        protected CanaryPlugin(IPluginParameter args)
        {
        }

        public event EventHandler<OnTextMessageEventArgs> OnReportMessage;

        public abstract string Name { get; }

        public Guid UniqueId { get; protected set; }

        /// <summary>The class the settings are read as.</summary>
        public Type TypeOfConfig { get; protected set; }

        public IPluginConfig PluginConfig { get; protected set; }

        private string ConfigFile
        {
            get { return UniqueId + ".xml"; }
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        /// <summary>
        /// Reads the settings file into PluginConfig; null when there is no file.
        /// </summary>
        public IPluginConfig GetPluginConfig()
        {
            PluginConfig = null;
            if (File.Exists(ConfigFile))
            {
                using (var reader = File.OpenText(ConfigFile))
                {
                    PluginConfig = (IPluginConfig)new XmlSerializer(TypeOfConfig).Deserialize(reader);
                }
            }
            return PluginConfig;
        }

        /// <summary>
        /// Makes config the settings and writes it to the settings file.
        /// </summary>
        public void UpdatePluginConfig(IPluginConfig config)
        {
            PluginConfig = config;
            using (var writer = File.CreateText(ConfigFile))
            {
                new XmlSerializer(TypeOfConfig).Serialize(writer, config);
            }
        }

        protected void ReportMessage(string text, LogLevel level = LogLevel.Info)
        {
            ReportMessage(this, text, level);
        }

        protected void ReportMessage(object sender, string text, LogLevel level = LogLevel.Info)
        {
            OnReportMessage?.Invoke(sender, new OnTextMessageEventArgs(text, level, false));
        }
    }
}
