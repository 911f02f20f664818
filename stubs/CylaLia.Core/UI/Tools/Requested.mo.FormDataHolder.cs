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
