// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System.Linq;
using System.Reflection;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationEventBase
    {
        /// <summary>The form type the handler is enabled for (the first of its EnableEvent attribute); null when it names none.</summary>
        public string FormType
        {
            get { return GetType().GetCustomAttributes<EnableEventAttribute>(true).SelectMany(p => p.FormTypes ?? new string[0]).FirstOrDefault(); }
        }
    }
}
