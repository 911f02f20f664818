/*
 * Opens the all-operations-for-component report from the operation-bind form's context menu after
 * a menu click whose UID starts with "_MOBindAOFCR". The UID carries the clicked grid row and grid
 * id. These pick the component's base line and item type from that grid's data table. The
 * component's full quantity comes from the manufacturing order stored for the form. The report
 * form is then filled and linked back to its parent form and that order.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindContextMenuEventHandler
        : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("_MOBindAOFCR"))
            {
                OpenAllOperationsForComponentReport(menuEvent);
            }
        }

        void OpenAllOperationsForComponentReport(PMenuEvent menuEvent)
        {
            // The UID is expected as prefix|rowId|gridId, e.g. "_MOBindAOFCR|3|OBInptGrd" gives
            // rowId "3" and gridId "OBInptGrd". A UID with fewer parts throws here, outside the
            // try block of the called overload.
            var arr = menuEvent.MenuUID.Split('|');
            var rowId = arr[1];
            var gridId = arr[2];
            OpenAllOperationsForComponentReport(menuEvent.CurrentForm, rowId, gridId);
        }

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
                    // Selection grids keep the component type in U_ItemType, input and output
                    // grids in ItemType. Any other grid id leaves ID_RULE empty, so nothing opens.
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

                    // Maps the grid row taken from the UID to its data table row. A negative
                    // result means there is no data row to read.
                    var row = specGrid.GetDataTableRowIndex(Convert.ToInt32(rowId));


                    if (!string.IsNullOrEmpty(ID_RULE) && row >= 0)
                    {
                        int BaseLineID = dt.GetValue("U_BaseLine", row);
                        string cType = dt.GetValue(ID_RULE, row);
                        ManufacturingComponentType compType;

                        // Only types the converter recognises go on. The raw type string is still
                        // what is passed to the quantity lookup.
                        if (ManufacturingComponentTypeConverter.Convert(cType, out compType))
                        {
                            IManufacturingOrder mo = FormDataHolder.GetResource(form.UniqueID, "udo");

                            var compQty = (decimal)mo.GetFullQuantityOfMOComponent(cType, BaseLineID);
                            // A zero quantity ends with a short status bar message and no report
                            // form.
                            if (compQty == 0)
                            {
                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_ComponentQuantityIsZero"), BoMessageTime.bmt_Short, false);
                                return;
                            }
                            var openedForm = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                            openedForm.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
                            ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(openedForm, mo,compType, compQty, BaseLineID,
                                "");
                            // The parent form id and order are stored after filling, keyed by the
                            // new form's unique id.
                            FormDataHolder.SetResource(openedForm.UniqueID, "parentForm", form.UniqueID);
                            FormDataHolder.SetResource(openedForm.UniqueID, "MO", mo);
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including the early return for zero quantity.
                    Memory.ReleaseComObject(new object[] { dt, specGrid, item, items });
                }
            }
            catch (Exception e)
            {
                // Errors from the COM calls, the row id conversion or the report filling are
                // registered here rather than thrown to the caller.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }


        }
    }
}
