/*
 * Handles form type 1470000169 and can open it hidden when the shared FormOpener.HideSelection
 * flag asks for it. On load, a one-character user data source named PF records "Y" for a hidden
 * opening or "N" otherwise, and each activation reads PF to keep a hidden form invisible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
                if (API.UI.FormOpener.HideSelection)
                {
                    // The flag is cleared at once, so only this opening is hidden and later
                    // openings show normally.
                    API.UI.FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
                }
            }
            catch (Exception e)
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
                    // If PF cannot be read, the inner catch ignores the error and visibility is
                    // left unchanged.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    {
                        itemEvent.CurrentForm.Visible = false;
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the form type given in the EnableEvent attribute.
            return itemEvent.FormType == 1470000169;
        }
    }
}
