/*
 * Handles context menu clicks on the manufacturing order relations screen. A matrix delete click
 * removes the row through MatrixContextMenuManager and then disposes the menu. A click whose menu
 * ID starts with "MorRelDel|" deletes one relation row from a named form's "Data" table. It loads
 * or creates the pending change model stored in FormDataHolder under "MOR" plus the parent order's
 * DocEntry, records the deletion there, stores the model back, removes the row and puts the form
 * into update mode. Because the model is keyed per order, queued deletions and creations build up
 * across clicks on the same order.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    internal partial class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click; all handling happens in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The two checks are independent rather than if/else, so one call can run both
            // branches.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                   ObjectTypes.otWithdrawalMO) as IOperation);
                // The menu is disposed only after DeleteRow has run.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            if (menuEvent.MenuUID.StartsWith("MorRelDel|"))
            {
                try
                {
                    // The ID has the form "MorRelDel|<form UID>|<grid row>", so "MorRelDel|F_12|3"
                    // gives form F_12 and grid row 3. An ID with fewer parts throws, and the catch
                    // below reports it.
                    var args = menuEvent.MenuUID.Split(new char[] { '|' });
                    var chosenFormId = args[1];
                    // A non-numeric row part makes Convert.ToInt32 throw a FormatException, which
                    // ends in the catch.
                    var row = Convert.ToInt32(args[2]);
                    SAPbouiCOM.Form relationsForm = ConnectionHolder.Application.Forms.Item(chosenFormId);
                    SAPbouiCOM.DataTable data = relationsForm.DataSources.DataTables.Item("Data");
                    SAPbouiCOM.Grid grid = relationsForm.Items.Item("DataGrid").Specific;
                    // The data table expects its own row index, which can differ from the grid row
                    // shown, for example when the grid is sorted.
                    row = (int)grid.GetDataTableRowIndex(row);

                    // The parent order is read from the form that raised the menu, not from
                    // relationsForm. If that resource is not an IManufacturingOrder, the `as` cast
                    // gives null and reading DocEntry throws into the catch.
                    string orderEntry =
                        (FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "parentMor") as IManufacturingOrder).DocEntry
                            .ToString();
                    ManufacturingAdvancedRelationsModel advancedRelationsModel;
                    // Reusing a stored model lets deletions from repeated clicks on the same order
                    // accumulate instead of starting fresh.
                    if (FormDataHolder.GetResource("MOR" + orderEntry, "relationModel") != null)
                    {
                        advancedRelationsModel =
                            (ManufacturingAdvancedRelationsModel)FormDataHolder.GetResource($"MOR{orderEntry}",
                                "relationModel");
                    }
                    else
                        advancedRelationsModel = new ManufacturingAdvancedRelationsModel();

                    // Rows marked as created already exist as database relations, so their codes
                    // are looked up and queued for deletion. Rows still to be assigned exist only
                    // in the pending creations list.
                    if (data.GetValue("TypeOfLine", row).ToString() == Translation.GetTranslatedMessage("DORBEFEN_Created"))
                    {
                    using (
                        var recordSet = Query.SchedulingQueries.GetAllExtendedRelationsForSpecificMor("", orderEntry)
                    )
                        {
                            recordSet.MoveFirst();
                            // RecordCount bounds the loop and MoveNext advances one record each
                            // pass.
                            for (int i = 0; i < recordSet.RecordCount; i++)
                            {
                                // A database relation matches only when all seven key fields equal
                                // the row's values as strings. Every matching record adds its
                                // code, so duplicate matches add duplicate codes.
                                if (data.GetValue("ItemCode", row).ToString() == recordSet.Fields.Item("ItemCode").Value.ToString() &&
                                    data.GetValue("Revision", row).ToString() == recordSet.Fields.Item("Revision").Value.ToString() &&
                                    data.GetValue("ChildEntry", row).ToString() == recordSet.Fields.Item("ChildEntry").Value.ToString() &&
                                    data.GetValue("ParentEntry", row).ToString() == recordSet.Fields.Item("ParentEntry").Value.ToString() &&
                                    data.GetValue("ChildLineNum", row).ToString() == recordSet.Fields.Item("ChildLineNum").Value.ToString() &&
                                    data.GetValue("ChildType", row).ToString() == recordSet.Fields.Item("ChildType").Value.ToString() &&
                                    data.GetValue("ParentLineNum", row).ToString() == recordSet.Fields.Item("ParentLineNum").Value.ToString())
                                {
                                    advancedRelationsModel.relationsToBeDeleted.Add(recordSet.Fields.Item("Code").Value
                                        .ToString());
                                    // A relation queued for deletion should not also be updated,
                                    // so any pending update with the same code is dropped.
                                    if (advancedRelationsModel.relationsToBeUpdated.ContainsKey(recordSet.Fields
                                        .Item("Code").Value.ToString()))
                                        advancedRelationsModel.relationsToBeUpdated.Remove(recordSet.Fields.Item("Code")
                                            .Value.ToString());
                                }

                                recordSet.MoveNext();
                            }
                        }
                        
                    }
                    else if (advancedRelationsModel.relationsToBeCreated.Count > 0 &&
                        (data.GetValue("TypeOfLine", row).ToString() ==
                         Translation.GetTranslatedMessage("DORBEFEN_ToBeAssigned")))
                        {
                        // Only the first matching pending creation is removed. First throws when
                        // none matches, which jumps to the catch before the row is removed, so the
                        // row stays in the table.
                        advancedRelationsModel.relationsToBeCreated.Remove(
                            advancedRelationsModel.relationsToBeCreated.Where(a =>
                                a.relation.U_ChildDocEntry == data.GetValue("ChildEntry", row) &&
                                a.relation.U_ChildLineNum == data.GetValue("ChildLineNum", row) &&
                                a.relation.U_ChildType == data.GetValue("ChildType", row) &&
                                a.relation.U_ParentDocEntry == data.GetValue("ParentEntry", row) &&
                                a.relation.U_ParentLineNum == data.GetValue("ParentLineNum", row) &&
                                a.relation.U_ItemCode == data.GetValue("ItemCode", row) &&
                                a.relation.U_Revision == data.GetValue("Revision", row)).First());
                    }
                    // The model is stored even when newly created, so later clicks on this order
                    // find it.
                    FormDataHolder.SetResource("MOR" + orderEntry, "relationModel", advancedRelationsModel);
                    // Rows.Remove takes the data table index worked out above.
                    data.Rows.Remove(row);
                    // Switching from OK to update mode marks the form as changed; other modes are
                    // left as they are.
                    if (relationsForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        relationsForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    SAPbouiCOM.Item updateButtonItem = relationsForm.Items.Item("UpdateBtn");

                    ((SAPbouiCOM.Button)updateButtonItem.Specific).Caption = "Update";
                }
                catch (Exception ex)
                {
                    // Any failure above, such as a malformed menu ID or a missing form or item, is
                    // shown as a short status bar error instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                        SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }
    }
}
