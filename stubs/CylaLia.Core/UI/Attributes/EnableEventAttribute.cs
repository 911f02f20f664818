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

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the form type a
// handler is enabled for, named formTypeEx as the time recording reasons' menu handler names it.
namespace CylaLia.Core.UI.Attributes
{
    public partial class EnableEventAttribute
    {
        public EnableEventAttribute(string formTypeEx)
        {
            FormTypes = formTypeEx == null ? new string[0] : new[] { formTypeEx };
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [EnableEvent(FormUID: "...")] / [EnableEvent(FormID: "...")]: the handler's form type named by
// parameter; it joins the form types the handler gets the events of.
namespace CylaLia.Core.UI.Attributes
{
    public partial class EnableEventAttribute
    {
        public EnableEventAttribute(string FormUID = null, string FormID = null)
        {
            var formTypes = new System.Collections.Generic.List<string>();
            if (FormUID != null) formTypes.Add(FormUID);
            if (FormID != null) formTypes.Add(FormID);
            FormTypes = formTypes.ToArray();
        }
    }
}
