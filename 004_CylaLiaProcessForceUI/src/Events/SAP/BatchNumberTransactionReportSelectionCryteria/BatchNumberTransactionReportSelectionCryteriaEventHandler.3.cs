/*
 * Keeps form type 46 hidden when another part of the program asks for it to open without its
 * selection screen. On load, the handler reads and resets the one-shot FormOpener.HideSelection
 * flag, stores the result in a form user data source named PF and sets DisableBack. Each later
 * activation reads PF back so a hidden form stays hidden.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.ProductionOrderDropInformation;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("46")]
    internal class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        // Raised when the selection screen was opened hidden: the report then hides its Back button once.
        internal static bool DisableBack;

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // PF is added on load so the activate handler can look it up later; it holds Y or
                // N.
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
                if (FormOpener.HideSelection)
                {
                    // The flag is reset first so only this one opening is hidden, and the next
                    // form of this type opens normally.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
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
                try
                {
                    // A form marked Y is hidden again on each activation, and any failure to read
                    // PF is ignored.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                        itemEvent.CurrentForm.Visible = false;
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
            try
            {
                // Only form type 46 is handled, the same type named in the EnableEvent attribute.
                return itemEvent.FormType == 46;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
