// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [EnableEvent] marks an event handler class for the event framework; the form types it names
// (none: every form) are those whose events reach it.
using System;

namespace CylaLia.Core.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public partial class EnableEventAttribute : Attribute
    {
        public EnableEventAttribute()
        {
            FormTypes = new string[0];
        }

        public EnableEventAttribute(params string[] formTypes)
        {
            FormTypes = formTypes ?? new string[0];
        }

        public string[] FormTypes { get; private set; }
    }
}
