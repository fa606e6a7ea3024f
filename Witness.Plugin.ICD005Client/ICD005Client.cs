/*
 * Serial-port client plugin exported to the host under the name ICD005Client. The constructor
 * builds one settings object. Start hands that object to the settings control, and Connect reads
 * its port and baud, so edits made in the control apply at the next Connect. Connect opens the
 * serial link and wires its text and error events into the host's incoming-data and logging calls.
 * Disconnect unwires those events and closes the link. Outgoing text built by GetMessageData is
 * written through SendMessage.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Witness.Canary.Common.Common;
using Witness.Canary.Common.Connections;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common;
using Witness.Framework.Common.Events;
using Witness.Framework.Interfaces.Enums;

namespace Witness.Plugin.ICD005Client
{
    [Export("ICD005Client", typeof(ICanaryClientPlugin))]
    public class ICD005Client : CanaryClientPlugin
    {
        readonly PluginSettingsViewModel _settings;
        
        UISettings _uiSettings;
        ISerialInterface _serialInterface;

        [ImportingConstructor]
        public ICD005Client(IClientPluginParameter pluginParameter)
            : base(pluginParameter)
        {
            _settings = new PluginSettingsViewModel();
            // Set-Contraflow is the only message type offered, and GetMessageData recognises no
            // other.
            MessageTypes = new[] { "Set-Contraflow" };
        }

        public override void Start()
        {
            _uiSettings = new UISettings(_settings);
            SettingsControl = _uiSettings;
            base.Start();
        }

        public override void Stop()
        {
            Disconnect();
            base.Stop();
        }

        public override void Connect()
        {
            _serialInterface = new SerialInterface(new SerialComms(_settings.COMPort, _settings.Baud));

            _serialInterface.NewMessage += NewSerialMessageHandler;
            _serialInterface.OnIOError += SerialIOErrorHandler;

            // The open result is only logged, and base.Connect runs even if the port failed to
            // start.
            ReportMessage("Serial interface on " + _settings.COMPort + (_serialInterface.Connect() ? " started successfully." : " failed to start."), LogLevel.Info);
            base.Connect();
        }

        public override void Disconnect()
        {
            if (_serialInterface != null)
            {
                _serialInterface.NewMessage -= NewSerialMessageHandler;
                _serialInterface.Disconnect();
                // OnIOError is removed only after Disconnect returns, so errors raised while
                // closing still reach the log.
                _serialInterface.OnIOError -= SerialIOErrorHandler;
            }
            base.Disconnect();
        }

        public override string GetMessageData(string msgType)
        {
            try
            {
                // Null, empty or unknown types yield null instead of data.
                if (string.IsNullOrEmpty(msgType)) return null;

                switch (msgType)
                {
                    case "Set-Contraflow":
                        return "100$";
                }
                return null;
            }
            catch (Exception ex)
            {
                ReportMessage("Error creating ICD001 message: " + ex.Message, LogLevel.Error);
                return null;
            }
        }

        public override bool SendMessage(string data)
        {
            // Returns false until Connect has created the serial interface.
            return _serialInterface != null && _serialInterface.SendMessage(data);
        }

        private void SerialIOErrorHandler(object sender, OnExceptionEventArgs e)
        {
            ReportMessage(e.Message, LogLevel.Error);
        }

        private void NewSerialMessageHandler(object sender, OnTextEventArgs e)
        {
            ReportIncomingData(e.Text, MessageDataType.Message);
        }
    }
}
