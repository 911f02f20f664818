/*
 * Hides the type 46 form when other code has requested it through FormOpener.HideSelection. The
 * load handler records that choice in a one-character form data source "PF", so each later
 * activation can hide the form again.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using static CylaLia.Core.UI.DataSources.Common;
using static CylaLia.Core.UI.ControlID.Common;
using static CylaLia.Core.UI.CommonMethods;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
            // The flag is reset straight away, so one request hides only the next load of this
            // form.
            if (FormOpener.HideSelection)
            {
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // PF holds "Y" only when the load hid the form, and the form is hidden again on
                // every activation before it runs.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits handling to forms of type 46, the same value given to EnableEvent.
            return itemEvent.FormType == 46;
        }
    }
}
