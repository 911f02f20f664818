/*
 * Hides the type 46 form when FormOpener.HideSelection was set before it opened. On load the
 * one-shot flag is consumed and recorded as "Y" in a per-form user data source "PF", and each
 * later activation reads that mark to hide the form again.
 */
using CylaLia.Core.F2;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.GlobalFunctions;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI;
using Form = CylaLia.Core.UI.Form;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // One-character field holding "Y" or "N", so the hide decision outlives the shared
            // flag once it is reset.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
            if (FormOpener.HideSelection)
            {
                // Reset at once so only this one opening is hidden.
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
            {
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any exception here is swallowed, so activation goes on with the form left as it
                // is.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits handling to form type 46, the same type named in the EnableEvent attribute.
            return itemEvent.FormType == 46;
        }
    }
}
