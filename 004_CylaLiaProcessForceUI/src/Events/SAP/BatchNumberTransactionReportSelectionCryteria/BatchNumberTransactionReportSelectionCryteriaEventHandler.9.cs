/*
 * Hides form type 46 when a hide request is pending as it loads. Load consumes
 * FormOpener.HideSelection and stores the decision as "Y" or "N" in a one-character user data
 * source "PF". Each later activation reads that flag and hides the form again.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Documentation;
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
                // Resetting the shared flag means only this one load is hidden; the next form of
                // this type opens visible unless the flag is set again.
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
            // Limits this handler to events from form type 46.
            return itemEvent.FormType == 46;
        }
    }
}
