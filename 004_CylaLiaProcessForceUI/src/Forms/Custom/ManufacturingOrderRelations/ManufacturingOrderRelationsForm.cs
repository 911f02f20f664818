/*
 * Builds and fills a grid form that lists the relations of one manufacturing order. InitializeForm
 * sets up the "DataGrid" grid with arrow-key navigation and sortable columns, and makes the form
 * visible. It then starts a background thread that grows the form to at least originalXmlWidth by
 * originalXmlHeight. LoadRelations is static and refills the "Data" data table for a form whose
 * parent order was stored in FormDataHolder under the form's UniqueID. It reads that order's
 * relations from the database, hides those in relationModel.relationsToBeDeleted and applies
 * pending quantity updates. It then appends unsaved rows kept in FormDataHolder under the key
 * "MOR" plus the order's DocEntry.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The attribute links form type "DORBEFEN_MORRel" to its XML layout, together with the
    /// "DORBEFEN_OMAR" entry and the two licence types given.
    /// </summary>
    [LoadForm("DORBEFEN_MORRel", "UI/Forms/Custom/ManufacturingOrderRelations/ManufacturingOrderRelationsForm.xml", new[] { "DORBEFEN_OMAR" }, RequiredLicenceType.Scheduling, RequiredLicenceType.Standard)]
    public class ManufacturingOrderRelationsForm : AbstractFormInitializer
    {
        public ManufacturingOrderRelationsForm(SAPbouiCOM.Application app) : base(app)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                SAPbouiCOM.Grid optimiseGrid;
                // Specific is assigned straight to a Grid, so this throws if the form has no
                // "DataGrid" item or that item is not a grid.
                optimiseGrid = form.Items.Item("DataGrid").Specific;
                optimiseGrid.CommonSetting.EnableArrowKey = true;
                var optimiseGridColumns = optimiseGrid.Columns;
                // Points the form's settings at the same grid, so the matrix settings act on
                // "DataGrid".
                form.Settings.MatrixUID = "DataGrid";
                form.Visible = true;
                foreach (SAPbouiCOM.GridColumn col in optimiseGridColumns)
                {
                    {
                        // Lets the user sort the rows by clicking any column title.
                        col.TitleObject.Sortable = true;
                    }
                }
                {
                    // The resize runs on a separate thread after a 10 ms pause, so it happens
                    // after InitializeForm has returned.
                    var thread = new System.Threading.Thread(() =>
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(10);
                            form.Freeze(true);
                            // The form can only grow here: with originalXmlHeight 400, a height of
                            // 350 becomes 400 and a height of 500 stays 500; the width follows the
                            // same rule.
                            int h = form.Height < (int)originalXmlHeight ? (int)originalXmlHeight : form.Height;
                            int w = form.Width < (int)originalXmlWidth ? (int)originalXmlWidth : form.Width;
                            // Any exception from freezing or resizing is swallowed, so a failed
                            // resize leaves the form at its current size.
                            form.Resize(w, h);
                            form.Freeze(false);
                        }
                        catch { }
                    });
                    thread.Start();
                }



            }
            catch (Exception)
            {
                // Rethrows the exception unchanged.
                throw;
            }
        }

        // Precondition: a "parentMor" resource holding an IManufacturingOrder must already be
        // stored for this form's UniqueID, because its DocEntry is read without a null check.
        public static void LoadRelations(SAPbouiCOM.Form relationForm)
        {
            try
            {
                relationForm.Freeze(true);
                var resultDatatable = relationForm.DataSources.DataTables.Item("Data");
                // Clearing the rows first means repeated calls rebuild the grid instead of adding
                // duplicate rows.
                resultDatatable.Rows.Clear();
                var parentMor = FormDataHolder.GetResource(relationForm.UniqueID, "parentMor") as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder;
                var docEntry = parentMor.DocEntry;
                var strDocEntry = docEntry.ToString();

                CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingAdvancedRelationsModel relationModel;
                // Pending edits are shared under the key "MOR" plus the DocEntry, so every form
                // for the same order sees them. When none are stored, an empty model is used.
                if (FormDataHolder.GetResource("MOR" + strDocEntry, "relationModel") != null)
                {
                    relationModel = FormDataHolder.GetResource("MOR" + strDocEntry, "relationModel");
                }
                else { relationModel = new API.Documents.ManufacturingOrder.ManufacturingAdvancedRelationsModel(); }

                // The query gets an empty first argument and the DocEntry as a string. The using
                // block disposes the record set once it has been read.
                using (var recordSet = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetAllExtendedRelationsForSpecificMor("", strDocEntry))
                {
                    // The loop moves through the record set with MoveNext, so that call sits
                    // outside the filter and also runs for rows that are skipped.
                    for (int record = 0, i = 0; record < recordSet.RecordCount; record++)
                    {
                        /// <summary>
                        /// Relations whose Code is queued for deletion are left out, so they
                        /// disappear from the grid before any save.
                        /// </summary>
                        if (!relationModel.relationsToBeDeleted.Contains(recordSet.Fields.Item("Code").Value.ToString()))
                        {
                            // Rows.Add(1) appends a single row, so the new row's index is always
                            // Count - 1.
                            resultDatatable.Rows.Add(1);
                            int row = resultDatatable.Rows.Count - 1;
                            // Rows loaded from the database are tagged with the translated
                            // "DORBEFEN_Created" label.
                            resultDatatable.SetValue("TypeOfLine", row, Translation.GetTranslatedMessage("DORBEFEN_Created"));
                            resultDatatable.SetValue("ChildEntry", row, recordSet.Fields.Item("ChildEntry").Value);
                            resultDatatable.SetValue("ChildNumber", row, recordSet.Fields.Item("ChildNumber").Value);
                            resultDatatable.SetValue("ChildItemCode", row, recordSet.Fields.Item("ChildItemCode").Value);
                            resultDatatable.SetValue("ChildRevision", row, recordSet.Fields.Item("ChildRevision").Value);
                            resultDatatable.SetValue("ChildQuantity", row, recordSet.Fields.Item("ChildQuantity").Value);
                            resultDatatable.SetValue("ItemCode", row, recordSet.Fields.Item("ItemCode").Value);
                            resultDatatable.SetValue("Revision", row, recordSet.Fields.Item("Revision").Value);
                            resultDatatable.SetValue("ChildCompQuantity", row, recordSet.Fields.Item("ChildCompQuantity").Value);
                            resultDatatable.SetValue("ChildLineNum", row, recordSet.Fields.Item("ChildLineNum").Value);
                            resultDatatable.SetValue("ChildType", row, recordSet.Fields.Item("ChildType").Value);
                            resultDatatable.SetValue("OnStock", row, recordSet.Fields.Item("OnStock").Value);
                            resultDatatable.SetValue("Commited", row, recordSet.Fields.Item("Commited").Value);
                            resultDatatable.SetValue("Ordered", row, recordSet.Fields.Item("Ordered").Value);
                            resultDatatable.SetValue("AssignmentQuantity", row, recordSet.Fields.Item("AssignmentQuantity").Value);
                            resultDatatable.SetValue("ParentEntry", row, recordSet.Fields.Item("ParentEntry").Value);
                            resultDatatable.SetValue("ParentNumber", row, recordSet.Fields.Item("ParentNumber").Value);
                            resultDatatable.SetValue("ParentItemCode", row, recordSet.Fields.Item("ParentItemCode").Value);
                            resultDatatable.SetValue("ParentRevision", row, recordSet.Fields.Item("ParentRevision").Value);
                            resultDatatable.SetValue("ParentQuantity", row, recordSet.Fields.Item("ParentQuantity").Value);
                            resultDatatable.SetValue("ParentCompQuantity", row, recordSet.Fields.Item("ParentCompQuantity").Value);
                            resultDatatable.SetValue("ParentLineNum", row, recordSet.Fields.Item("ParentLineNum").Value);


                            // A pending update replaces the stored quantity. For example, if the
                            // database holds 5 for Code "12" and relationsToBeUpdated["12"] is 3,
                            // the grid shows 3.
                            if ((relationModel.relationsToBeUpdated != null) && relationModel.relationsToBeUpdated.ContainsKey(recordSet.Fields.Item("Code").Value.ToString()))
                            {
                                resultDatatable.SetValue("AssignmentQuantity", row, relationModel.relationsToBeUpdated[recordSet.Fields.Item("Code").Value.ToString()]);

                            }
                            i++;
                        }
                        recordSet.MoveNext();
                    }
                }
                // Unsaved relations held under "TempData" are added after the database rows. A
                // null or empty list adds nothing.
                List<ManufacturingOrderRelationUIModel> tempDataList = FormDataHolder.GetResource("MOR" + strDocEntry, "TempData");
                if(tempDataList != null && tempDataList.Count>0)
                {
                    // counter starts at the current row count. With 4 database rows, the temporary
                    // rows land at indexes 4, 5 and so on.
                    int counter = resultDatatable.Rows.Count;
                    for (int i = 0; i < tempDataList.Count; i++)
                    {
                        // Each Add grows Count by one, which keeps counter equal to the index of
                        // the row just added.
                        resultDatatable.Rows.Add(1);
                        resultDatatable.SetValue("TypeOfLine", counter, tempDataList[i].TypeOfLine);
                        resultDatatable.SetValue("ChildEntry", counter, tempDataList[i].ChildEntry);
                        resultDatatable.SetValue("ChildNumber", counter, tempDataList[i].ChildNumber);
                        resultDatatable.SetValue("ChildItemCode", counter, tempDataList[i].ChildItemCode);
                        resultDatatable.SetValue("ChildRevision", counter, tempDataList[i].ChildRevision);
                        resultDatatable.SetValue("ChildQuantity", counter, tempDataList[i].ChildQuantity);
                        resultDatatable.SetValue("ItemCode", counter, tempDataList[i].ItemCode);
                        resultDatatable.SetValue("Revision", counter, tempDataList[i].Revision);
                        resultDatatable.SetValue("ChildCompQuantity", counter, tempDataList[i].ChildCompQuantity);
                        resultDatatable.SetValue("ChildLineNum", counter, tempDataList[i].ChildLineNum);
                        resultDatatable.SetValue("ChildType", counter, tempDataList[i].ChildType);
                        resultDatatable.SetValue("OnStock", counter, tempDataList[i].OnStock);
                        resultDatatable.SetValue("Commited", counter, tempDataList[i].Commited);
                        resultDatatable.SetValue("Ordered", counter, tempDataList[i].Ordered);
                        resultDatatable.SetValue("AssignmentQuantity", counter, tempDataList[i].AssignmentQuantity);
                        resultDatatable.SetValue("ParentEntry", counter, tempDataList[i].ParentEntry);
                        resultDatatable.SetValue("ParentNumber", counter, tempDataList[i].ParentNumber);
                        resultDatatable.SetValue("ParentItemCode", counter, tempDataList[i].ParentItemCode);
                        resultDatatable.SetValue("ParentRevision", counter, tempDataList[i].ParentRevision);
                        resultDatatable.SetValue("ParentQuantity", counter, tempDataList[i].ParentQuantity);
                        resultDatatable.SetValue("ParentCompQuantity", counter, tempDataList[i].ParentCompQuantity);
                        resultDatatable.SetValue("ParentLineNum", counter, tempDataList[i].ParentLineNum);

                        counter++;
                    }
                }

            }
            catch (Exception)
            {
                // Rethrows to the caller; the finally block still runs first.
                throw;
            }
            finally
            {
                // Unfreezing in finally lets the form redraw even when loading fails part way.
                relationForm.Freeze(false);
            }
        }
    }
}
