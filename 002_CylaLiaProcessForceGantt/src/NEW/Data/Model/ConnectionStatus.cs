/*
 * Connection state numbered from zero, so a default value is NotConnected.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public enum ConnectionStatus
    {
        NotConnected = 0,
        Connecting,
        Connected
    }
}
