/*
 * Checks time entries typed into the DueTime column of matrix "3" before SAP accepts them. A
 * converted value replaces the typed text; an empty result clears the cell and cancels the event.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.ErrorHandling;
using CylaLia.ProcessForce.Forms.Front.Events.Custom.MRP.OrderRecommendation.DataHandlers;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        [LogExceptions]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared while the cell is checked and rewritten, so any validate event
            // raised during that work is skipped rather than handled again.
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "DueTime" && guardIfAlreadyCheckingTheCell)
            {
                guardIfAlreadyCheckingTheCell = false;
                var matrix = itemEvent.CurrentForm.Items.Item("3").Specific as Matrix;

                // Stays 0 if no column has the DueTime ID; if several match, the last one wins.
                int col = 0;
                for (int i = 0; i < matrix.Columns.Count; i++)
                    if (matrix.Columns.Item(i).UniqueID == "DueTime") col = i;
                dynamic myCell = matrix.GetCellSpecific(col, itemEvent.Row);
                try
                {
                    bool newFormat = false;
                    string value = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(myCell.Value.ToString(), out newFormat);
                    // An empty result marks the entry as invalid, and cancelling the bubble keeps
                    // SAP from accepting it.
                    if (string.IsNullOrEmpty(value))
                    {
                        myCell.Value = string.Empty;
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        myCell.Value = value;
                    }
                }
                catch (Exception ex)
                {
                    var e = ex.Message;
                    SetBubbleEvent(false);
                    throw;
                }
                finally
                {
                    // Restored on every path, exceptions included, so later edits are checked
                    // again.
                    guardIfAlreadyCheckingTheCell = true;
                }
            }
        }
    }
}
