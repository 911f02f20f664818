/*
 * Keeps one ProcessForceConfiguration per connection token for the whole process. The static
 * holder exposes a single Configurations indexer, which creates a token's configuration on its
 * first request and returns that same instance afterwards.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>The add-on's configuration per connection (token): Configuration[token].</summary>
    public static class ConfigurationHolder
    {
        private static readonly Configurations configurations = new Configurations();

        public static Configurations Configuration
        {
            get { return configurations; }
        }
    }

    public class Configurations
    {
        private readonly Dictionary<string, ProcessForceConfiguration> byToken = new Dictionary<string, ProcessForceConfiguration>();

        public ProcessForceConfiguration this[string token]
        {
            get
            {
                // A null token shares the empty token's entry, because a dictionary key cannot be
                // null.
                token = token ?? string.Empty;
                ProcessForceConfiguration configuration;
                // The lookup and the add sit under one lock, so two threads asking for a new token
                // get the same instance.
                lock (byToken)
                {
                    if (!byToken.TryGetValue(token, out configuration))
                    {
                        configuration = new ProcessForceConfiguration(token);
                        byToken.Add(token, configuration);
                    }
                }
                return configuration;
            }
        }
    }
}
