/*
 * Keeps a type 46 form hidden when it is opened with FormOpener.HideSelection set. The load
 * handler records that choice in a one-character user data source "PF", and the activate handler
 * reads it back to hide the form again.
 */
using System;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler:CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // "PF" is added before the try so both branches and OnFormActivateBefore can rely on
            // it.
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT,1 );
            try
            {
                if (FormOpener.HideSelection)
                {
                    // The static flag is cleared here, so only this one opening is hidden.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormActivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Errors reading "PF" are ignored, so activation goes on unchanged.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                    itemEvent.CurrentForm.Visible = false;
            }
            catch { }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Restricts handling to form type 46, the value also given to EnableEvent.
                return (itemEvent.FormType == 46);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
