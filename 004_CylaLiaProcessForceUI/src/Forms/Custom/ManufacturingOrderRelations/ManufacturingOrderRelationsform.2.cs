/*
 * Builds and fills a grid form that lists the relations of one manufacturing order. InitializeForm
 * turns on arrow-key navigation and column sorting for the grid, shows the form, then resizes it
 * on a background thread so it is never smaller than its stored XML size. LoadRelations reads the
 * parent order stored for the form under "parentMor" and queries that order's saved relations.
 * Saved rows queued for deletion are left out, and pending assignment-quantity edits replace the
 * queried values. Unsaved rows kept under "TempData" are then appended. Pending changes are shared
 * through FormDataHolder under the key "MOR" plus the order's DocEntry, so they only show up if
 * they were stored before LoadRelations runs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations
{
    [LoadForm("UI/Forms/Custom/ManufacturingOrderRelations/ManufacturingOrderRelationsForm.xml", new string[] { "DORBEFEN_OMAR" }, RequiredLicenceType.AdvancedScheduling, RequiredLicenceType.ProcessForce)]
    public class ManufacturingOrderRelationsForm : AbstractFormInitializer
    {
        // Form for DORBEFEN_OMAR, which needs both the AdvancedScheduling and ProcessForce licences.
        public ManufacturingOrderRelationsForm(Application app) : base(app)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            Grid dataGrid = form.Items.Item("DataGrid").Specific;
            dataGrid.CommonSetting.EnableArrowKey = true;

            var columns = dataGrid.Columns;
            // Points the form's settings at the grid, so column preferences apply to that item.
            form.Settings.MatrixUID = "DataGrid";
            form.Visible = true;
            // Sorting is switched on only for the columns the grid has at this point.
            foreach (GridColumn column in columns)
            {
                column.TitleObject.Sortable = true;
            }
            // The resize runs on its own thread after a 10 ms pause, so it happens after
            // InitializeForm has returned and the form has been shown.
            var t = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    // The stored XML dimensions act as a floor, and each dimension is checked
                    // separately. For example, if the form is 400 high and the XML height is 500,
                    // it becomes 500. If it is 600 high, it stays 600.
                    int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(width, height);
                    form.Freeze(false);
                }
                catch { }
            });
            t.Start();
        }

        // Static, so it can be called again to rebuild the table. It clears all rows first, so
        // repeated calls never duplicate rows. It requires an IManufacturingOrder stored for this
        // form under "parentMor". Without one, the exception is caught after the clear, and the
        // table stays empty.
        public static void LoadRelations(SAPbouiCOM.Form relationForm)
        {
            try
            {
                relationForm.Freeze(true);
                var dataTble = relationForm.DataSources.DataTables.Item("Data");
                dataTble.Rows.Clear();
                string mo_docEntry = (((IManufacturingOrder)FormDataHolder.GetResource(relationForm.UniqueID, "parentMor")).DocEntry.ToString());

                //load current order
                ManufacturingAdvancedRelationsModel allrelations = null;
                // If no model is stored, a new one is used, so only a stored model's deletion and
                // update lists can change the rows loaded below.
                if (FormDataHolder.GetResource("MOR" + mo_docEntry, "relationModel") != null)
                {
                    allrelations = FormDataHolder.GetResource("MOR" + mo_docEntry, "relationModel") as ManufacturingAdvancedRelationsModel;
                }
                else
                {
                    allrelations = new ManufacturingAdvancedRelationsModel();
                }
                // The using block disposes the recordset once all records have been read.
                using (var recordset = Query.SchedulingQueries.GetAllExtendedRelationsForSpecificMor(string.Empty, mo_docEntry))
                {
                    // Two counters are kept. "record" walks every query result, while "i" advances
                    // only for rows actually written, so table rows stay contiguous. For example,
                    // with three records where the second is queued for deletion, records one and
                    // three fill rows 0 and 1.
                    for (int record = 0, i = 0; record < recordset.RecordCount; record++)
                    {
                        /// <summary>
                        /// Relations are matched to pending deletions by their Code field.
                        /// </summary>
                        if (!allrelations.relationsToBeDeleted.Contains(recordset.Fields.Item("Code").Value.ToString()))
                        {
                            dataTble.Rows.Add();
                            // Every row that comes from the database is labelled with the
                            // translation of DORBEFEN_Created. Rows added from TempData keep their
                            // own TypeOfLine.
                            dataTble.SetValue("TypeOfLine", i, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Created"));
                            dataTble.SetValue("ChildEntry", i, recordset.Fields.Item("ChildEntry").Value);
                            dataTble.SetValue("ChildNumber", i, recordset.Fields.Item("ChildNumber").Value);
                            dataTble.SetValue("ChildItemCode", i, recordset.Fields.Item("ChildItemCode").Value);
                            dataTble.SetValue("ChildRevision", i, recordset.Fields.Item("ChildRevision").Value);
                            dataTble.SetValue("ChildQuantity", i, recordset.Fields.Item("ChildQuantity").Value);
                            dataTble.SetValue("ItemCode", i, recordset.Fields.Item("ItemCode").Value);
                            dataTble.SetValue("Revision", i, recordset.Fields.Item("Revision").Value);
                            dataTble.SetValue("ChildCompQuantity", i, recordset.Fields.Item("ChildCompQuantity").Value);
                            dataTble.SetValue("ChildLineNum", i, recordset.Fields.Item("ChildLineNum").Value);
                            dataTble.SetValue("ChildType", i, recordset.Fields.Item("ChildType").Value);
                            dataTble.SetValue("OnStock", i, recordset.Fields.Item("OnStock").Value);
                            dataTble.SetValue("Commited", i, recordset.Fields.Item("Commited").Value);
                            dataTble.SetValue("Ordered", i, recordset.Fields.Item("Ordered").Value);
                            dataTble.SetValue("AssignmentQuantity", i, recordset.Fields.Item("AssignmentQuantity").Value);
                            dataTble.SetValue("ParentEntry", i, recordset.Fields.Item("ParentEntry").Value);
                            dataTble.SetValue("ParentNumber", i, recordset.Fields.Item("ParentNumber").Value);
                            dataTble.SetValue("ParentItemCode", i, recordset.Fields.Item("ParentItemCode").Value);
                            dataTble.SetValue("ParentRevision", i, recordset.Fields.Item("ParentRevision").Value);
                            dataTble.SetValue("ParentQuantity", i, recordset.Fields.Item("ParentQuantity").Value);
                            dataTble.SetValue("ParentCompQuantity", i, recordset.Fields.Item("ParentCompQuantity").Value);
                            dataTble.SetValue("ParentLineNum", i, recordset.Fields.Item("ParentLineNum").Value);
                            // A pending edit for this Code overwrites the AssignmentQuantity just
                            // read from the query. The null check lets a model without an update
                            // dictionary pass through unchanged.
                            if (allrelations.relationsToBeUpdated != null && allrelations.relationsToBeUpdated.ContainsKey(recordset.Fields.Item("Code").Value.ToString()))
                            {
                                dataTble.SetValue("AssignmentQuantity", i, allrelations.relationsToBeUpdated[recordset.Fields.Item("Code").Value.ToString()]);
                            }
                            i++;
                        }
                        /// <summary>
                        /// MoveNext sits outside the deletion check, so skipped records still
                        /// advance the recordset and the loop ends.
                        /// </summary>
                        recordset.MoveNext();
                    }
                }

                //load new rows every time the form is opened
                var tempList = FormDataHolder.GetResource("MOR" + mo_docEntry, "TempData") as List<ManufacturingOrderRelationUIModel>;
                // TempData rows are appended as they are. They are not checked against the
                // deletion list or the update dictionary.
                if (tempList != null && tempList.Count > 0)
                {
                    // Appending starts at the current row count. For example, after two saved
                    // rows, the temp rows fill rows 2, 3 and so on.
                    int row = dataTble.Rows.Count;
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        dataTble.Rows.Add();
                        dataTble.SetValue("TypeOfLine", row, tempList[i].TypeOfLine);
                        dataTble.SetValue("ChildEntry", row, tempList[i].ChildEntry);
                        dataTble.SetValue("ChildNumber", row, tempList[i].ChildNumber);
                        dataTble.SetValue("ChildItemCode", row, tempList[i].ChildItemCode);
                        dataTble.SetValue("ChildRevision", row, tempList[i].ChildRevision);
                        dataTble.SetValue("ChildQuantity", row, tempList[i].ChildQuantity);
                        dataTble.SetValue("ItemCode", row, tempList[i].ItemCode);
                        dataTble.SetValue("Revision", row, tempList[i].Revision);
                        dataTble.SetValue("ChildCompQuantity", row, tempList[i].ChildCompQuantity);
                        dataTble.SetValue("ChildLineNum", row, tempList[i].ChildLineNum);
                        dataTble.SetValue("ChildType", row, tempList[i].ChildType);
                        dataTble.SetValue("OnStock", row, tempList[i].OnStock);
                        dataTble.SetValue("Commited", row, tempList[i].Commited);
                        dataTble.SetValue("Ordered", row, tempList[i].Ordered);
                        dataTble.SetValue("AssignmentQuantity", row, tempList[i].AssignmentQuantity);
                        dataTble.SetValue("ParentEntry", row, tempList[i].ParentEntry);
                        dataTble.SetValue("ParentNumber", row, tempList[i].ParentNumber);
                        dataTble.SetValue("ParentItemCode", row, tempList[i].ParentItemCode);
                        dataTble.SetValue("ParentRevision", row, tempList[i].ParentRevision);
                        dataTble.SetValue("ParentQuantity", row, tempList[i].ParentQuantity);
                        dataTble.SetValue("ParentCompQuantity", row, tempList[i].ParentCompQuantity);
                        dataTble.SetValue("ParentLineNum", row, tempList[i].ParentLineNum);
                        row++;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally { relationForm.Freeze(false); }
        }
    }
}
