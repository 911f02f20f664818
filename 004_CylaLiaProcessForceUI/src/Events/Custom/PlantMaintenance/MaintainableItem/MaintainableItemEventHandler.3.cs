/*
 * Opens the shared DataSelector form for two lookups on a maintainable item form. One lists
 * maintenance order templates read by SQL from the @DORBEFEN_OMOT table. The other lists aspects
 * taken from the item's own aspect rows. Each method first records the choose-from-list id and row
 * on the handler, then sets the static fields of DataSelectorForm (owner form, search column,
 * initial phrase, data, title, captions), and last loads the form through FormDispatcher.
 * SetBubbleEvent(false) sits in a finally block, so it runs even when setup throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// Builds the template lookup as a SQL string rather than a filled table, so the selector
        /// runs the query itself.
        /// </summary>
        private void OpenMOTemplatesDataSelector(string formUID, string cflUid,int rowNo, string initialValue)
        {
            try
            {
                // Both selector methods store the choose-from-list id and row number on the
                // handler before opening the form.
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;
                const string codeColumnName = "Code";
                // Stays false when initialValue is empty or the count query throws, which leaves
                // the list unfiltered.
                var numberedSearch = false;

                if (!String.IsNullOrEmpty(initialValue))
                {
                    try
                    {
                        using (CTRecordset recordset = (CTRecordset)QueryManager.CreateRecordset(""))
                        {
                            // Single quotes are doubled before being spliced into the literal, so
                            // O'B becomes O''B.
                            recordset.DoQuery(@"SELECT COUNT(1) FROM ""@DORBEFEN_OMOT"" WHERE """+ codeColumnName + @""" = N'"+ initialValue.Replace("'", "''") + @"'");
                            if (recordset.RecordCount > 0)
                            {
                                // A COUNT query returns one row, so the count decides this:
                                // exactly 1 match gives false, while 0 or several give true. For
                                // MT1 with no exact match, numberedSearch is true and the list is
                                // filtered by prefix.
                                numberedSearch = !(recordset.Fields.Item(0).Value == 1); 
                            }
                        }
                    }
                    catch(Exception ex) { }
                
                }



                var dataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
                // Continuing the MT1 case, the prefix filter adds WHERE "Code" LIKE N'MT1%'. When
                // the typed code already exists exactly, no filter is added and every template is
                // shown.
                var whereClause = !numberedSearch || String.IsNullOrEmpty(initialValue) ? "" :  @" WHERE """ + codeColumnName + @""" LIKE N'"+initialValue.Replace("'", "''")+@"%'";

                Forms.Custom.DataSelector.DataSelectorForm.FormUid = formUID;
                Forms.Custom.DataSelector.DataSelectorForm.FindByColumnName = codeColumnName;
                // The typed text is used as the start phrase only when it is also applied as the
                // prefix filter.
                Forms.Custom.DataSelector.DataSelectorForm.InitSearchPhrase = numberedSearch ?initialValue: "";
                Forms.Custom.DataSelector.DataSelectorForm.DataTable = dataTable+ whereClause;
                Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                // Three captions, in the same order as the three selected columns.
                Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn"),
                };

                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
            }
            finally
            {
                // In finally, so it runs on every path, including when the count query or form
                // loading throws.
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Builds the aspect list in memory from the item's UDO rows instead of a SQL string.
        /// </summary>
        private void OpenAspectsDataSelector(Form form, IMaintainableItem udo, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                // When the typed value equals exactly one filled aspect, the prefix is cleared so
                // the full list is offered rather than that one match.
                var existingSingletonAspect = udo.Aspects.Count(x=>x.IsRowFilled() && x.U_Aspect.Equals(initialValue)) == 1;
                if (existingSingletonAspect)
                {
                    initialValue = "";
                }

                // Positions AspectPoints on the row being edited, so the next two reads return
                // that row's aspect and point id.
                udo.AspectPoints.SetCurrentLine(rowNo);
                var currentAspect = udo.AspectPoints.U_Aspect;
                var currentPointId = udo.AspectPoints.U_PointId;

                // Lists aspects already used on other rows with the same point id. The row's own
                // aspect is excluded, so it stays selectable. The query is lazy and is re-run on
                // each Contains call below. Example: point P1 has rows A (current) and B, and the
                // aspects are A, B and C, so the list shows A and C.
                IEnumerable<string> aspectsForPointId = udo.AspectPoints
                    .Where(x => x.IsRowFilled() && x.U_Aspect != currentAspect && x.U_PointId == currentPointId)
                    .Select(x=>x.U_Aspect)
                    ;

                DataTable dt = form.DataSources.DataTables.Item("tempDataTable");
                DataRows dataRows = dt.Rows;
                DataColumns columns = dt.Columns;
                // Running the query sets up the table's columns. The rows it returns are then
                // cleared, so only the UDO rows added below remain.
                dt.ExecuteQuery(String.Format(MaintainableItemQueries.GetCurrentMIAspects, ""));
                dataRows.Clear();

                // An empty prefix matches every filled aspect, because StartsWith("") is true.
                foreach (var aspect in udo.Aspects.Where(x => x.IsRowFilled() && x.U_Aspect.StartsWith(initialValue)))
                {
                    if (!aspectsForPointId.Contains(aspect.U_Aspect))
                    {
                        dataRows.Add();
                        var rowIndexToEdit = dataRows.Count - 1;
                        // Each column is copied by name, so the query's column names must match
                        // keys in the aspect row's FieldDictionary.
                        var row = ((ChildBeans)aspect).FieldDictionary;
                        foreach (DataColumn column in columns)
                        {
                            dt.SetValue(column.Name, rowIndexToEdit, row[column.Name].Value);
                        }
                    }
                }
                Forms.Custom.DataSelector.DataSelectorForm.FormUid = form.UniqueID;
                Forms.Custom.DataSelector.DataSelectorForm.FindByColumnName = "U_Aspect";
                Forms.Custom.DataSelector.DataSelectorForm.InitSearchPhrase = initialValue;
                // The filled DataTable object is passed here, where the template lookup passes SQL
                // text.
                Forms.Custom.DataSelector.DataSelectorForm.DataTable = dt;
                Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                // Seventeen captions. Their order should follow the columns produced by
                // GetCurrentMIAspects.
                Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn"),
                };

                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
            }
            finally
            {
                // Runs in finally, as in the template lookup, so it runs whether setup succeeds or
                // throws.
                SetBubbleEvent(false);
            }
        }
    }
}
