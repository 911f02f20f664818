/*
 * Tracks, per form, whether its selection screen should stay hidden. On load, a one-character user
 * data source "PF" records the state of FormOpener.HideSelection. When that flag is set, the form
 * is hidden, the flag is reset and DisableBack is set. On each later activation, a "PF" value of
 * "Y" hides the form again. HandleEvent restricts handling to form type 46.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
                if (FormOpener.HideSelection)
                {
                    // The static flag is cleared here so it applies only to this one form load;
                    // forms loaded after this one show normally.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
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
                    // Reads the value stored at load; any exception from this lookup is ignored,
                    // leaving visibility unchanged.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                        itemEvent.CurrentForm.Visible = false;
                }
                catch
                {
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Returns true only for form type 46.
            return itemEvent.FormType == 46;
        }
    }

}
