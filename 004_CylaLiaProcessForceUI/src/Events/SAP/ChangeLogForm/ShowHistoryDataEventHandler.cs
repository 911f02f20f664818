/*
 * Stops the change-log form, form type "285", from loading data for objects of type
 * "DORBEFEN_OlProd" and shows a translated status-bar error instead.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    [EnableEvent]
    [ApplyFilter(new string[] { "285" })]
    class ShowHistoryDataEventHandler : ApplicationDataEvent
    {
        // Only events from form type "285" are handled.
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "285";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A null businessObjectInfo leaves the load untouched.
            if (businessObjectInfo?.Type == "DORBEFEN_OlProd")
            {
                // Turning off bubbling stops the data load from going ahead.
                SetBubbleEvent(false);
                ExceptionHandler.ShowErrorInStatusBar(Translation.GetTranslatedMessage("DORBEFEN_CantOpenChangeLogForThisObject"));
            }
        }
    }
}
