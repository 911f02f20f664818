/*
 * Stops data loading into the change-log form, form type "285", for one business object type and
 * shows a translated error in the status bar. HandleEvent limits the handler to that form type,
 * and OnFormDataLoadBefore checks the object type before the load runs.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using global::ProcessForce.Aspects.Logging;

    [EnableEvent]
    [ApplyFilter(new string[] { "285" })]
    [Log]
    internal class ShowHistoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo != null && businessObjectInfo.Type == "DORBEFEN_OlProd")
            {
                // Cancelling the bubble stops the change-log load for "DORBEFEN_OlProd" records;
                // other object types still load.
                SetBubbleEvent(false);
                ExceptionHandler.ShowErrorInStatusBar(Translation.GetTranslatedMessage("DORBEFEN_CantOpenChangeLogForThisObject"));
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the form's extended type equals "285", the same value passed
            // to ApplyFilter.
            return businessObjectInfo.FormTypeEx == "285";
        }
    }
}
