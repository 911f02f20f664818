/*
 * Turns the one-shot FormOpener.HideSelection flag into per-form state: on load each selection
 * form gets a one-character user data source PF set to Y or N, and a Y form is hidden at load and
 * again before each activation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    partial class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);

            if (CylaLia.ProcessForce.API.UI.FormOpener.HideSelection)
            {
                // Clearing the flag limits hiding to this one form; DisableBack tells the content
                // list handler to hide its item on its next load.
                CylaLia.ProcessForce.API.UI.FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception here is ignored and the form keeps its current visibility.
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
            return itemEvent.FormType == 1470000169;
        }
    }
}
