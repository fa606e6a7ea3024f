using System.Collections.Generic;
using System.Linq;
using Witness.Canary.Client;
using Xunit;

namespace Witness.Tests
{
    public class PluginServerTests
    {
        [Fact]
        public void LoadsTheClientPluginsFromTheProgramFolder()
        {
            var messages = new List<string>();
            var server = new CanaryClientPluginServer();
            server.OnReportMessage += (s, e) => messages.Add(e.Message);

            server.LoadModules();

            Assert.Equal(new[] { "CAT10Client", "ICD001Client", "ICD002Client", "ICD005Client" },
                server.GetPluginNames().OrderBy(n => n));
            Assert.Contains("4 Plugin(s) loaded.", messages);
        }
    }
}
