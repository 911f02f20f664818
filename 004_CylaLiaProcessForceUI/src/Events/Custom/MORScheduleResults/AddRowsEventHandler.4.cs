/*
 * Handles events for forms of type "DORBEFEN_ADDMORROWS", which HandleEvent admits. A data
 * selection writes the chosen series ID and name into the form's "Data" table, and link presses in
 * the "AddRowGrd" grid open records related to the clicked row. Both handlers work on the same
 * "Data" data table.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_ADDMORROWS")]
    partial class AddRowsEventHandler : ApplicationItemEvent
    {
        #region Events

        public override void OnDataSelectionAfter(string formUid, DataSelectotEventArgs evArgs)
        {
            // The series is written only when exactly one value was selected; an empty or multiple
            // selection leaves the row unchanged.
            if (evArgs.Values.Count == 1)
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
                form.Select();
                DataTable dt = form.DataSources.DataTables.Item("Data");
                // Both columns come from the single selected entry and are written at evArgs.Row.
                dt.SetValue("Series", evArgs.Row, evArgs.Values.First().Value["SeriesID"].ToString());
                dt.SetValue("SeriesName", evArgs.Row, evArgs.Values.First().Value["SeriesName"].ToString());
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "ItemCode" || itemEvent.ColUID == "ItemName")
                {
                    var dataSource = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // The grid row is converted to a data table row index because the grid's
                    // displayed row and the table row can differ.
                    int row = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemCode = dataSource.GetValue("ItemCode", row);
                    var revision = dataSource.GetValue("Revision", row);
                    FormOpener.OpenBillOfMaterials(itemCode, revision);
                }
                if (itemEvent.ColUID == "Revision")
                {
                    var dataSource = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    int row = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemCode = dataSource.GetValue("ItemCode", row);
                    // Revision links open the item details form, whose code is looked up from the
                    // item code alone; the revision value is not read.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, itemCode), ObjectTypes.ItemDetails);
                }
                if (itemEvent.ColUID == "Routing")
                {
                    var dataSource = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    int row = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemCode = dataSource.GetValue("ItemCode", row);
                    var revision = dataSource.GetValue("Revision", row);
                    FormOpener.OpenBillOfMaterialsTechnology(itemCode, revision);
                }
            }
            finally
            {
                // This runs even if opening a form throws, so the default link action is always
                // suppressed, including for unhandled columns.
                SetBubbleEvent(false);
            }
        }
        #endregion Events

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ADDMORROWS";
        }
    }
}
