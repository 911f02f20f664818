/*
 * Opens a report form listing the routing operations bound to one manufacturing order component,
 * triggered from a context menu on the operation bind form's grids. A menu click goes through
 * OnMenuClickAfter, which decodes the grid and row from the menu UID and reads that row's base
 * line and item type. It then looks up the component's full quantity in the order stored in
 * FormDataHolder under "udo". When the quantity is non-zero, a "DORBEFEN_MOOBREP" form is loaded,
 * filled, and given links back to the parent form and the order. A second overload does the same
 * from an explicit form, row and grid id, and releases the UI objects afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal class ManufacturingOrderOperationBindContextMenuEventHandler : ApplicationContextMenuEvent

    {
        /// <summary>
        /// Only menu UIDs starting with "_MOBindAOFCR" are handled; every other menu click is
        /// ignored here.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("_MOBindAOFCR"))
                OpenAllOperationsForComponentReport(menuEvent);
        }

        private void OpenAllOperationsForComponentReport(PMenuEvent menuEvent)
        {
            try
            {
                Double fullQuantity = 0;
                // The UID ends with a one-letter grid code after the row number, e.g.
                // "_MOBindAOFCR12I" gives grid "I" and index 12; a non-numeric middle makes
                // Convert throw, and the catch below registers that error.
                string grid = menuEvent.MenuUID.Substring(menuEvent.MenuUID.Length - 1);
                int index = Convert.ToInt32(menuEvent.MenuUID.Substring(0, menuEvent.MenuUID.Length - 1).Replace("_MOBindAOFCR", ""));
                Items gridItemOut = menuEvent.CurrentForm.Items;
                // "I" selects the selected-input grid; any other letter selects the
                // selected-output grid.
                Grid gridObject = (grid == "I") ? gridItemOut.Item("OBSelInGrd").Specific : gridItemOut.Item("OBSelOutGr").Specific;
                DataTable dtGrid = gridObject.DataTable;
                // The decoded index is read directly as a data table row.
                int baseLine = dtGrid.GetValue("U_BaseLine", index);
                string itemType = dtGrid.GetValue("U_ItemType", index);
                // This initial value is overwritten by the out parameter; only the boolean result
                // decides whether to continue.
                ManufacturingComponentType manufacturingComponentType = ManufacturingComponentType.Input;
                // An unrecognised item type code ends the handler without any message.
                if (GetManufacturingComponentType(itemType, out manufacturingComponentType))
                {
                    // The order was stored under the bind form's UniqueID with the key "udo".
                    IManufacturingOrder udo = (IManufacturingOrder)FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "udo");
                    fullQuantity = GetFullQuantityOfMOComponent(udo, itemType, baseLine);
                    // Zero means either the component line was not found or its result is zero; in
                    // both cases no report opens and no message is shown.
                    if (fullQuantity != 0)
                    {
                        Form activeForm = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                        activeForm.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
                        ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(activeForm, udo, udo.RoutingOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine).ToList(), fullQuantity);
                        // The report form stores the parent form's id and the order under its own
                        // UniqueID so it can refer back to them.
                        FormDataHolder.SetResource(activeForm.UniqueID, "parentForm", menuEvent.CurrentForm.UniqueID);
                        FormDataHolder.SetResource(activeForm.UniqueID, "MO", udo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are registered rather than rethrown, so a failure never escapes the menu
                // event.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Maps the two-letter grid codes to component types; any other value, including null,
        /// returns false and sets Input.
        /// </summary>
        public static bool GetManufacturingComponentType(string itemType, out ManufacturingComponentType manufacturingComponentType)
        {
            switch (itemType)
            {
                case "IT":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Item;
                        return true;
                    }
                case "CP":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Cooproduct;
                        return true;
                    }
                case "SC":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Scrap;
                        return true;
                    }
                case "PH":
                    {
                        manufacturingComponentType = ManufacturingComponentType.Phantom;
                        return true;
                    }
                default:
                    {
                        manufacturingComponentType = ManufacturingComponentType.Input;
                        return false;
                    }
            }
        }

        /// <summary>
        /// Accepts both two-letter codes and full type names, and returns U_Result of the first
        /// line in the matching collection whose U_LineNum equals baseLine; e.g. "SC" with baseLine
        /// 2 returns the result of the first scrap line numbered 2.
        /// </summary>
        public static double GetFullQuantityOfMOComponent(IManufacturingOrder udo, string itemType, int baseLine)
        {
            switch (itemType)
            {
                case "IT":
                case "Item":
                    {
                        // Any guards First from throwing when no line matches.
                        if (udo.Items.Any(x => x.U_LineNum == baseLine))
                            return udo.Items.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
                case "CP":
                case "Cooproduct":
                    {
                        if (udo.Coproducts.Any(x => x.U_LineNum == baseLine))
                            return udo.Coproducts.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
                case "SC":
                case "Scrap":
                    {
                        if (udo.Scraps.Any(x => x.U_LineNum == baseLine))
                            return udo.Scraps.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
                case "PH":
                case "Phantom":
                    {
                        if (udo.Phantoms.Any(x => x.U_LineNum == baseLine))
                            return udo.Phantoms.First(x => x.U_LineNum == baseLine).U_Result;
                        break;
                    }
            }
            // Reached when no line matches or the type is unrecognised, so 0 stands for both "not
            // found" and a genuine zero result.
            return 0;
        }

        /// <summary>
        /// Takes the form, grid row id and grid id directly, and supports both the selected grids
        /// and the plain input/output grids.
        /// </summary>
        void OpenAllOperationsForComponentReport(SAPbouiCOM.Form form, string rowId, string gridId)
        {

            try
            {
                var items = form.Items;
                var item = items.Item(gridId);
                var specGrid = (Grid)item.Specific;
                var dt = specGrid.DataTable;
                try
                {
                    var ID_RULE = "";
                    // Selected grids hold the type in "U_ItemType" and input/output grids in
                    // "ItemType"; any other grid id leaves ID_RULE empty, so the method does
                    // nothing.
                    switch (gridId)
                    {
                        case "OBSelInGrd":
                        case "OBSelOutGr":
                            ID_RULE = "U_ItemType";
                            break;
                        case "OBInptGrd":
                        case "OBOutGrd":
                            ID_RULE = "ItemType";

                            break;
                    }

                    // rowId is a grid row number and is mapped to the underlying data table row; a
                    // negative result skips the rest.
                    var row = specGrid.GetDataTableRowIndex(Convert.ToInt32(rowId));


                    if (!string.IsNullOrEmpty(ID_RULE) && row >= 0)
                    {
                        int BaseLineID = dt.GetValue("U_BaseLine", row);
                        string cType = dt.GetValue(ID_RULE, row);
                        ManufacturingComponentType compType;

                        // If ManufacturingComponentTypeConverter.Convert returns false, the method
                        // ends without a message.
                        if (ManufacturingComponentTypeConverter.Convert(cType, out compType))
                        {
                            IManufacturingOrder mo = FormDataHolder.GetResource(form.UniqueID, "udo");

                            // The raw grid value is passed on as the type, so
                            // GetFullQuantityOfMOComponent must recognise whatever form that
                            // column holds.
                            var compQty = (decimal)GetFullQuantityOfMOComponent(mo, cType, BaseLineID);
                            // A zero quantity shows a short translated status bar message; the
                            // return still runs the finally block below.
                            if (compQty == 0)
                            {
                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_ComponentQuantityIsZero"), BoMessageTime.bmt_Short, false);
                                return;
                            }
                            var openedForm = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                            openedForm.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
                            // This FillTheForm overload takes the component type, quantity and
                            // base line instead of a prefiltered operation list.
                            ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(openedForm, mo,compType, compQty, BaseLineID,
                                "");
                            FormDataHolder.SetResource(openedForm.UniqueID, "parentForm", form.UniqueID);
                            FormDataHolder.SetResource(openedForm.UniqueID, "MO", mo);
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including the early return and exceptions, and releases
                    // the data table, grid, item and items collection before the outer catch
                    // handles any error.
                    Memory.ReleaseComObject(new object[] { dt, specGrid, item, items });
                }
            }
            catch (Exception e)
            {
                // Errors are registered the same way as on the menu path and are not rethrown.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }


        }
    }
}
