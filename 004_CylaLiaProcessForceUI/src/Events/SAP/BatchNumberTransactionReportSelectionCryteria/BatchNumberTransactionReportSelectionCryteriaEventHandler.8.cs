/*
 * Keeps a type 46 selection form hidden when it opens while a hide request is pending. The load
 * handler stores that choice in a one-character form data source, and the activate handler reads
 * it back on each activation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [CylaLia.Core.UI.Attributes.EnableEventAttribute("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
            if (FormOpener.HideSelection)
            {
                // Clearing the shared flag limits the request to this one form load, so later
                // openings of the form are shown again.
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
                // Any error while reading the value is swallowed, and the form's visibility stays
                // as it is.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 46;
            
        }
    }
}
