/*
 * Before a cell in the "DueTime" column of matrix "3" is validated, the handler rewrites its text
 * through the shared time converter, and it stops the event if the result is empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.PanelManager;
using CylaLia.ProcessForce.API.Plugin;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Custom.MRP.MultiLevel;
using CylaLia.ProcessForce.UI.Windows.Custom.MRP.OrderRecommendation;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        // Set as the constructor of the class's other copy sets it.
        private bool guardIfAlreadyCheckingTheCell = true;

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "DueTime" && guardIfAlreadyCheckingTheCell)
            {
                // The flag is cleared so that any validate event raised while this handler is
                // writing the cell falls through without doing anything.
                guardIfAlreadyCheckingTheCell = false;
                SAPbouiCOM.Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific as SAPbouiCOM.Matrix;
                int col = 0;
                // This finds the index of the "DueTime" column. If several columns match, the last
                // one wins. If none match, index 0 is used.
                for (var i = 0; i < matrix.Columns.Count; i++)
                {
                    if (matrix.Columns.Item(i).UniqueID == "DueTime")
                    {
                        col = i;
                    }
                }
                dynamic editText = matrix.GetCellSpecific(col, itemEvent.Row);
                try
                {
                    bool validCell = false;
                    String formattedtime = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(editText.Value.ToString(), out validCell);

                    // An empty conversion result clears the cell and blocks the event, so the
                    // entry is not accepted.
                    if (string.IsNullOrEmpty(formattedtime))
                    {
                        editText.Value= string.Empty;
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        editText.Value= formattedtime;
                    }

                    return;
                }
                catch (Exception)
                {
                    // On any failure the event is blocked before the exception is rethrown.
                    SetBubbleEvent(false);
                    throw;
                }
                finally
                {
                    // The flag is restored here on every exit, including the early return and
                    // exceptions.
                    guardIfAlreadyCheckingTheCell = true;
                }
            }
           
        }
       
    }
}
