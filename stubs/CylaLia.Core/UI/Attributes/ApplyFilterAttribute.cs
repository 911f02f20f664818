// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [ApplyFilter] marks an event handler class for the event framework, as [EnableEvent] does: only
// events of forms of the types it names (of a data event, its object's type too) reach the handler.
using System;

namespace CylaLia.Core.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public partial class ApplyFilterAttribute : Attribute
    {
        public ApplyFilterAttribute(params string[] formTypes)
        {
            FormTypes = formTypes ?? new string[0];
        }

        public string[] FormTypes { get; private set; }
    }
}
