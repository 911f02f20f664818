/*
 * Checks the internal lead time typed into a row of the revision matrix while that cell is being
 * validated. The cell's text is checked by a shared conversion tool. If the check fails, an error
 * appears on the status bar and the bubble flag is set false.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "iLeadTime")
            {
                // Reads the cell's String, its displayed text, for the row being validated.
                var etb = (itemEvent.CurrentForm.Items.Item("idtRevMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("iLeadTime").Cells.Item(itemEvent.Row).Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(etb.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // The catch reports read or check errors but never sets the bubble flag
                    // itself.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
        }

    }
}
