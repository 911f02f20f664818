// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Objects kept per open form (by form UID and name) between its events.

using System.Collections.Generic;

namespace CylaLia.Core.UI.Tools
{
    public static partial class FormDataHolder
    {
        private static readonly Dictionary<string, Dictionary<string, object>> resources = new Dictionary<string, Dictionary<string, object>>();

        public static dynamic GetResource(string formUID, string name)
        {
            lock (resources)
            {
                return resources.TryGetValue(formUID ?? string.Empty, out var form) && form.TryGetValue(name, out object value) ? value : null;
            }
        }

        public static void SetResource(string formUID, string name, object value)
        {
            lock (resources)
            {
                if (!resources.TryGetValue(formUID ?? string.Empty, out var form))
                {
                    form = new Dictionary<string, object>();
                    resources[formUID ?? string.Empty] = form;
                }
                form[name] = value;
            }
        }

        /// <summary>Forgets everything kept for the form.</summary>
        public static void Clear(string formUID)
        {
            lock (resources)
            {
                resources.Remove(formUID ?? string.Empty);
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class FormDataHolder
    {
        /// <summary>The object kept for the form under the name, as T (default when none).</summary>
        public static T GetResource<T>(string formUID, string name)
        {
            object value = GetResource(formUID, name);
            return value == null ? default(T) : (T)value;
        }
    }
}
