using System.Collections.Concurrent;

namespace CylaLia.ProcessForce.API.Core.InternalShema
{
    /// <summary>
    /// The kept representations (tables and fields) of the user-defined objects, one provider per
    /// company token; cleared when the database structure changes so they are read again.
    /// </summary>
    public static class UDORepresentation
    {
        private static readonly ConcurrentDictionary<string, RepresentationProvider> providers = new ConcurrentDictionary<string, RepresentationProvider>();

        public static RepresentationProvider GetRepresentationProvider(string token)
        {
            return providers.GetOrAdd(token ?? string.Empty, t => new RepresentationProvider());
        }
    }

    public class RepresentationProvider
    {
        private readonly ConcurrentDictionary<string, object> representations = new ConcurrentDictionary<string, object>();

        public void Clear()
        {
            representations.Clear();
        }
    }
}
