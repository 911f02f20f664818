/*
 * Rejects invalid lead-time values typed into the revision matrix: before a lead-time cell is
 * validated, its text is checked, and on failure an error shows on the status bar and the event is
 * cancelled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the lead-time column of this matrix is checked; every other item passes
                // unchanged.
                if (itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "iLeadTime")
                {
                    var cell = ((itemEvent.CurrentForm.Items.Item("idtRevMtx").Specific as Matrix).Columns.Item("iLeadTime").Cells.Item(itemEvent.Row).Specific as EditText);
                    try
                    {
                        if (!Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(cell.String))
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Cancelling the event keeps the invalid value from being accepted.
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from reading or checking the cell are reported here and not
                        // rethrown, so the event is not cancelled.
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
