/*
 * Host contract giving the CAT10 code a log sink and its configuration.
 */
using Witness.Framework.Interfaces.Enums;

namespace Witness.Plugin.CAT10
{
    public interface ICAT10HostPlugin
    {
        void ReportLogMessage(string message, LogLevel loglevel = LogLevel.Info);
        IPluginConfigCAT10 Config { get; }
    }
}
