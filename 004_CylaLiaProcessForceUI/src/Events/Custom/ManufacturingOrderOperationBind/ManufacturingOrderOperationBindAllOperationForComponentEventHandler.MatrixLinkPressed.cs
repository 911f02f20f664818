/*
 * Handles link-arrow presses in the "Routing" and "OprCode" columns of a grid on
 * "DORBEFEN_MOOBREP" forms. HandleEvent restricts the handler to that form type. For either
 * column, the before-handler reads the clicked row's code from the form's "Data" data table,
 * resolves it to an entry, and opens the matching master data form. The default link action is
 * cancelled on every press.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    #region Using Directives
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    #endregion

    internal partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ColUID)
                {
                    case ("Routing"):
                        Grid Matrix = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        DataTable Data = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        // Maps the clicked grid row to its data table row, so the value read
                        // belongs to the row the user clicked.
                        int GridRowIndex = Matrix.GetDataTableRowIndex(itemEvent.Row);
                        // ReSharper disable once RedundantCast
                        string rtdCode = ((string)Data.GetValue("Routing", GridRowIndex));
                        // Resolves the routing code shown in the grid to an entry with a query on
                        // @DORBEFEN_ORTG, and that entry is the key the form opener receives.
                        var rtgEntry = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORTG", "Code", "U_RtgCode", (object)rtdCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.Routing, true);
                        break;

                    case ("OprCode"):
                        Grid Matrix1 = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        DataTable Data1 = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        int GridRowIndex1 = Matrix1.GetDataTableRowIndex(itemEvent.Row);
                        // ReSharper disable once RedundantCast
                        string oprCode = ((string)Data1.GetValue("OprCode", GridRowIndex1));
                        // Operation codes are resolved by a helper rather than by a direct query.
                        string oprEntry = API.Tools.ItemUtils.Technology.GetOperationCode("", oprCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", oprEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.Operation, false);
                        break;
                }
            }
            finally
            {
                // Runs in finally, so the default link action is cancelled even when a lookup or
                // form opening throws, and also for columns outside the two cases.
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Any other form type is left to default link handling.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_MOOBREP");
        }
    }
}
