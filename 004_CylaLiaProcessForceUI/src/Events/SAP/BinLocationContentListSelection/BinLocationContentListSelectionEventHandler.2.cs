/*
 * Hides form type 1470000169 when FormOpener.HideSelection is set at load, and stores that choice
 * in a one-character user data source "PF" so later activations keep the form hidden.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    internal class BinLocationContentListSelectionEventhandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // "PF" is created here so OnFormActivateBefore can read it; any lookup failure there
            // is swallowed.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);

            if (FormOpener.HideSelection)
            {
                // The flag is cleared at once, so a later form opens visible unless it is set
                // again.
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
        }

        public override void OnFormActivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    itemEvent.CurrentForm.Visible = false;
            }
            catch { }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The handler only takes events whose form type matches the EnableEvent attribute.
            return itemEvent.FormType == 1470000169;
        }
    }
}
