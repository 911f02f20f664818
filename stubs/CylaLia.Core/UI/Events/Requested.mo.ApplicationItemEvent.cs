// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// form type an item event handler is enabled for (its [EnableEvent] attribute), which report
// handlers compare with the event's form type.
using System.Linq;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        /// <summary>The first form type of the handler's [EnableEvent] attribute (null when it names none).</summary>
        protected string TypeEx
        {
            get
            {
                return GetType().GetCustomAttributes(typeof(EnableEventAttribute), true).Cast<EnableEventAttribute>()
                    .SelectMany(a => a.FormTypes ?? new string[0]).FirstOrDefault();
            }
        }
    }
}
