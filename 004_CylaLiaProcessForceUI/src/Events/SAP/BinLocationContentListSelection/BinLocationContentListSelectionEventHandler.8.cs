/*
 * Hides the bin location content selection form when it is opened while FormOpener.HideSelection
 * is set. On load, a one-character user data source "PF" records whether this form instance was
 * hidden ("Y") or not ("N"). Later activations read that mark and hide the form again.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder.Events;
using CylaLia.Core.Models;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    class BinLocationContentListSelectionEventhandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Add PF data source
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);

            // Hide
            if (FormOpener.HideSelection)
            {
                // Clearing the shared flag makes it a one-shot request, so only the form loaded
                // next is hidden.
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                // The flag is already cleared, so this per-form mark is the only record that
                // activation checks later.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
            {
                // Not hide
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception, such as a form without "PF", is swallowed so activation still
            // proceeds.
            try
            {
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts events only for the same form type named in the EnableEvent attribute.
            return itemEvent.FormType == 1470000169;
        }
    }
}
