/*
 * Lets the form of type 46 be opened hidden when FormOpener.HideSelection is set at load time. A
 * one-character user data source "PF" records the choice as "Y" or "N" on the form itself. Each
 * later activation re-hides the form when "PF" is "Y".
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
            if (CylaLia.ProcessForce.API.UI.FormOpener.HideSelection)
            {
                // The static flag is consumed immediately, so only the next load of this form is
                // hidden.
                CylaLia.ProcessForce.API.UI.FormOpener.HideSelection = false;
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
                // Hiding again on activation keeps a hidden form hidden whenever it regains focus.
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
            return (itemEvent.FormType == 46);
        }
    }
}
