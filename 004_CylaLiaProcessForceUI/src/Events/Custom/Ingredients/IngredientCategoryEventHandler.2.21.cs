/*
 * Handles item events for the ingredient-category matrix (item "10000096") on a form. A changed
 * activity cell (DORBEFEN_Act or DORBEFEN_ActTr) fills that row's warehouse by a per-column
 * routine, either when focus leaves the cell or when a combo value is selected. Clicking an
 * activity cell first rebuilds its combo list from the column's valid values. Double-clicking the
 * DORBEFEN_Transfer cell opens an ingredient manager for that row.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{

    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged limits the fill to edits that actually changed the value, so tabbing
            // through a cell does not refill the warehouse.
            if (itemEvent.ItemChanged && (itemEvent.ColUID == "DORBEFEN_Act" || itemEvent.ColUID == "DORBEFEN_ActTr"))
            {
                var form = Application.SBO_Application.Forms.Item(itemEvent.FormUID);
                var matrix = (SAPbouiCOM.Matrix)form.Items.Item("10000096").Specific;

                try
                {
                    // DORBEFEN_Act and DORBEFEN_ActTr each have their own fill routine, and the outer
                    // condition guarantees one of the two columns.
                    if (itemEvent.ColUID == "DORBEFEN_Act")
                        FindAndFillWarehouseUsingActivity(matrix, itemEvent.Row);
                    else
                        FindAndFillWarehouseUsingActivityTransfer(matrix, itemEvent.Row);
                }
                catch (System.Exception ex)
                {
                    // Any error from the fill routines is shown to the user in a message box
                    // instead of escaping the event handler.
                    Application.SBO_Application.MessageBox(ex.Message);
                }
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Uses the same guard and dispatch as losing focus, so picking a combo value fills the
            // warehouse at once.
            if (itemEvent.ItemChanged && (itemEvent.ColUID == "DORBEFEN_Act" || itemEvent.ColUID == "DORBEFEN_ActTr"))
            {
                var form = Application.SBO_Application.Forms.Item(itemEvent.FormUID);
                var matrix = (SAPbouiCOM.Matrix)form.Items.Item("10000096").Specific;
                try
                {
                    if (itemEvent.ColUID == "DORBEFEN_Act")
                        FindAndFillWarehouseUsingActivity(matrix, itemEvent.Row);
                    else
                        FindAndFillWarehouseUsingActivityTransfer(matrix, itemEvent.Row);
                }
                catch (System.Exception ex)
                {
                    Application.SBO_Application.MessageBox(ex.Message);
                }
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = Application.SBO_Application.Forms.Item(itemEvent.FormUID);
            var matrix = (SAPbouiCOM.Matrix)form.Items.Item("10000096").Specific;
            // Row > 0 limits this to clicks on a data row of an activity column.
            if (itemEvent.Row > 0 && (itemEvent.ColUID == "DORBEFEN_Act" || itemEvent.ColUID == "DORBEFEN_ActTr"))
            {
                var matrixColumn = (SAPbouiCOM.Column)matrix.Columns.Item(itemEvent.ColUID);
                var matrixCell = matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row);
                var combobox = (SAPbouiCOM.ComboBox)matrixCell;
                // Removes entries by index from last to first, so each removal leaves the lower
                // indices still valid.
                for (var j = combobox.ValidValues.Count - 1; j >= 0; j--)
                {
                    combobox.ValidValues.Remove(j, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                var validValues = matrixColumn.ValidValues;
                var sourceCount = validValues.Count;
                var destinationCount = combobox.ValidValues.Count;
                // Only column values at or beyond the cell's current count are copied. For
                // example, if the column holds 3 values and the cell was just cleared to 0, i runs
                // from 0 to 2 and all three are added.
                if (sourceCount > destinationCount)
                    for (var i = destinationCount; i < sourceCount; i++)
                    {

                        combobox.ValidValues.Add(validValues.Item(i).Value, validValues.Item(i).Description);

                    }
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = Application.SBO_Application.Forms.Item(itemEvent.FormUID);
            var matrix = (SAPbouiCOM.Matrix)form.Items.Item("10000096").Specific;
            if (itemEvent.ColUID == "DORBEFEN_Transfer" && itemEvent.Row > 0)
            {
                // Reads the row's DORBEFEN_Idg and DORBEFEN_UIdg cell values, which are passed to
                // the manager.
                var idg = matrix.Columns.Item("DORBEFEN_Idg").Cells.Item(itemEvent.Row).Specific.Value;
                var usingIdg = matrix.Columns.Item("DORBEFEN_UIdg").Cells.Item(itemEvent.Row).Specific.Value;
                var manager = new CylaLia.ProcessForce.UI.Forms.Production.WMS.IngredientManager(null, idg, usingIdg, form);
                // Registers this form's UniqueID as the manager's caller before it is shown.
                manager.SetCaller(form.UniqueID);
                manager.Show();
            }
        }

        /// <summary>
        /// Left empty, so this handler adds nothing when a matrix link is pressed.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
