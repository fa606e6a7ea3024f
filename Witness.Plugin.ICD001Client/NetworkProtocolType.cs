/*
 * Selects whether the client connects over TCP or listens for UDP datagrams.
 */
namespace Witness.Plugin.ICD001Client
{
    public enum NetworkProtocolType
    {
        Tcp,
        Udp
    }
}
