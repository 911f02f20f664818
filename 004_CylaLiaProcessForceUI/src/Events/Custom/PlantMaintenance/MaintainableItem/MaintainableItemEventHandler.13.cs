/*
 * Opens a data selector form so the user can pick a maintenance order template code or a
 * maintainable item aspect for a matrix row. The first two methods describe the selector's rows as
 * SQL text, while the UDO-based overload copies the item's own aspect lines into the form's
 * "tempDataTable". Each method first records the choose-from-list id and row in handler fields. It
 * then decides whether the typed value should prefilter the list, fills the selector's settings
 * and translated captions, and dispatches the "DataSelector" form. Bubbling is set to false in a
 * finally block in every method.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Factories.Events.Custom.PlantMaintenance.DowntimeReportBase;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Models.Custom.PlantMaintenance.MaintenanceOrderTemplate;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database.Command;
using System.Data;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    internal partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside the N'...' literals built below,
        /// e.g. O'Brien becomes O''Brien; a null value returns null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        private void OpenMOTemplatesDataSelector(string formUID, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                // These handler fields are overwritten on every call, so only the most recent
                // selector's choose-from-list id and row are kept.
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                string findByColumnName = "Code";

                bool initialValueAsSearchKeyForDataSelector = false;

                // With an empty initial value the flag stays false, so the list is unfiltered and
                // opens with no search phrase.
                if (!string.IsNullOrEmpty(initialValue))
                {
                    // If the count query throws, the exception is swallowed and the flag stays
                    // false, which falls back to the full unfiltered list.
                    try
                    {
                        using (var recordSet = QueryManager.CreateRecordset(GetCountMOTemplatesForCode))
                        {
                            recordSet.DoQuery($"SELECT COUNT(1) FROM \"@DORBEFEN_OMOT\" WHERE \"{findByColumnName}\" = N'{EscapeSqlLiteral(initialValue)}'");

                            if (recordSet.RecordCount > 0)
                            {
                                int count = recordSet.Fields.Item(0).Value;
                                // An exact single match leaves the list unfiltered, while 0 or
                                // several matches turn the value into a prefix filter. For
                                // example, with codes MO1 and MO10, typing "MO1" counts 1 and
                                // shows every template, but typing "MO" counts 0 and adds LIKE
                                // N'MO%' with "MO" as the search phrase.
                                initialValueAsSearchKeyForDataSelector = count != 1;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //Left unimplemented on purpose
                    }
                }

                var dataTable = "SELECT \"Code\", \"U_ProblemCode\", \"U_MICode\" FROM \"@DORBEFEN_OMOT\"";
                // The same flag drives both this WHERE clause and the initial search phrase, so
                // the SQL filter and the phrase shown in the selector stay in step.
                var where = (initialValueAsSearchKeyForDataSelector && !string.IsNullOrEmpty(initialValue))
                    ? $" WHERE \"{findByColumnName}\" LIKE N'{EscapeSqlLiteral(initialValue)}%'"
                    : "";

                // The selector is configured through these settings rather than through LoadForm
                // arguments, so they are all assigned before the dispatch below.
                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = findByColumnName;
                DataSelectorForm.InitSearchPhrase = initialValueAsSearchKeyForDataSelector ? initialValue : "";
                DataSelectorForm.DataTable = dataTable + where;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                DataSelectorForm.GridCaptions = new string[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn"),
                };

                FormDispatcher.Dispatch("DataSelector").LoadForm();
            }
            finally
            {
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Same flow as the template selector, but the rows are the aspects of the maintainable
        /// item given by miCode, matched on U_Aspect.
        /// </summary>
        private void OpenAspectsDataSelector(string formUID, string cflUid, int rowNo, string miCode, string initialValue)
        {
            try
            {
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                string findByColumnName = "U_Aspect";

                bool initialValueAsSearchKeyForDataSelector = false;

                if (!string.IsNullOrEmpty(initialValue))
                {
                    try
                    {
                        // Both the MI code and the typed value are escaped before being formatted
                        // into the count query.
                        using (var recordSet = QueryManager.CreateRecordset(GetCountOfCurrentMIAspects))
                        {
                            recordSet.DoQuery(string.Format(MaintainableItemQueries.GetCountOfCurrentMIAspects, EscapeSqlLiteral(miCode), EscapeSqlLiteral(initialValue)));

                            if (recordSet.RecordCount > 0)
                            {
                                int count = recordSet.Fields.Item(0).Value;
                                // As with templates, a count of exactly 1 means the typed value
                                // names one aspect, so no prefix filter is applied.
                                initialValueAsSearchKeyForDataSelector = count != 1;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //Left unimplemented on purpose
                    }
                }

                var dataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspects, EscapeSqlLiteral(miCode));
                // The condition starts with AND, so the formatted GetCurrentMIAspects text has to
                // end in a WHERE clause that this can extend.
                var where = (initialValueAsSearchKeyForDataSelector && !string.IsNullOrEmpty(initialValue))
                    ? $" AND \"{findByColumnName}\" LIKE N'{EscapeSqlLiteral(initialValue)}%'"
                    : "";

                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = findByColumnName;
                DataSelectorForm.InitSearchPhrase = initialValueAsSearchKeyForDataSelector ? initialValue : "";
                DataSelectorForm.DataTable = dataTable + where;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                DataSelectorForm.GridCaptions = new string[]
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

                FormDispatcher.Dispatch("DataSelector").LoadForm();
            }
            finally
            {
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Unlike the overload above, the rows come from the in-memory UDO, so unsaved aspect lines
        /// are listed too.
        /// </summary>
        private void OpenAspectsDataSelector(Form form, IMaintainableItem udo, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                // When exactly one filled aspect equals the typed value, the value is cleared. An
                // empty prefix makes the StartsWith check below match every aspect, so the full
                // list opens with no search phrase.
                var existingSingletonAspect = udo.Aspects.Count(x=>x.IsRowFilled() && x.U_Aspect.Equals(initialValue)) == 1;
                if (existingSingletonAspect)
                {
                    initialValue = "";
                }

                // Moves the aspect-point cursor to the edited row so its current aspect and point
                // id can be read.
                udo.AspectPoints.SetCurrentLine(rowNo);
                var currentAspect = udo.AspectPoints.U_Aspect;
                var currentPointId = udo.AspectPoints.U_PointId;

                // Collects aspects already used by other filled aspect-point rows with the same
                // point id; the row's own aspect is left out so it can still be chosen. The query
                // is lazy and is evaluated again on each Contains call in the loop below.
                IEnumerable<string> aspectsForPointId = udo.AspectPoints
                    .Where(x => x.IsRowFilled() && x.U_Aspect != currentAspect && x.U_PointId == currentPointId)
                    .Select(x=>x.U_Aspect)
                    ;

                DataTable dt = form.DataSources.DataTables.Item("tempDataTable");
                DataRows dataRows = dt.Rows;
                DataColumns columns = dt.Columns;
                // The query runs with an empty MI code only to give the table its column layout.
                // Its rows are cleared right after, so the table holds only the aspect rows added
                // below.
                dt.ExecuteQuery(String.Format(MaintainableItemQueries.GetCurrentMIAspects, ""));
                dataRows.Clear();

                // Only filled aspect rows starting with the (possibly cleared) typed value are
                // considered, e.g. "TE" matches TEMP and TENSION.
                foreach (var aspect in udo.Aspects.Where(x => x.IsRowFilled() && x.U_Aspect.StartsWith(initialValue)))
                {
                    if (!aspectsForPointId.Contains(aspect.U_Aspect))
                    {
                        // A blank row is appended and then filled column by column at the last
                        // index.
                        dataRows.Add();
                        var rowIndexToEdit = dataRows.Count - 1;
                        // Each column name of the data table is looked up in the aspect's field
                        // dictionary, so every column the query returns needs a field of the same
                        // name on the aspect line.
                        var row = ((ChildBeans)aspect).FieldDictionary;
                        foreach (DataColumn column in columns)
                        {
                            dt.SetValue(column.Name, rowIndexToEdit, row[column.Name].Value);
                        }
                    }
                }
                Forms.Custom.DataSelector.DataSelectorForm.FormUid = form.UniqueID;
                Forms.Custom.DataSelector.DataSelectorForm.FindByColumnName = "U_Aspect";
                // Here the search phrase is the typed value itself, or empty after the singleton
                // case above.
                Forms.Custom.DataSelector.DataSelectorForm.InitSearchPhrase = initialValue;
                // The selector receives the filled form data table instead of SQL text, so no
                // further database query is needed to show these rows.
                Forms.Custom.DataSelector.DataSelectorForm.DataTable = dt;
                Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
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
                // Being in finally, bubbling is set to false even when the setup throws; the
                // exception still propagates afterwards.
                SetBubbleEvent(false);
            }
        }
    }
}
