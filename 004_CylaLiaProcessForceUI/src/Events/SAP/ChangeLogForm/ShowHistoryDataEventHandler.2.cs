/*
 * Stops history data from loading on the change-log form when the business object type is
 * "DORBEFEN_OlProd", showing a translated status-bar error instead; HandleEvent restricts the
 * handler to form type "285".
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    [EnableEvent]
    [ApplyFilter(new[] { "285" })]
    class ShowHistoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A null info object skips the check and lets loading go on.
                if (businessObjectInfo != null && businessObjectInfo.Type == "DORBEFEN_OlProd")
                {
                    base.SetBubbleEvent(false);
                    ExceptionHandler.ShowErrorInStatusBar(Translation.GetTranslatedMessage("DORBEFEN_CantOpenChangeLogForThisObject"));
                }
            }
            catch(Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the load handler, this has no null check, so a null argument raises a
                // NullReferenceException, which the catch rethrows unchanged.
                return businessObjectInfo.FormTypeEx == "285";
            }
            catch(Exception exc)
            {
                throw;
            }
        }
    }
}
