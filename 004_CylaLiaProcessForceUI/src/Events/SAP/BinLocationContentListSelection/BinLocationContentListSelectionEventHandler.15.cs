/*
 * Hides form type 1470000169 on demand: when FormOpener.HideSelection is set at load, the request
 * is consumed, the form hidden and a "Y" flag stored on it. Each later activation reads that flag
 * and hides the form again.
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
            try
            {
                // The one-character "PF" data source stores the hidden state on the form itself,
                // so later events need not consult the static flag.
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
                if (FormOpener.HideSelection)
                {
                    // Reset here, so only this one load consumes the request.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
            catch (System.Exception)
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
                    // Errors reading "PF" are swallowed so activation proceeds.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    {
                        itemEvent.CurrentForm.Visible = false;
                    }
                }
                catch { }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Same form type as the EnableEvent attribute.
                return itemEvent.FormType == 1470000169;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
