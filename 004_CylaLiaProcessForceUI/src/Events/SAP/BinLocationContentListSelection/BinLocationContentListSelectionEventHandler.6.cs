/*
 * Hides a bin location content selection form when another part of the program requests it.
 * FormOpener.HideSelection is read once at load, and the choice is stored on the form in the
 * one-character "PF" data source. Later activations read "PF", so the form stays hidden for as
 * long as it is open.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    [Log]
    class BinLocationContentListSelectionEventhandler: ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);

            // The flag is reset here so that only the next form opened is hidden, not later ones.
            if (FormOpener.HideSelection)
            {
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
                // "Y" was written at load, and hiding the form again on each activation keeps it
                // invisible after it regains focus.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits handling to the same form type named in the EnableEvent attribute.
            return itemEvent.FormType == 1470000169;
        }
    }

}
