/*
 * Keeps form type 46 hidden when it was opened with a pending hide request. On load it adds a
 * one-character user data source "PF" and records "Y" or "N" in it. Before each later activation,
 * a form marked "Y" is hidden again.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using Type = SAPbouiCOM.BoDataType;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", Type.dt_SHORT_TEXT, 1);
            // The flag is cleared at once, so only the next loaded form is hidden.
            if (FormOpener.HideSelection)
            {
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
                return;
            }
            itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // If reading "PF" throws, the empty catch discards the error and activation
                // continues.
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
            // Accepts only events whose form type is 46.
            return itemEvent.FormType == 46;
        }
    }
}
