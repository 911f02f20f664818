/*
 * Stops the change log form (type "285") from loading data for objects of type "DORBEFEN_OlProd"
 * and shows a translated error in the status bar instead. HandleEvent limits handling to that form
 * type, and OnFormDataLoadBefore then checks the object type.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    [EnableEvent]
    [ApplyFilter("285")]
    class ShowHistoryDataEventHandler : ApplicationDataEvent
    {
        [LogAspects(IsExtreeme = true)]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A null info or any other object type returns without action, so the load goes ahead.
            if (businessObjectInfo != null && businessObjectInfo.Type == "DORBEFEN_OlProd")
            {
                // Passing false here is what keeps the blocked load from continuing.
                SetBubbleEvent(false);
                ExceptionHandler.ShowErrorInStatusBar(Translation.GetTranslatedMessage("DORBEFEN_CantOpenChangeLogForThisObject"));
                return;
            }
        }
        
        [LogAspects(IsExtreeme = true)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares the extended form type string, so only forms of type "285" reach this
            // handler.
            return businessObjectInfo.FormTypeEx == "285";
        }
    }
}
