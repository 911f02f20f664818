/*
 * Handles context-menu commands that add or delete rows in a manufacturing order's operation,
 * resource and resource-property grids. Each handler freezes the form, saves the grid data tables,
 * parses the clicked row index from the menu UID, builds a manufacturing order document from the
 * form, edits one of its child collections and writes the document back with LoadToForm. The
 * resource and property handlers then clear their grid table and refill it from a DB data source,
 * filtered by the codes of the clicked row. The two delete handlers can offer a reschedule, flag
 * the form through the Resch user data source and move an OK-mode form into update mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Inserts an empty resource property line next to the property the user right-clicked,
        /// then rebuilds the property grid so it shows only the lines of that routing operation
        /// resource.
        /// </summary>
        private void AddRowOnResourcePropertiesGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                // Freezing stops redraw while several data sources change; the finally block
                // unfreezes the form even when parsing or loading throws.
                form.Freeze(true);
                // Runs before LoadFromForm, so its effect on the form's data is in place when the
                // document is read from the form.
                ManufacturingOrderEventHandler.SaveAllDataTables(form);
                // The menu UID carries the row index followed by a fixed suffix; for
                // "3_MOResPrpAdd" removing the suffix leaves "3", so row is 3. A UID with any
                // other text makes int.Parse throw.
                int row = int.Parse(menuEvent.MenuUID.Replace("_MOResPrpAdd", ""));
                IManufacturingOrder mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(form);
                DataTable dt = form.DataSources.DataTables.Item("ResPropDT");
                // The key values of the clicked row are read before the table is cleared, because
                // clearing discards them.
                string rtgCode = dt.GetValue("U_RtgCode", row);
                int rtgOprCode = dt.GetValue("U_RtgOprCode", row);
                int rtgOprRscCode = dt.GetValue("U_RtOpRscCode", row);
                string prpCode = dt.GetValue("U_PrpCode", row);
                string opr = dt.GetValue("U_OprCode", row);

                // The table is emptied here and refilled from the DB data source below, so the
                // grid never shows stale rows next to the reloaded document.
                dt.Rows.Clear();
                // Only the first line matching all four keys gets a new line; if none matches,
                // nothing is added but the grid is still rebuilt.
                for (int i = 0; i < mo.RoutingOperationResourceProperties.Count; i++)
                {
                    mo.RoutingOperationResourceProperties.SetCurrentLine(i);
                    if ((mo.RoutingOperationResourceProperties.U_RtgCode == rtgCode)
                        && (mo.RoutingOperationResourceProperties.U_RtgOprCode == rtgOprCode)
                        && (mo.RoutingOperationResourceProperties.U_PrpCode == prpCode)
                        && (mo.RoutingOperationResourceProperties.U_RtOpRscCode == rtgOprRscCode))
                    {
                        // The new line is inserted at the position of the matching property,
                        // directly above it. It inherits only the routing, operation, resource and
                        // operation codes, so property fields stay empty for the user to fill.
                        mo.RoutingOperationResourceProperties.AddRowAtPos(i);
                        mo.RoutingOperationResourceProperties.U_RtgCode = rtgCode;
                        mo.RoutingOperationResourceProperties.U_RtgOprCode = rtgOprCode;
                        mo.RoutingOperationResourceProperties.U_RtOpRscCode = rtgOprRscCode;
                        mo.RoutingOperationResourceProperties.U_OprCode = opr;
                        break;
                    }
                }

                ((UIUDOBean)mo).LoadToForm(form);
                // The filter uses the routing, operation, routing operation and resource codes,
                // but not the property code, so the grid lists every property of the clicked
                // resource, including the new empty line.
                DBDataSource source = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR17");
                Dictionary<string, string> condition = new Dictionary<string, string>();
                condition.Add("U_RtgCode", rtgCode);
                condition.Add("U_OprCode", opr);
                condition.Add("U_RtgOprCode", rtgOprCode.ToString());
                condition.Add("U_RtOpRscCode", rtgOprRscCode.ToString());

                Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, source, condition);
                // Fills the PrpName column by passing each row's U_PrpCode to
                // GetResourcePropertyName.
                Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dt, "U_PrpCode", "PrpName", new Core.UI.Tools.DataTableDbDataSourceTools.ReturnValueDelegate(GetResourcePropertyName));
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Adapts the property lookup to the single-argument delegate used when filling the grid,
        /// passing an empty string as the first argument.
        /// </summary>
        private string GetResourcePropertyName(string prpcode)
        {
            return ItemUtils.Technology.GetResourcePropertyName(string.Empty, prpcode);
        }

        /// <summary>
        /// Inserts a routing operation at the clicked position. Unlike the other handlers it
        /// refills no grid table and leaves the form mode unchanged.
        /// </summary>
        private void AddRowOnOperGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                ManufacturingOrderEventHandler.SaveAllDataTables(form);
                int row = int.Parse(menuEvent.MenuUID.Replace("_MOOperAdd", ""));
                IManufacturingOrder mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(form);
                mo.RoutingOperations.AddRowAtPos(row);
                ((UIUDOBean)mo).LoadToForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Deletes a routing operation together with its input/output lines, then optionally
        /// reschedules the order.
        /// </summary>
        private void DelRowOnOperGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                ManufacturingOrderEventHandler.SaveAllDataTables(form);
                int row = int.Parse(menuEvent.MenuUID.Replace("_MOOperDel", ""));
                IManufacturingOrder mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(form);
                // Empties the operation resource grid table.
                form.DataSources.DataTables.Item("OprRscGrdDT").Rows.Clear();
                // The operation's codes are captured before anything is deleted, because they
                // identify its input/output lines.
                mo.RoutingOperations.SetCurrentLine(row);
                string rtgCode = mo.RoutingOperations.U_RtgCode;
                string opr = mo.RoutingOperations.U_OprCode;
                int rtgOprCode = mo.RoutingOperations.U_RtgOprCode;
                // Indexes of matching input/output lines are collected first and deleted
                // afterwards, so the loop does not run over a collection that is shrinking.
                List<int> rows = new List<int>();

                //Deleting input/output
                for (int i = 0; i < mo.RoutingOperationInputOutput.Count; i++)
                {
                    mo.RoutingOperationInputOutput.SetCurrentLine(i);
                    if (mo.RoutingOperationInputOutput.U_RtgCode == rtgCode
                        && mo.RoutingOperationInputOutput.U_OprCode == opr
                        && mo.RoutingOperationInputOutput.U_RtgOprCode == rtgOprCode)
                    {
                        rows.Add(i);
                    }
                }
                // Deleting from the highest index down keeps the lower stored indexes pointing at
                // the same lines; for matches at 1, 4 and 6 the order is 6, 4, 1.
                rows.Reverse();
                for (int i = 0; i < rows.Count; i++)
                {
                    mo.RoutingOperationInputOutput.DelRowAtPos(rows[i]);
                }

                // The operation line itself is removed by its grid position after its input/output
                // lines are gone.
                mo.RoutingOperations.DelRowAtPos(row);

                bool reschecduled = false;

                // The reschedule prompt is offered only when the status is neither ClosedAction nor
                // ClosedManually, and only if a required date is set. A MinValue date skips the
                // message box entirely.
                if (mo.U_Status != ManufacturingOrderStatus.ClosedAction && mo.U_Status != ManufacturingOrderStatus.ClosedManually)
                {
                    // The date check comes first, so with a MinValue date the && short-circuits
                    // and no message box is shown. MessageBox returns 1 for the first button, here
                    // the translated "Yes".
                    if (mo.U_RequiredDate != DateTime.MinValue &&
                        Core.Connection.ConnectionHolder.Application.MessageBox(
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RecalculatedMessage"), 1,
                        Core.Translations.Translation.GetTranslatedMessage("Yes"),
                        Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                    {
                        // A frozen order is never rescheduled; the user only gets an error on the
                        // status bar and reschecduled stays false.
                        if (mo.U_Freeze == YesNoType.Yes)
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("MOR_CantRescheduleForFreezedMOR"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        else
                        {
                            new ScheduleManager(string.Empty).Schedule(mo, true);
                            reschecduled = true;
                        }
                    }
                }

                ((UIUDOBean)mo).LoadToForm(form);
                // Resch is set to "Y" only after a reschedule has run, and only once the document
                // is back on the form.
                if (reschecduled)
                    form.DataSources.UserDataSources.Item("Resch").Value = "Y";

                // Switching an OK-mode form to update mode marks the deletion as a pending change;
                // other modes are left as they are.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a resource line at the position of the clicked resource and gives it the
        /// routing, operation and routing operation codes of that row.
        /// </summary>
        private void AddRowOnResourceGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                ManufacturingOrderEventHandler.SaveAllDataTables(form);
                int row = int.Parse(menuEvent.MenuUID.Replace("_MOResAdd", ""));
                IManufacturingOrder mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(form);
                DataTable dt = form.DataSources.DataTables.Item("OprRscGrdDT");
                string rtgCode = dt.GetValue("U_RtgCode", row);
                int rtgOprCode = dt.GetValue("U_RtgOprCode", row);
                string opr = dt.GetValue("U_OprCode", row);
                // The clicked resource is found in the document by U_LineNum alone, not by its
                // routing codes.
                int lineNum = dt.GetValue("U_LineNum", row);

                dt.Rows.Clear();
                for (int i = 0; i < mo.RoutingOperationResources.Count; i++)
                {
                    mo.RoutingOperationResources.SetCurrentLine(i);
                    if (mo.RoutingOperationResources.U_LineNum == lineNum)
                    {
                        mo.RoutingOperationResources.AddRowAtPos(i);
                        mo.RoutingOperationResources.U_RtgCode = rtgCode;
                        mo.RoutingOperationResources.U_RtgOprCode = rtgOprCode;
                        mo.RoutingOperationResources.U_OprCode = opr;
                        break;
                    }
                }

                ((UIUDOBean)mo).LoadToForm(form);
                // The filter uses only routing code and routing operation code, so the grid is
                // refilled with every resource of that routing operation.
                DBDataSource source = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
                Dictionary<string, string> condition = new Dictionary<string, string>();
                condition.Add("U_RtgCode", rtgCode);
                condition.Add("U_RtgOprCode", rtgOprCode.ToString());

                Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, source, condition);
                // Completes the rows copied from the data source with values computed per row for
                // the resource grid.
                ManufacturingOrderEventHandler.FillDynamiclyResourceGrid(dt);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Deletes the first resource line matching the clicked row's three codes, offers a
        /// reschedule as the operation delete does, then refills the resource grid.
        /// </summary>
        private void DelRowOnResourceGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                ManufacturingOrderEventHandler.SaveAllDataTables(form);
                int row = int.Parse(menuEvent.MenuUID.Replace("_MOResDel", ""));
                IManufacturingOrder mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(form);
                DataTable dt = form.DataSources.DataTables.Item("OprRscGrdDT");
                string rtgCode = dt.GetValue("U_RtgCode", row);
                int rtgOprCode = dt.GetValue("U_RtgOprCode", row);
                // The grid column is U_RtgOprRscCode, read here and compared with the document's
                // U_RtgOprRscCode property.
                int rtgOprRscCode = dt.GetValue("U_RtgOprRscCode", row);

                dt.Rows.Clear();
                for (int i = 0; i < mo.RoutingOperationResources.Count; i++)
                {
                    mo.RoutingOperationResources.SetCurrentLine(i);
                    if ((mo.RoutingOperationResources.U_RtgCode == rtgCode)
                        && (mo.RoutingOperationResources.U_RtgOprCode == rtgOprCode)
                        && (mo.RoutingOperationResources.U_RtgOprRscCode == rtgOprRscCode))
                    {
                        // The loop stops after the first match, so at most one resource line is
                        // removed per command.
                        mo.RoutingOperationResources.DelRowAtPos(i);
                        break;
                    }
                }

                bool reschecduled = false;

                if (mo.U_Status != ManufacturingOrderStatus.ClosedAction && mo.U_Status != ManufacturingOrderStatus.ClosedManually)
                {
                    if (mo.U_RequiredDate != DateTime.MinValue &&
                        Core.Connection.ConnectionHolder.Application.MessageBox(
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RecalculatedMessage"), 1,
                        Core.Translations.Translation.GetTranslatedMessage("Yes"),
                        Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                    {
                        if (mo.U_Freeze == YesNoType.Yes)
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("MOR_CantRescheduleForFreezedMOR"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        else
                        {
                            new ScheduleManager(string.Empty).Schedule(mo, true);
                            reschecduled = true;
                        }
                    }
                }

                ((UIUDOBean)mo).LoadToForm(form);
                // Resch is set before the resource grid is refilled from the data source that
                // LoadToForm has just updated.
                if (reschecduled)
                    form.DataSources.UserDataSources.Item("Resch").Value = "Y";

                // The grid is rebuilt after LoadToForm, so the data source no longer contains the
                // deleted resource when it is copied.
                DBDataSource source = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
                Dictionary<string, string> condition = new Dictionary<string, string>();
                condition.Add("U_RtgCode", rtgCode);
                condition.Add("U_RtgOprCode", rtgOprCode.ToString());

                Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, source, condition);
                ManufacturingOrderEventHandler.FillDynamiclyResourceGrid(dt);

                // As with the operation delete, an OK-mode form moves to update mode so the
                // deletion counts as a pending change.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
