/*
 * Keeps a type 46 form hidden when it was opened with a pending hide request. On load, the
 * one-shot FormOpener.HideSelection flag is consumed and recorded as Y or N in a one-character
 * form data source "PF". Each later activation reads that value and hides the form again.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Types;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    internal class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
            if (FormOpener.HideSelection)
            {
                // Reset at once so only this load is hidden; the next type 46 form opens visibly.
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Any failure reading PF or hiding the form is ignored, so activation proceeds.
            try
            {
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    itemEvent.CurrentForm.Visible = false;
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 46;
        }
    }
}
