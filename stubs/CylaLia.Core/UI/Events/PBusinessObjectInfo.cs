// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A form data event (add, update, delete, load) as handlers receive it.

using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public partial class PBusinessObjectInfo
    {
        public PBusinessObjectInfo(BusinessObjectInfo originalEvent)
        {
            OriginalEvent = originalEvent;
        }

        public BusinessObjectInfo OriginalEvent { get; private set; }

        public string FormUID => OriginalEvent.FormUID;

        public string FormTypeEx => OriginalEvent.FormTypeEx;

        public BoEventTypes EventType => OriginalEvent.EventType;

        public bool BeforeAction => OriginalEvent.BeforeAction;

        public bool ActionSuccess => OriginalEvent.ActionSuccess;

        public string Type => OriginalEvent.Type;

        public string ObjectKey => OriginalEvent.ObjectKey;

        public Form CurrentForm => EventForms.Get(FormUID);

        public Form CurrentDisposableForm => CurrentForm;

        public BoFormMode FormMode => CurrentForm.Mode;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Events
{
    public partial class PBusinessObjectInfo
    {
        /// <summary>
        /// The event's form UID: the data handlers pass the event itself to the client's Forms.Item, which
        /// takes its value as the form's UID.
        /// </summary>
        public override string ToString()
        {
            return FormUID;
        }
    }
}
