/*
 * Handles two context-menu actions on a manufacturing order form. Each action loads the form into
 * a newly created IManufacturingOrder document, changes one line there, and writes the document
 * back to the form. The delete action removes a resource property line, using the grid row taken
 * from the menu UID's number. It then rebuilds the "ResPropDT" grid from the form's DB data
 * source. The explode action explodes a phantom on the item line held in
 * ManufacturingOrderContextMenuInitializer.RowNr.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.SalesOpportunity;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Tools.ManufacturingOrder;
using CylaLia.ProcessForce.Roles;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Scrap;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Resources;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.BillOfMaterials;
using CylaLia.Core.UI.StatusBar;
using CylaLia.Core.UI.UserFormSettings;
using CylaLia.ProcessForce.Codes;
using CylaLia.ProcessForce.UI.Resources;
using CylaLia.ProcessForce.API.Items.Routings;
using CylaLia.Threading;
using CylaLia.Core;
using CylaLia.Core.UI.Elements;
using CylaLia.Core.Other.ProgressBar;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Methods.ManufacturingOrder;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.Scheduling.CustomizedEventsArgs;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Helpers;
using static CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderEventHandler;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Helpers.Forms;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        private void DelRowOnResourcePropertiesGrid(PMenuEvent menuEvent)
        {
            var currentForm = menuEvent.CurrentForm;
            try
            {
                currentForm.Freeze(true);

                // Called before the document is read from the form, so the load sees whatever this
                // call stores.
                ManufacturingOrderEventHandler.SaveAllDataTables(currentForm, false);

                // The menu UID carries the grid row index: "3_MOResPrpDel" becomes row 3.
                // int.Parse throws if the remainder is not numeric, and the exception leaves this
                // method after the finally block unfreezes the form.
                var menuIdArr = int.Parse(menuEvent.MenuUID.Replace("_MOResPrpDel", ""));
                var manufacturingOrder = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder);
                (manufacturingOrder as UIUDOBean).LoadFromForm(currentForm);

                var dt = currentForm.DataSources.DataTables.Item("ResPropDT");

                // These keys are read before the table is cleared. Four of them identify the
                // document line to delete, and the routing, operation and resource keys are reused
                // below for the rebuilt grid.
                string routing = dt.GetValue("U_RtgCode", menuIdArr);
                int operationLineNumber = dt.GetValue("U_RtgOprCode", menuIdArr);
                int resourceLineNumber = dt.GetValue("U_RtOpRscCode", menuIdArr);
                string property = dt.GetValue("U_PrpCode", menuIdArr);
                string operation = dt.GetValue("U_OprCode", menuIdArr);

                // The grid table is emptied here and refilled below from the DB data source after
                // the document is written back.
                dt.Rows.Clear();

                // Only the first line that matches routing, operation line, property and resource
                // line is deleted. The break stops the loop, so later indexes shifted by
                // DelRowAtPos are never read. If no line matches, nothing is deleted.
                for (int i = 0; i < manufacturingOrder.RoutingOperationResourceProperties.Count; i++)
                {
                    manufacturingOrder.RoutingOperationResourceProperties.SetCurrentLine(i);

                    if (manufacturingOrder.RoutingOperationResourceProperties.U_RtgCode == routing &&
                        manufacturingOrder.RoutingOperationResourceProperties.U_RtgOprCode == operationLineNumber &&
                        manufacturingOrder.RoutingOperationResourceProperties.U_PrpCode == property &&
                        manufacturingOrder.RoutingOperationResourceProperties.U_RtOpRscCode == resourceLineNumber)
                    {
                        manufacturingOrder.RoutingOperationResourceProperties.DelRowAtPos(i);
                        break;
                    }
                }
                var mo = (manufacturingOrder as UIUDOBean);
                // Writes the document, now without the deleted line, back to the form.
                mo.LoadToForm(currentForm);

                var dbDataSources = currentForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR17");

                var DefaultValuesForNewRow = new Dictionary<string, string>();
                DefaultValuesForNewRow.Add("U_RtgCode", routing);
                DefaultValuesForNewRow.Add("U_OprCode", operation);
                DefaultValuesForNewRow.Add("U_RtgOprCode", operationLineNumber.ToString());
                DefaultValuesForNewRow.Add("U_RtOpRscCode", resourceLineNumber.ToString());
                // Copies the DB data source into the grid table. The dictionary supplies values
                // for a new row, keeping the routing, operation and resource keys of the deleted
                // row.
                dt.CopyDbDataSourceToDataTable(dbDataSources, DefaultValuesForNewRow, null);

                // Fills the PrpName column of each row from its U_PrpCode through
                // GetResourcePropertyName.
                dt.FillDynamicValuesForDataTable("U_PrpCode", "PrpName", GetResourcePropertyName);

                // Moving from OK mode to update mode marks the form as changed so the deletion can
                // be saved. Other modes are left as they are.
                if (currentForm.Mode == BoFormMode.fm_OK_MODE)
                    currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                // Runs even after an exception, so the form is never left frozen.
                currentForm.Freeze(false);
            }
        }

        private void ExplodeItem(PMenuEvent menuevent)
        {
            try
            {
                var manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (manufacturingOrder as UIUDOBean).LoadFromForm(menuevent.CurrentForm);
                // RowNr is treated as 1-based, so row 1 selects item line index 0.
                int lineNr = ManufacturingOrderContextMenuInitializer.RowNr;
                manufacturingOrder.Items.SetCurrentLine(lineNr - 1);
                manufacturingOrder.Items.ExplodePhantom();
                (manufacturingOrder as UIUDOBean).LoadToForm(menuevent.CurrentForm);
            }
            catch (Exception ex)
            {
                // Any exception is reported here instead of being rethrown, so the form is not
                // reloaded after a failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
