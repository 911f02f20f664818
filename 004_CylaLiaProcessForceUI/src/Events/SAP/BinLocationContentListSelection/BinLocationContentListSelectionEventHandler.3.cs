/*
 * Hides a form of type 1470000169 if FormOpener.HideSelection was set before it loaded, storing
 * that choice in a one-character form data source "PF" so that later activations keep the form
 * hidden.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
            // The flag is cleared at once, so only the next form of this type is hidden.
            if (FormOpener.HideSelection)
            {
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
            {
                // Writing "N" explicitly gives OnFormActivateBefore a value to read.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any exception while reading PF is ignored, and activation goes ahead without
                // changing visibility.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from other form types are not passed to this handler.
            return itemEvent.FormType == 1470000169;
        }
    }
}
