/*
 * Handles item events for form type 1470000169 so that a form opened while
 * FormOpener.HideSelection is set stays hidden. On load it adds a one-character user data source
 * "PF" holding "Y" for hidden or "N" for shown, and it clears the static flag. Each later
 * activation reads "PF" and hides the form again.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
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
                if (FormOpener.HideSelection)
                {
                    // The static flag is reset here so only this one opening is hidden, and "PF"
                    // keeps the choice on the form itself.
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any error while reading "PF" is swallowed, so activation goes on and the form
                // stays visible.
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 1470000169;
        }
    }
}
