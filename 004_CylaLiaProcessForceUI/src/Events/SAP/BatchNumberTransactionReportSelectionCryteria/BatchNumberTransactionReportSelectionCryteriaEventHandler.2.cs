/*
 * Hides SAP form type 46 when it opens while FormOpener.HideSelection is set. On load it stores
 * that choice as "Y" or "N" in a one-character user data source "PF", and each later activation
 * reads it to hide the form again.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // PF must exist before OnFormActivateBefore reads it.
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
                if (FormOpener.HideSelection)
                {
                    // Clearing the flag here means the next opening is shown unless the flag is
                    // set again.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    this.DisableBack = true;
                }
                else
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
                }

            }
            catch
            {
                throw;
            }
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // If PF cannot be read, the inner catch ignores the error and the form's
                    // visibility is left unchanged.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    {
                        itemEvent.CurrentForm.Visible = false;
                    }
                }
                catch { }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 46;
        }
    }
}
