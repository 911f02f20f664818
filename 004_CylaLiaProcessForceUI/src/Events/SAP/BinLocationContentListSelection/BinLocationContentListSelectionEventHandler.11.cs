/*
 * Keeps form type 1470000169 hidden when FormOpener.HideSelection was set before it opened. At
 * load, a one-character user data source "PF" stores "Y" or "N", and each later activation reads
 * it to hide the form again.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ((UserDataSources)itemEvent.CurrentForm.DataSources.UserDataSources).Add("PF", BoDataType.dt_SHORT_TEXT, 1);
            if (FormOpener.HideSelection)
            {
                // The flag is cleared straight away, so only the next form opened is hidden.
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
                // Any error while reading "PF" is swallowed, and the form's visibility is left
                // unchanged.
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
            // Only events from this form type are handled.
            return itemEvent.FormType == 1470000169;
        }
    }
}
