/*
 * Blocks change-log data from loading on form type 285 for objects of type DORBEFEN_OlProd. It
 * cancels the event and shows a translated status-bar error; other object types load normally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;

    [EnableEvent]
    [ApplyFilter("285")]
    internal class ShowHistoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A null info object falls through, and the load goes ahead.
            if (businessObjectInfo != null && businessObjectInfo.Type == "DORBEFEN_OlProd")
            {
                SetBubbleEvent(false);
                ExceptionHandler.ShowErrorInStatusBar(Translation.GetTranslatedMessage("DORBEFEN_CantOpenChangeLogForThisObject"));
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "285";
        }
    }
}
