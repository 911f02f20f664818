/*
 * Health check result severities; Information is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.HealthCheck
{
    public enum TestType
    {
        Information,
        Warning,
        Error
    }
}
