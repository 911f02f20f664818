/*
 * Handles context-menu clicks on the manufacturing order relations form. A generic matrix delete
 * goes to MatrixContextMenuManager with a newly created Operation document, after which the menu
 * is disposed. A menu id built as "MorRelDel|formId|row" removes one grid row and records the
 * change in a ManufacturingAdvancedRelationsModel kept in FormDataHolder under "MOR" plus the
 * parent order's DocEntry. Relations already saved are queued for deletion, while unsaved ones are
 * dropped from the creation list. The form is then put into update mode so the change can be
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Both branches are checked independently, so a click could in principle trigger both the
        /// generic delete and the relation delete.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The generic matrix delete needs an Operation document object, created here with an
            // empty key.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            if (menuEvent.MenuUID.StartsWith("MorRelDel|"))
            {
                // Any exception in this block is discarded silently, and steps already done before
                // it stay applied.
                try
                {
                    // For example, "MorRelDel|F1|3" splits into delId "F1" and grid row 3.
                    string[] menuEventParams = menuEvent.MenuUID.Split(new Char[] { '|' });
                    string delId = menuEventParams[1];
                    int row = Convert.ToInt32(menuEventParams[2]);

                    var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(delId);
                    var data = form.DataSources.DataTables.Item("Data");
                    // Converts the visible grid row into the matching data table row, since
                    // sorting or grouping can make the two differ.
                    row = ((Grid)form.Items.Item("DataGrid").Specific).GetDataTableRowIndex(row);
                    // The parent order comes from the resource stored for the clicked form, while
                    // the relation model is keyed by that order's DocEntry so other forms for the
                    // same order share it.
                    int morDocEntry = (int)(FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "parentMor") as IManufacturingOrder).DocEntry;

                    var id = morDocEntry.ToString();

                    // Reuses pending changes from earlier edits, or starts an empty model when
                    // none exist yet.
                    ManufacturingAdvancedRelationsModel relationModel = FormDataHolder.GetResource($"MOR{id}", "relationModel") != null
                                    ?
                                    (ManufacturingAdvancedRelationsModel)FormDataHolder.GetResource($"MOR{id}", "relationModel")
                                    :
                                    new ManufacturingAdvancedRelationsModel();


                    // The line type is compared against translated text, so the match follows the
                    // current UI language.
                    if (data.GetValue("TypeOfLine", row).ToString() == CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Created"))
                    {
                        // Loads every extended relation of this order so the saved record behind
                        // the grid row can be found by value.
                        CTRecordset recordSet = (CTRecordset)(CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetAllExtendedRelationsForSpecificMor("", id));
                        try
                        {

                            recordSet.MoveFirst();
                            for (int i = 0; i < recordSet.RecordCount; i++)
                            {

                                // Reset for each record; it counts how many of the seven key
                                // fields match the grid row.
                                int changeableCounter = 0;

                                if ((data.GetValue("ItemCode", row).ToString()).Equals(recordSet.Fields.Item("ItemCode").Value.ToString()))
                                    changeableCounter++;

                                if ((data.GetValue("Revision", row).ToString()).Equals(
                                        recordSet.Fields.Item("Revision").Value.ToString()))
                                    changeableCounter++;

                                if ((data.GetValue("ChildEntry", row).ToString()).Equals(
                                        recordSet.Fields.Item("ChildEntry").Value.ToString()))
                                    changeableCounter++;

                                if ((data.GetValue("ChildLineNum", row).ToString()).Equals(
                                        recordSet.Fields.Item("ChildLineNum").Value.ToString()))
                                    changeableCounter++;

                                if ((data.GetValue("ChildType", row).ToString()).Equals(
                                        recordSet.Fields.Item("ChildType").Value.ToString()))
                                    changeableCounter++;

                                if ((data.GetValue("ParentEntry", row).ToString()).Equals(
                                        recordSet.Fields.Item("ParentEntry").Value.ToString()))
                                    changeableCounter++;

                                if ((data.GetValue("ParentLineNum", row).ToString()).Equals(
                                        recordSet.Fields.Item("ParentLineNum").Value.ToString()))
                                    changeableCounter++;



                                // Only a record matching on all seven fields counts. Every such
                                // record is queued, so duplicates are each added.
                                if (changeableCounter == 7)
                                {
                                    relationModel.relationsToBeDeleted.Add(recordSet.Fields.Item("Code").Value.ToString());

                                    // A pending update is dropped only for the matching Code.
                                    if (relationModel.relationsToBeUpdated.ContainsKey(recordSet.Fields.Item("Code").Value.ToString()))
                                    {
                                        relationModel.relationsToBeUpdated.Remove(recordSet.Fields.Item("Code").Value.ToString());
                                    }
                                }
                                // Without this, the loop would keep reading the first record.
                                recordSet.MoveNext();
                            }
                        }
                        finally
                        {
                            // Releases the recordset even when comparing values throws.
                            if (recordSet != null) recordSet.Dispose();
                        }
                    }
                    else if (data.GetValue("TypeOfLine", row).ToString() == CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ToBeAssigned"))
                    {
                        // First() throws when no queued creation matches the row. The empty catch
                        // then swallows that, so neither the model is stored nor the row removed.
                        if (relationModel.relationsToBeCreated.Count > 0)
                            relationModel
                                .relationsToBeCreated.Remove(relationModel.relationsToBeCreated
                                    .Where(a => (a.relation.U_ChildDocEntry == data.GetValue("ChildEntry", row)) &&
                                                (a.relation.U_ChildLineNum == data.GetValue("ChildLineNum", row)) &&
                                                (a.relation.U_ChildType == data.GetValue("ChildType", row)) &&
                                                (a.relation.U_ParentDocEntry == data.GetValue("ParentEntry", row)) &&
                                                (a.relation.U_ParentLineNum == data.GetValue("ParentLineNum", row)) &&
                                                (a.relation.U_ItemCode == data.GetValue("ItemCode", row)) &&
                                                (a.relation.U_Revision == data.GetValue("Revision", row))
                                    ).First());
                    }



                    // Writes the model back so a later save sees the queued deletions and
                    // removals.
                    FormDataHolder.SetResource($"MOR{id}", "relationModel", relationModel);

                    // Remove row
                    data.Rows.Remove(row);

                    // Only OK mode is switched; other modes are left as they are, so the user has
                    // to press Update to save.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                    var updateBtn = form.Items.Item("UpdateBtn");
                    ((Button)updateBtn.Specific).Caption = "Update";
                }
                catch (Exception)
                {
                }
            }
        }

    }
}
