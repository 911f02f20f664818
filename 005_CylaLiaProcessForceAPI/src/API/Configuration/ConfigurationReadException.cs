using System;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>The add-on's configuration record could not be read (GeneralSettings.Refresh).</summary>
    public class ConfigurationReadException : Exception
    {
        public ConfigurationReadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
