/*
 * Recalculates derived values on the maintenance order form after a watched field or grid cell is
 * validated. OnValidateAfter runs only for changed items listed in ItemsToValidate. It freezes the
 * form, fills a maintenance order document from the form, and updates it. For most grids that
 * means recomputing a row's TotalHours as Quantity times Hours. For the schedule fields it means
 * resetting the default end date. The document is then written back to the form. The route
 * material and tool grids are instead recalculated directly in their form data tables by the two
 * private helpers and then reloaded. HandleEvent restricts all of this to one form type.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using MaintenanceOrderDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    [EnableEvent("DORBEFEN_MainOrd")]
    internal partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Unchanged items, and items not in ItemsToValidate, skip the whole load and
            // write-back cycle.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var Form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while it is loaded, changed and
                    // written back. The finally block unfreezes it even if a step throws.
                    Form.Freeze(true);
                    IMaintenanceOrder mainOrder = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFC_MAINORDUDO);
                    // The document must be filled from the form before the switch, because every
                    // case edits this object rather than the form.
                    mainOrder.LoadFromForm(Form, true);
                    switch (itemEvent.ItemUID)
                    {
                        case "DORBEFEN_MTR3":
                            {
                                switch (itemEvent.ColUID)
                                {
                                    case "Quantity":
                                    case "Hours":
                                        mainOrder.Materials.SetCurrentLine(itemEvent.Row - 1);
                                        mainOrder.Materials.U_TotalHours = mainOrder.Materials.U_Quantity * mainOrder.Materials.U_Hours;
                                        break;
                                }
                                break;
                            }
                        case "DORBEFEN_MTR4":
                            {
                                switch (itemEvent.ColUID)
                                {
                                    case "Quantity":
                                    case "Hours":
                                        // Same 1-based to 0-based mapping and Quantity times Hours
                                        // product as the DORBEFEN_MTR3 case, applied to the tool
                                        // lines.
                                        mainOrder.Tools.SetCurrentLine(itemEvent.Row - 1);
                                        mainOrder.Tools.U_TotalHours = mainOrder.Tools.U_Quantity * mainOrder.Tools.U_Hours;
                                        break;
                                }
                                break;
                            }
                        case "CurrMat":
                            {
                                switch (itemEvent.ColUID)
                                {
                                    case "Quantity":
                                    case "Hours":
                                    // The helper writes TotalHours into the CurrMat data table.
                                    // LoadRouteMaterials then refreshes the route materials on the
                                    // form.
                                    RecalculeteRouteMaterialsTotalHours(Form, itemEvent.Row);
                                        MaintenanceOrderUITools.LoadRouteMaterials(Form, true);
                                        break;
                                }
                                break;
                            }
                        case "CurrTools":
                            {
                                switch (itemEvent.ColUID)
                                {
                                    case "Quantity":
                                    case "Hours":
                                    RecalculeteRouteToolsTotalHours(Form, itemEvent.Row);
                                        MaintenanceOrderUITools.LoadRouteTools(Form, true);
                                        break;
                                }
                                break;
                            }
                        case "MoDurTbx":
                        case "HpDTbx":
                        case "SchStDtTbx":
                        case "SchStTmTbx":
                            (mainOrder as MaintenanceOrderDocument).SetDefaultEndDate();
                            break;
                    }
                    // This runs for every validated item, including column changes that matched no
                    // case, so the form always shows the document's current state.
                    mainOrder.LoadToForm(Form);
                }
                finally
                {
                    Form.Freeze(false);
                    // Releases the COM reference taken from itemEvent.CurrentForm. This happens
                    // only after unfreezing.
                    Memory.ReleaseComObject(Form);
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for forms whose type is DORBEFEN_MainOrd.
            return itemEvent.FormTypeEx == "DORBEFEN_MainOrd";
        }

        /// <summary>
        /// Works on the CurrMat matrix and its like-named data table. rowNo is the 1-based row from
        /// the event. For row 2 with Hours 3 and Quantity 4, index 1 gets TotalHours 12.
        /// </summary>
        private void RecalculeteRouteMaterialsTotalHours(Form form, int rowNo)
        {
            Items items = form.Items;
            Item item = items.Item("CurrMat");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("CurrMat");
            DataRows dataRows = dataTable.Rows;
            try {
                // Flushing first moves the value just typed into the data table; without it
                // GetValue would read the value from before the edit.
                matrix.FlushToDataSource();
                // When rowNo is above the row count, nothing is recalculated. The finally
                // block still releases every COM object.
                if (rowNo > dataRows.Count) return;
                double hours = dataTable.GetValue("Hours", rowNo - 1);
                double quantity = dataTable.GetValue("Quantity", rowNo - 1);
                dataTable.SetValue("TotalHours", rowNo - 1, hours * quantity);
                // Reloads the matrix from the data table so the new TotalHours becomes visible.
                matrix.LoadFromDataSourceEx(false);
            }
            finally {
                // COM objects are released in reverse order of acquisition. Because this is in
                // finally, the early return above also releases them.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

         /// <summary>
         /// Mirrors the materials helper for the CurrTools matrix and data table, including the
         /// flush, the bounds check and the release order.
         /// </summary>
         private void RecalculeteRouteToolsTotalHours(Form form, int rowNo)
        {
            Items items = form.Items;
            Item item = items.Item("CurrTools");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("CurrTools");
            DataRows dataRows = dataTable.Rows;
            try {
                matrix.FlushToDataSource();
                // A row beyond the data table's count leaves TotalHours untouched.
                if (rowNo > dataRows.Count) return;
                double hours = dataTable.GetValue("Hours", rowNo - 1);
                double quantity = dataTable.GetValue("Quantity", rowNo - 1);
                // The data table index is rowNo - 1. For example, row 1 with Hours 2 and Quantity
                // 5 stores 10 at index 0.
                dataTable.SetValue("TotalHours", rowNo - 1, hours * quantity);
                matrix.LoadFromDataSourceEx(false);
            }
            finally {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
