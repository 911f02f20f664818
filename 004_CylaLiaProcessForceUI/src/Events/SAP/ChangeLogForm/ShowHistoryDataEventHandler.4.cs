/*
 * Stops history data from loading for business objects of type "DORBEFEN_OlProd" on forms of type
 * "285": before the data loads, it turns the bubble flag off and shows a translated error in the
 * status bar.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    [EnableEvent]
    [ApplyFilter("285")]
    [Log]
    internal class ShowHistoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A null info object or any other type passes through unchanged.
                if (businessObjectInfo != null && businessObjectInfo.Type == "DORBEFEN_OlProd")
                {
                    base.SetBubbleEvent(false);
                    ExceptionHandler.ShowErrorInStatusBar(Translation.GetTranslatedMessage("DORBEFEN_CantOpenChangeLogForThisObject"));                    
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal string comparison, so only an exact "285" matches.
            return businessObjectInfo.FormTypeEx == "285";
        }
    }
}
