/*
 * Hides a selection form when another part of the program asks for it, and keeps it hidden later.
 * On load, the one-shot FormOpener.HideSelection flag is stored as "Y" or "N" in the form's "PF"
 * data source; each later activation reads it and hides the form again on "Y".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    [PostSharp.Patterns.Diagnostics.LogThrownExceptions,
    PostSharp.Patterns.Diagnostics.Log,
    PostSharp.Patterns.Diagnostics.Extended(IsDebugEnabled = true)]
    class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // "PF" is created before either branch writes it, and OnFormActivateBefore reads it
            // later.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
            if (FormOpener.HideSelection)
            {
                // Reset at once, so only this load is hidden and the next opening shows the form.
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
                // If reading "PF" fails, the empty catch leaves the form's visibility as it is.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch { }
        }



        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only for form type 1470000169 and false for any other.
            bool BubbleEvent = itemEvent.FormType == 1470000169;
           
            return BubbleEvent;
        }
    }
}
