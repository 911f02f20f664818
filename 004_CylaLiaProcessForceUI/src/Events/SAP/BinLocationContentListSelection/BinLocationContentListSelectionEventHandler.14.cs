/*
 * Hides a form of the matched type when a static flag on FormOpener requests it, and stores that
 * choice as "Y" or "N" in a one-character user data source named "PF". Load sets the value, and
 * each later activation reads it back so the form stays hidden.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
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
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
                if (FormOpener.HideSelection)
                {
                    // The flag is cleared at once, so only the next form that loads is hidden.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;

                }
                else
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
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
                // Item throws if "PF" is absent, and the empty catch lets activation go on.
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
          
            // Only events whose form type matches the attribute's number are handled.
            return itemEvent.FormType == 1470000169;
        }
    }
}
