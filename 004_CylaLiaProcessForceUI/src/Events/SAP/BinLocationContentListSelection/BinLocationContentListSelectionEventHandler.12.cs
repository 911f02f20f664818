/*
 * Hides the bin location content list selection form when FormOpener.HideSelection is set as it
 * loads, and keeps it hidden afterwards. On load, a one-character user data source "PF" records
 * the choice as "Y" or "N". Each activation before-event reads "PF" and hides the form again when
 * it holds "Y".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAPEvents;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [ExtremeLogging]
    [EnableEvent("1470000169")]
    internal class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
                // The flag is cleared at once, so only the next form that loads is hidden.
                if (FormOpener.HideSelection)
                {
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
                // Reads the value stored at load, because FormOpener's flag was already reset.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    itemEvent.CurrentForm.Visible = false;
            }
            catch { } // fail silently
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from form type 1470000169 reach this handler.
            return itemEvent.FormType == 1470000169;
        }
    }
}
