// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the form data event handlers (add, update, delete, load of a business object's form).

using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationDataEvent : ApplicationEventBase
    {
        /// <summary>What a Before phase keeps for its After phase.</summary>
        protected Form TemporaryForm;

        protected dynamic TemporaryData;

        /// <summary>Why the last check of the form's data failed (shown when the handler stops the event).</summary>
        protected string LastValidationError;

        /// <summary>The business object a Before phase builds from the form (of whatever type the handler's form shows).</summary>
        protected dynamic TemporaryUdo;

        /// <summary>The form and business object a Before phase keeps for its After phase (the other handlers' names).</summary>
        protected Form tempForm;

        protected dynamic tempUdo;

        protected ApplicationDataEvent()
        {
        }

        protected ApplicationDataEvent(Application application) : base(application)
        {
        }

        public virtual bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return true;
        }

        public virtual void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) { }
        public virtual void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        internal void Dispatch(ref PBusinessObjectInfo info)
        {
            bool before = info.BeforeAction;
            switch (info.EventType)
            {
                case BoEventTypes.et_FORM_DATA_ADD: if (before) OnFormDataAddBefore(ref info); else OnFormDataAddAfter(ref info); break;
                case BoEventTypes.et_FORM_DATA_UPDATE: if (before) OnFormDataUpdateBefore(ref info); else OnFormDataUpdateAfter(ref info); break;
                case BoEventTypes.et_FORM_DATA_DELETE: if (before) OnFormDataDeleteBefore(ref info); else OnFormDataDeleteAfter(ref info); break;
                case BoEventTypes.et_FORM_DATA_LOAD: if (before) OnFormDataLoadBefore(ref info); else OnFormDataLoadAfter(ref info); break;
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationDataEvent
    {
        /// <summary>The form and business object a Before phase keeps for its After phase (under the names the substitute and counter scheme handlers use).</summary>
        protected Form temporaryForm;

        protected dynamic temporaryUdo;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// business object a data handler's Before phase built from its form (tempUdo), under the name `udo`
// that the pick order's data handlers read its error and delete check from.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationDataEvent
    {
        protected dynamic udo
        {
            get { return tempUdo; }
        }
    }
}
