/*
 * Finds plugin components through a container, keeps those that resolve, and lets callers start or
 * stop them by name while passing status text and incoming data to subscribers through events. The
 * constructor configures the container with a file pattern and registers a parameter pointing back
 * at this server. LoadModules must then run to fill the plugin list before StartModule or
 * GetPluginNames see any plugin. Messages leave only through the events, and are dropped when
 * nobody subscribes.
 */
using System.Collections.Generic;
using System.Linq;
using Witness.Canary.Common.Common;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Enterprise;
using Witness.Framework.Interfaces;
using Witness.Framework.Interfaces.EventArgs;
using Witness.Framework.Interfaces.Enums;
using System;

namespace Witness.Canary.Client
{
    public class CanaryClientPluginServer : ICanaryClientPluginServer
    {
        readonly List<ICanaryClientPlugin> _plugins;
        private readonly EnterpriseContainer _enterpriseContainer;

        public event EventHandler<OnTextMessageEventArgs> OnReportMessage;
        public event EventHandler<OnMessageDataEventArgs> OnNewDataMessage;
        public event EventHandler OnPluginsLoaded;

        public CanaryClientPluginServer()
        {
            _plugins = new List<ICanaryClientPlugin>();
            _enterpriseContainer = new EnterpriseContainer();
            _enterpriseContainer.Initialise("Witness.Plugin.*.dll");
            _enterpriseContainer.RegisterType<IClientPluginParameter, ClientPluginParameter>();
            // The registered instance carries this server as PluginServer, so anything handed this
            // parameter can call back into ReportMessage or ReportIncomingData.
            _enterpriseContainer.RegisterInstance(new ClientPluginParameter { PluginServer = this });
            _enterpriseContainer.ComposeParts(this);
        }
        
        public void LoadModules()
        {
            try
            {
                ReportMessage("Loading plugins ...");
                foreach (var i in _enterpriseContainer.ExportsOfType(typeof(ICanaryClientPlugin)))
                {
                    // The inner try keeps one failing resolve from aborting the loop; it is
                    // reported at Error level and the remaining exports are still tried.
                    try
                    {
                        var plugin = _enterpriseContainer.Resolve<ICanaryClientPlugin>(i);
                        _plugins.Add(plugin);
                    }
                    catch (Exception ex)
                    {
                        ReportMessage(string.Format("Error loading plugin {0}. {1}", i, ex.Message), LogLevel.Error);
                    }

                }
                if (_plugins.Count == 0)
                {
                    ReportMessage("No plugins found.");
                }
                else
                {
                    ReportMessage(_plugins.Count + " Plugin(s) loaded.");
                    // Raised only when at least one plugin loaded; with zero plugins subscribers
                    // get just the "No plugins found." message.
                    if (OnPluginsLoaded != null)
                        OnPluginsLoaded(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ReportMessage("LoadModules: " + ex.Message, LogLevel.Error);
            }
        }

        public ICanaryClientPlugin StartModule(string name)
        {
            // Exact, case-sensitive name match; no match returns null without starting anything,
            // and SingleOrDefault throws if two plugins share the name.
            var plugin = _plugins.SingleOrDefault(p => p.Name == name);
            if (plugin != null)
            {
                plugin.Start();
            }
            return plugin;
        }

        public void StopModule(ICanaryClientPlugin plugin)
        {
            // Accepting null lets the result of StartModule be passed straight here even when no
            // plugin matched.
            if (plugin == null)
            {
                return;
            }
            plugin.Stop();
        }

        public IEnumerable<string> GetPluginNames()
        {
            // ToList copies the names, so the caller's sequence is unaffected if later LoadModules
            // calls add plugins.
            return _plugins.Select(p => p.Name).ToList();
        }

        private void ReportMessageHandler(object sender, OnTextMessageEventArgs e)
        {
            if (this.OnReportMessage != null)
            {
                this.OnReportMessage(sender, e);
            }
        }

        public void ReportMessage(string msg, LogLevel level = LogLevel.Information)
        {
            if (this.OnReportMessage != null)
            {
                this.OnReportMessage(this, new OnTextMessageEventArgs(msg, level, false));
            }
        }

        public void ReportIncomingData(string data, MessageDataType msgType)
        {
            if (this.OnNewDataMessage != null)
            {
                this.OnNewDataMessage(this, new OnMessageDataEventArgs(data, msgType));
            }
        }
    }
}
