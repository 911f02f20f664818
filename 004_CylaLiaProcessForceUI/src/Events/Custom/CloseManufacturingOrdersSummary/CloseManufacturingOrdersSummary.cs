/*
 * Handles item events for the "DORBEFEN_MORS" form, whose HandleEvent check admits only that form
 * type. Pressing "ok" closes the form. Pressing a link in the "MorNum" column of the "summaryDG"
 * grid reads the row's number, looks up its DocEntry and opens that document form.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.UDO;
using System;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Lookups;
using CylaLia.ProcessForce.API;
using CylaLia.Core;
using CylaLia.Core.UI.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Exceptions;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Grid;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.DataAccess;

using Newtonsoft.Json;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSummary
{
    [EnableEvent("DORBEFEN_MORS")]
    public class CloseManufacturingOrdersSummary : ApplicationItemEvent
    {
        public CloseManufacturingOrdersSummary()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("ok")) {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!itemEvent.ItemUID.Equals("summaryDG")) { return; }
                // Only links in the MorNum column go on, so links in other columns keep their
                // normal behaviour.
                if (!itemEvent.ColUID.Equals("MorNum")) { return; }

                var grid = itemEvent.CurrentForm.Items.Item("summaryDG").Specific as Grid;
                
                // The event row is a grid row, which can differ from the data table row when the
                // grid is sorted or grouped, so it is mapped first.
                int row = grid.GetDataTableRowIndex(itemEvent.Row);
                var value1 = grid.DataTable.Columns.Item("MorNum").Cells.Item(row).Value;
                string morNumber = ConvertDynamicToString(value1);
                // Looks up DocEntry in @DORBEFEN_OMOR by matching DocNum against the number read
                // from the cell.
                int docEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocEntry", "DocNum", morNumber);
                FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.MOR);
                // Called only after the form has been opened, and passes false.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORS");
        }

        private string ConvertDynamicToString(dynamic dynamicParameter)
        {
            // The cell value is dynamic, so ToString binds at run time, and a null value throws
            // here.
            return dynamicParameter.ToString();
        }
    }
}
